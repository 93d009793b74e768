/*
 * Client-side subclass of FBuddyBase that adds no members of its own.
 */
using Gen;

namespace ElriVex.Command
{
    public class FBuddy : FBuddyBase
    {
    }
}
