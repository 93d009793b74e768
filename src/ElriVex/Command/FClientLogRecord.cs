/*
 * Log entry whose client time, log name and message are set by the constructor.
 */
using Gen;

namespace ElriVex.Command
{
    public class FClientLogRecord : FClientLogRecordBase
    {
        public FClientLogRecord(float realtimeSinceStartup, string log, string msg)
        {
            clientTime = realtimeSinceStartup;
            logName = log;
            message = msg;
        }
    }
}
