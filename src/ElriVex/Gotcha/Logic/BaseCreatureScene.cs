/*
 * Switches a catch screen between a normal 3D environment and an augmented view built from the
 * back camera feed and gyroscope-driven camera rotation. Both the AR choice and the camera
 * permission are kept in PlayerPrefs, and AR counts as available only with a gyroscope and a
 * stored permission. Native permission results arrive through a Java proxy that only raises flags,
 * and Update then applies them to the switcher and the scene. Subclasses supply the scene objects
 * through the abstract getters, and UpdateSceneObjects turns those objects on and off to match the
 * stored choice.
 */
using System;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.UI;
using static Util.ClientTracking;
using Service.Native;
using Widget = ElriVex.Component.Widget;
using UnityEngine;

namespace ElriVex.Gotcha.Logic
{
    public abstract class BaseCreatureScene : ScreenBehavior
    {
        /// <summary>
        /// Static and never cleared, so the extra off-then-on cycle in UpdateSceneObjects runs once
        /// per process.
        /// </summary>
        private static bool cameraWarmUp;
        private bool _checkNextPermissionScate;
        private bool _showDeniedError;

        protected abstract CatchEnvironment GetEnvironment();

        protected abstract GameObject GetAugmentedBg();

        protected abstract CameraAsBackground GetBackCamera();

        protected abstract GyroCamera GetGyroCameraTracker();

        protected abstract Widget.AugmentedRealitySwitcher GetSwitcher();

        /// <summary>
        /// Toggle handler. Turning AR off always succeeds, while turning it on needs a gyroscope
        /// and a granted permission; otherwise the switcher is set back to off.
        /// </summary>
        public void SwitchCatchScene()
        {
            // Reads false whenever AR is unavailable, so this branch is reached only when a
            // gyroscope and a stored permission are both present.
            if (IsArScene)
            {
                IsArScene = false;
                UpdateSceneObjects();
                return;
            }

            if (!SystemInfo.supportsGyroscope)
            {
                GetSwitcher().UpdateValue(false);
                FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.notification.phoneNotSupportAR"));
                return;
            }

            // A false result leaves the native request pending. If permission is granted later,
            // the callback sets a flag and Update turns the switcher on.
            if (!HasCameraPermission())
            {
                GetSwitcher().UpdateValue(false);
                return;
            }

            CameraPermission = true;
            IsArScene = true;
            UpdateSceneObjects();
        }

        /// <summary>
        /// Queries the platform only while no permission value has been stored; once a value is
        /// stored it is kept.
        /// </summary>
        protected void CheckCameraAccess()
        {
            if (!PlayerPrefs.HasKey("ANDROID_CAMERA_PERMISSION"))
            {
                CameraPermission = HasCameraPermission();
            }
        }

        /// <summary>
        /// Receives results through the plugin's PermissionCallback interface. Its methods only set
        /// flags, so all scene and UI work is left to Update.
        /// </summary>
        private class AndroidPermissionCallback : AndroidJavaProxy
        {
            private readonly BaseCreatureScene _scene;

            public AndroidPermissionCallback(BaseCreatureScene scene) : base("net.dalnotro.DraconiusGOPlugin.PermissionCallback")
            {
                _scene = scene;
            }

            public void onSuccess()
            {
                _scene._checkNextPermissionScate = true;
            }

            public void onPermanentlyDenied()
            {
                _scene._showDeniedError = true;
            }
        }

        /// <summary>
        /// Handles at most one flag per frame, success first, so a denial raised in the same frame
        /// as a success waits for the next frame.
        /// </summary>
        protected void Update()
        {
            if (_checkNextPermissionScate)
            {
                _checkNextPermissionScate = false;
                CameraPermission = true;
                Widget.AugmentedRealitySwitcher switcher = GetSwitcher();
                if (switcher != null)
                {
                    switcher.UpdateValue(true);
                }
                UpdateSceneObjects();
            }
            else if (_showDeniedError)
            {
                Widget.AugmentedRealitySwitcher switcher = GetSwitcher();
                if (switcher != null)
                {
                    switcher.UpdateValue(false);
                }
                _showDeniedError = false;
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.notification.turnOnARPermission"));
            }
        }

        protected void DoClose()
        {
            GetBackCamera().StopCamera();
            GetGyroCameraTracker().StopTracker();
        }

        protected virtual void UpdateSceneObjects()
        {
            UpdateSceneObjects(true);
        }

        /// <summary>
        /// firstLaunch decides whether the availability event fires; the nested calls below pass
        /// false so it fires only once.
        /// </summary>
        protected virtual void UpdateSceneObjects(bool firstLaunch)
        {
            if (firstLaunch)
            {
                new IsArAvailable(IsArAvailable()).Fire();
            }
            if (IsArScene)
            {
                // If the back camera fails to start, the stored AR choice is cleared and the
                // switcher is set to off.
                bool camAvailable = GetBackCamera().StartCamera();
                if (camAvailable)
                {
                    GetEnvironment().SetActive(false);
                    GetAugmentedBg().SetActive(true);
                    GetGyroCameraTracker().StartTracker();
                    // Depth-only clearing leaves the colour already drawn in place instead of
                    // clearing it each frame.
                    Camera.main.clearFlags = CameraClearFlags.Depth;

                    // The first AR start in a process runs one full off-then-on cycle through the
                    // nested calls. The static flag is set first so those calls don't repeat the
                    // cycle.
                    if (!cameraWarmUp && firstLaunch)
                    {
                        cameraWarmUp = true;
                        IsArScene = false;
                        UpdateSceneObjects(false);
                        IsArScene = true;
                        UpdateSceneObjects(false);
                    }
                }
                else
                {
                    IsArScene = false;
                    Widget.AugmentedRealitySwitcher switcher = GetSwitcher();
                    if (switcher != null)
                    {
                        switcher.SetValue(false);
                    }
                }
            }
            else
            {
                GetEnvironment().SetActive(true);
                GetAugmentedBg().SetActive(false);
                GetBackCamera().StopCamera();
                GetGyroCameraTracker().StopTracker();
            }
        }

        protected bool IsArScene
        {
            get
            {
                if (!IsArAvailable())
                {
                    return false;
                }
                // A missing preference is written as Augmented, so AR becomes the default once it
                // is available.
                if (!PlayerPrefs.HasKey("PREFERED_CATCH_SCENE"))
                {
                    PlayerPrefs.SetString("PREFERED_CATCH_SCENE", "Augmented");
                    PlayerPrefs.Save();
                }
                return PlayerPrefs.GetString("PREFERED_CATCH_SCENE").Equals("Augmented");
            }
            set
            {
                PlayerPrefs.SetString("PREFERED_CATCH_SCENE", value ? "Augmented" : "Normal");
                PlayerPrefs.Save();
            }
        }

        protected bool CameraPermission
        {
            get
            {
                // Stored as 1 or 0. A missing key reads as false, and CheckCameraAccess uses the
                // same missing key to tell that nothing has been stored yet.
                if (!PlayerPrefs.HasKey("ANDROID_CAMERA_PERMISSION"))
                {
                    return false;
                }
                return PlayerPrefs.GetInt("ANDROID_CAMERA_PERMISSION") > 0;
            }
            set
            {
                PlayerPrefs.SetInt("ANDROID_CAMERA_PERMISSION", value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        protected bool IsArAvailable()
        {
            return SystemInfo.supportsGyroscope && CameraPermission;
        }

        private bool HasCameraPermission()
        {
            // A new callback is passed on each call. The returned bool is the native answer at
            // call time, and later outcomes arrive through the callback.
            return AndroidNative.PlayerActivity.Call<bool>("hasCameraPermission", new AndroidPermissionCallback(this));
        }
    }
}
