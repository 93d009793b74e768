/*
 * Client-side subclass of FDefenderDetailsBase with no members.
 */
using Gen;

namespace ElriVex.Command
{
    public class FDefenderDetails : FDefenderDetailsBase
    {
    }
}
