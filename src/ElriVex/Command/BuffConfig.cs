/*
 * Client-side subclass of the generated BuffConfigBase that adds no members of its own.
 */
using Gen;

namespace ElriVex.Command
{
    public class BuffConfig : BuffConfigBase
    {
    }
}
