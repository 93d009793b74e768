/*
 * Client-side subclass of the generated FAltarBase, with no members of its own.
 */
using Gen;

namespace ElriVex.Command
{
    public class FAltar : FAltarBase
    {
    }
}
