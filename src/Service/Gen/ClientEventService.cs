/*
 * Builds Async calls that report client log records and option changes. Neither call expects a
 * typed reply, so both use Async<object>.
 */
using System.Collections.Generic;
using ElriVex.Command;

namespace Service.Gen
{
    public class ClientEventService
    {
        public Async<object> ClientLogRecords(List<FClientLogRecord> records) => new Async<object>("ClientEventService", "ClientLogRecords", records);

        public Async<object> OptionChanged(string option, string value, string defaultValue) => new Async<object>("ClientEventService", "OptionChanged", option, value, defaultValue);
    }
}
