/*
 * Client-side subclass of FActiveObjectBase with no members of its own.
 */
using Gen;

namespace ElriVex.Command
{
    public class FActiveObject : FActiveObjectBase
    {
    }
}
