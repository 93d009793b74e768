/*
 * Client-side subclass of FClientInfoBase that adds no members of its own.
 */
using Gen;

namespace ElriVex.Command
{
    public class FClientInfo : FClientInfoBase
    {
    }
}
