/*
 * Client-side subclass of FJournalRecordBase that adds no members.
 */
using System;
using Gen;
using Object = System.Object;

namespace ElriVex.Command
{
    public class FJournalRecord : FJournalRecordBase
    {
    }
}
