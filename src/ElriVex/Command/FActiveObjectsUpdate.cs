/*
 * Client-side subclass of FActiveObjectsUpdateBase that adds no behaviour of its own.
 */
using Gen;

namespace ElriVex.Command
{
    public class FActiveObjectsUpdate : FActiveObjectsUpdateBase
    {
    }
}
