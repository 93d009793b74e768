/*
 * Setup takes portal and user details; Report takes a message with its stack trace.
 */
namespace Service
{
    public interface IErrorReporter
    {
        void Setup(string portalUrl, string portalId, string userId);

        void Report(string message, string stackTrace);
    }
}
