/*
 * Client-side subclass of the generated FAuthDataBase, adding no members.
 */
using Gen;

namespace ElriVex.Command
{
    public class FAuthData : FAuthDataBase
    {
    }
}
