/*
 * Finds the current Unity player activity once and caches it for every native call.
 */
using System;
using UnityEngine;

namespace Service.Native
{
    public static class AndroidNative
    {
        private static AndroidJavaObject _activityObject;

        public static AndroidJavaObject PlayerActivity
        {
            get
            {
                // Only a successful lookup is cached. A null result throws, and the next access
                // tries the lookup again.
                if (_activityObject == null) {
                    var activityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
                    _activityObject = activityClass.GetStatic<AndroidJavaObject> ("currentActivity");
                    if(_activityObject == null)
                    {
                        throw new Exception("Failed to get PlayerActivity instance");
                    }
                }
                return _activityObject;
            }
        }
    }
}
