namespace Service
{
    /// <summary>
    /// Broadcast to every RequestListener: START when a call is sent, then SUCCESS or FAIL.
    /// </summary>
    public enum RequestStatus
    {
        START,
        SUCCESS,
        FAIL,
    }
}
