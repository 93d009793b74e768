/*
 * Exposes one process-wide IErrorReporter, fixed to the Android implementation, which forwards
 * setup details and error reports to Java methods on the player activity; Async calls Setup
 * whenever the portal id changes.
 */
namespace Service
{
    public static class ErrorReporter
    {
        public static readonly IErrorReporter Instance = new AndroidErrorReporter();
    }

    class DummyReporter : IErrorReporter
    {
        public void Setup(string portalUrl, string portalId, string userId)
        {
        }

        public void Report(string message, string stackTrace)
        {
        }
    }

    class AndroidErrorReporter : IErrorReporter
    {
        public void Setup(string portalUrl, string portalId, string userId)
        {
            Service.Native.AndroidNative.PlayerActivity.Call("setupErrorReporter", portalUrl, portalId, userId);
        }

        public void Report(string message, string stackTrace)
        {
            Service.Native.AndroidNative.PlayerActivity.Call("reportError", message, stackTrace);
        }
    }
}
