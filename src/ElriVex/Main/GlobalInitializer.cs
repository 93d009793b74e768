/*
 * Unity component that starts up the app. It keeps the screen awake, loads options, installs log
 * handling, loads prefabs and locks portrait orientation. Once identifiers are ready, it starts
 * the Facebook SDK and a silent sign-in. In test environments it also writes every log message to
 * a file under persistentDataPath and shows an FPS display. Errors, exceptions and asserts from
 * the Unity log go to the error reporter.
 */
using System;
using System.Collections;
using System.IO;
using ElriVex.Controller;
using Service;
using Util;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Scripting;

namespace ElriVex.Main
{
    public class GlobalInitializer : MonoBehaviour
    {
        private StreamWriter _writer;

        private void Awake()
        {
            // Stops the device screen from dimming or sleeping while the app runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        private void Start()
        {
            Log.DebugMobile("GlobalInitializer.Start()");
            GameContext.i.ShowLoadingScreenOnTop();

            // Must come before InitLogHandler, which reads Options.IsTestEnv and
            // Options.portalHost.
            Options.Init();
            InitLogHandler();
            Log.DebugMobile("GlobalInitializer: initializing");
            Prefabs.Init();

            Screen.fullScreen = false;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.Portrait;

            // Sign-in starts only from this callback, once identifiers have finished initializing.
            Util.Identifiers.Initialize(() => { StartCoroutine(InitSignIn()); });

            if (Options.IsTestEnv)
            {
                Instantiate(GameContext.i.fpsDisplay, GameContext.i.globalCanvas.transform);
            }

            GameContext.i.gpsDisplay.gameObject.SetActive(Options.IsTestEnv);

            // Keeping TrailRenderer referenced in a [Preserve] field stops build code stripping
            // from removing that type.
            preventStrippingOfTypes = new[] {typeof (TrailRenderer)};

            Log.DebugMobile("GlobalInitializer initialized.");

            new ClientTracking.Initialized().Fire();
        }
        
        /// <summary>
        /// Logs Mono heap use, total allocated, reserved and unused reserved memory in megabytes,
        /// plus the number of MeshFilters in the scene. It then yields once.
        /// </summary>
        private static IEnumerator LogMemoryUsage()
        {
            var meshFilters = FindObjectsOfType<MeshFilter>();
            Debug.Log(string.Format("MEMORY: mono heap {0:#.0}Mb / {1:#.0}Mb | allocated {2:#.0}Mb | reserved {3:#.0}Mb (unused: {4:#.0}Mb), meshes {5}",
                ToMb(UnityEngine.Profiling.Profiler.GetMonoUsedSizeLong()),
                ToMb(UnityEngine.Profiling.Profiler.GetMonoHeapSizeLong()),
                ToMb(UnityEngine.Profiling.Profiler.GetTotalAllocatedMemoryLong()),
                ToMb(UnityEngine.Profiling.Profiler.GetTotalReservedMemoryLong()),
                ToMb(UnityEngine.Profiling.Profiler.GetTotalUnusedReservedMemoryLong()),
                meshFilters.Length));
            
            yield return null;
        }

        private static double ToMb(long bytesCount)
        {
            // For example, 1,572,864 bytes gives 1.5.
            return bytesCount / 1024.0 / 1024.0;
        }

        /// <summary>
        /// Starts the Facebook SDK if needed and activates the app on mobile once it is ready. It
        /// waits up to 20 fixed updates for initialization, then tries the silent sign-in either
        /// way.
        /// </summary>
        private IEnumerator InitSignIn()
        {
            InitDelegate onInitComplete =
                () =>
                {
                    if (Application.isMobilePlatform)
                    {
                        FB.ActivateApp();
                    }
                };
            if (FB.IsInitialized)
            {
                onInitComplete();
            }
            else
            {
                FB.Init(onInitComplete, GameContext.i.auth.OnHideUnity);
            }
            for (var i = 20; !FB.IsInitialized && i > 0; --i)
                yield return new WaitForFixedUpdate();
            
            GameContext.i.auth.TrySignInSilentlyWithRetry();
            Log.DebugMobile("InitSignIn done.");
        }

        private void InitLogHandler()
        {
            if (Options.IsTestEnv)
            {
                // The file name carries month, day, hour and minute. Append mode means a restart
                // in the same minute adds to the same file. AutoFlush puts every line on disk
                // without a Close.
                _writer = new StreamWriter(Path.Combine(Application.persistentDataPath, "draconius_" + DateTime.Now.ToString("MM.dd_HH.mm") + ".log"), true) { AutoFlush = true };
                Application.logMessageReceived += WriteMessageToLogFile;
            }
            
            // User profile ids are read at this moment and passed to the reporter.
            Service.ErrorReporter.Instance.Setup(Options.portalHost, UserProfile.portalId, UserProfile.userInfo.userId);
            Application.logMessageReceived += ReportError;
            
            // Log and warning messages get no stack trace, errors get script frames only, and
            // exceptions get the full trace.
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
            Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.None);
            Application.SetStackTraceLogType(LogType.Error, StackTraceLogType.ScriptOnly);
            Application.SetStackTraceLogType(LogType.Exception, StackTraceLogType.Full);
        }

        /// <summary>
        /// Close failures are ignored. Clearing _writer makes WriteMessageToLogFile drop any later
        /// messages, since that handler stays subscribed.
        /// </summary>
        private void OnDestroy()
        {
            try
            {
                if (_writer != null )
                {
                    _writer.Close();
                    _writer = null;
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Overwrites the file if it already exists.
        /// </summary>
        public static void SaveText(string filename, string stringToWrite)
        {
            var path = Path.Combine(Application.persistentDataPath, filename);
            File.WriteAllText(path, stringToWrite);
        }

        private void WriteMessageToLogFile(string condition, string stackTrace, LogType type)
        {
            if (_writer == null)
            {
                return;
            }
            // Writes a line such as "2024-01-31 12:00:00 | Error: text", with the stack trace on
            // the following lines when there is one.
            _writer.WriteLine(
                "{0:yyyy-MM-dd HH:mm:ss} | {1}: {2}{3}",
                DateTime.Now,
                type,
                condition,
                string.IsNullOrEmpty(stackTrace) ? string.Empty : "\n" + stackTrace);
        }
        
        private static void ReportError(string condition, string stackTrace, LogType type)
        {
            // Log and Warning messages are not reported.
            switch (type)
            {
                case LogType.Error:
                case LogType.Exception:
                case LogType.Assert:
                    Service.ErrorReporter.Instance.Report(condition, stackTrace);
                    break;
            }
        }

        [Preserve]
        protected Type[] preventStrippingOfTypes;
    }
}
