using System.Collections.Generic;
using ElriVex.Command;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// Formatted logging to the engine log, and the queue of log records sent to the server with
    /// the periodic map update.
    /// </summary>
    public static class Log
    {
        public static readonly List<FClientLogRecord> sendLogQueue = new List<FClientLogRecord>();

        public static void Debug(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Format(format, args));
        }

        public static void DebugMobile(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Format(format, args));
        }

        public static void Warn(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(Format(format, args));
        }

        public static void WarnMobile(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(Format(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(format, args));
        }

        public static void QueueLogMessageToServer(string log, string message)
        {
            sendLogQueue.Add(new FClientLogRecord(Time.realtimeSinceStartup, log, message));
        }

        /// <summary>
        /// A message without arguments is taken as is, so braces in it need no escaping.
        /// </summary>
        private static string Format(string format, object[] args)
        {
            return args.Length == 0 ? format : string.Format(format, args);
        }
    }
}
