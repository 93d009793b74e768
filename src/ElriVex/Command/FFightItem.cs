/*
 * Client-side subclass of FFightItemBase that adds no members.
 */
using Gen;

namespace ElriVex.Command
{
    public class FFightItem : FFightItemBase
    {
    }
}
