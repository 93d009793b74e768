/*
 * Collects location samples in the background as client requests, with start, stop, and clearing
 * by a time value.
 */
using System.Collections.Generic;
using ElriVex.Command;

namespace Service.Location
{
    public interface BackgroundLocationService
    {
        List<FClientRequest> getLocations();

        void start();

        void stop();

        void clearOldData(long time);
    }
}
