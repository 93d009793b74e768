/*
 * Client-side subclass of FCatchingConfigBase with no members of its own.
 */
using Gen;

namespace ElriVex.Command
{
    public class FCatchingConfig : FCatchingConfigBase
    {
    }
}
