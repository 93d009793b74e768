/*
 * Returns a new AndroidBackgroundLocationService on every call, with no platform check.
 */
using UnityEngine;

namespace Service.Location
{
    class BackgroundLocationServiceFactory
    {
        public BackgroundLocationServiceFactory()
        {
        }

        public static BackgroundLocationService GetService()
        {
            return new AndroidBackgroundLocationService();
        }
    }
}
