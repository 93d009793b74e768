/*
 * Client-side subclass of FAttackArenaRequestBase with no members of its own.
 */
using Gen;

namespace ElriVex.Command
{
    public class FAttackArenaRequest : FAttackArenaRequestBase
    {
    }
}
