/*
 * Client-side subclass of the generated FBuffBase, with no members.
 */
using Gen;

namespace ElriVex.Command
{
    public class FBuff : FBuffBase
    {
    }
}
