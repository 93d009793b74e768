/*
 * Client-side subclass of FJournalUpdateBase with no members of its own.
 */
using System;
using Gen;
using Object = System.Object;

namespace ElriVex.Command
{
    public class FJournalUpdate : FJournalUpdateBase
    {
    }
}
