/*
 * Client-side subclass of FFightRequestBase with no members of its own.
 */
using Gen;

namespace ElriVex.Command
{
    public class FFightRequest : FFightRequestBase
    {
    }
}
