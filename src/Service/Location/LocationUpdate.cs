/*
 * Plain data holder for one fine location fix, filled by AndroidFineLocationService.GetLocation.
 * ToString lists all eight fields for logging.
 */
using System;

namespace Service.Location
{
    public class LocationUpdate
    {
        public double time;
        public double latitude;
        public double longitude;
        public int fromMockProvider;
        public double accuracy;
        public double bearing;
        public double speed;
        public string status;

        public LocationUpdate()
        {
        }

        public override string ToString()
        {
            return String.Format("Time: {0}, Latitude: {1}, Longitude: {2}, FromMockProvider: {3}, Accuracy: {4}, Bearing: {5}, Speed: {6}, Status: {7}",
                time, latitude, longitude, fromMockProvider, accuracy, bearing, speed, status);
        }
    }
}
