/*
 * Wraps the Android activity's background location calls: starting and stopping the native
 * service, reading the stored fixes as JSON, and deleting old ones. Stored fixes are turned into
 * FClientRequest objects by LocationSerializer, which drops mock-provider entries.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;
using Service.Native;
using ElriVex.Command;

namespace Service.Location
{
    class AndroidBackgroundLocationService : BackgroundLocationService
    {
        private LocationSerializer serializer;
        /// <summary>
        /// Applies to this instance only; the factory returns a new instance on every call, and
        /// each new instance starts inactive.
        /// </summary>
        private bool _active;

        public AndroidBackgroundLocationService()
        {
            Debug.Log("AndroidBackgroundLocationService init");
            serializer = new LocationSerializer();
        }

        public List<FClientRequest> getLocations()
        {
            Debug.Log("BackgroundLocationService getLocations");
            long time = 0;
            // The native method is always called with a long argument of 0.
            string locationsJson = AndroidNative.PlayerActivity.Call<string>("getLocationsJson", time);
            Debug.Log("Got json:" + locationsJson);
            return serializer.FromJson(locationsJson);
        }

        public void start()
        {
            // Repeated start calls do not call the native method again until stop has run.
            if(!_active)
            {
                Debug.Log("BackgroundLocationService start");
                AndroidNative.PlayerActivity.Call("startLocationService");
                _active = true;
            }
        }

        public void stop()
        {
            if(_active)
            {
                Debug.Log("BackgroundLocationService stop");
                AndroidNative.PlayerActivity.Call("stopLocationService");
                _active = false;
            }
        }

        public void clearOldData(long time)
        {
            Debug.Log("BackgroundLocationService clearOldData");
            AndroidNative.PlayerActivity.Call("deleteLocationsBefore", time);
        }
    }
}
