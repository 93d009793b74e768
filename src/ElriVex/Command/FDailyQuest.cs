/*
 * Daily quest data in which a null id marks an empty quest.
 */
using System;
using Gen;

namespace ElriVex.Command
{
    public class FDailyQuest : FDailyQuestBase
    {
        public Boolean IsEmpty()
        {
            return id == null;
        }
    }
}
