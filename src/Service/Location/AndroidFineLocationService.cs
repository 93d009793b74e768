/*
 * Reads a single fine location fix from the Android activity as JSON and turns it into a
 * LocationUpdate. Start and Stop use a flag so that the native service is only started or stopped
 * once per state change. The activity receives localized text for the GPS permission prompt.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using ElriVex.Component.Localization;
using Service.Native;
using Util;

namespace Service.Location
{
    class AndroidFineLocationService : FineLocationService
    {
        bool _active = false;

        public AndroidFineLocationService()
        {
        }

        public LocationUpdate GetLocation()
        {
            var fineJson = AndroidNative.PlayerActivity.Call<string>("getFineLocationJson");
            // Every key read below must be present, because indexing the dictionary with a missing
            // key throws.
            Dictionary<string, object> fine = (Dictionary<string, object>)Json.Deserialize(fineJson);

            return new LocationUpdate()
            {
                latitude = Convert.ToDouble(fine["latitude"]),
                longitude = Convert.ToDouble(fine["longitude"]),
                time = Convert.ToInt64(fine["time"]) * 0.001,
                fromMockProvider = Convert.ToInt32(fine["fromMockProvider"]),
                accuracy = Convert.ToDouble(fine["accuracy"]),
                bearing = Convert.ToDouble(fine["bearing"]),
                speed = Convert.ToDouble(fine["speed"]),
                status = Convert.ToString(fine["status"]),
            };
        }

        public void Start()
        {
            // This is logged on every call, even when the service is already active.
            Log.DebugMobile("Start AndroidFineLocationService");

            if(!_active)
            {
                var title = LocalizationManager.GetLocalizedValue("key.android.permission.gps.title");
                var message = LocalizationManager.GetLocalizedValue("key.android.permission.gps.message");
                AndroidNative.PlayerActivity.Call("startFineLocationService", title, message);
                _active = true;
            }
        }

        public void Stop()
        {
            if(_active)
            {
                // The flag is cleared before the native call, so a failing call still leaves the
                // instance marked inactive.
                _active = false;
                AndroidNative.PlayerActivity.Call("stopFineLocationService");
            }
        }
    }
}
