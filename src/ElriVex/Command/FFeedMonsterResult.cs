/*
 * Client-side subclass of FFeedMonsterResultBase with no members of its own.
 */
using Gen;

namespace ElriVex.Command
{
    public class FFeedMonsterResult : FFeedMonsterResultBase
    {		
    }
}
