/*
 * Client-side subclass of FArtifactsUpdateBase that adds no members of its own.
 */
using Gen;

namespace ElriVex.Command
{
    public class FArtifactsUpdate : FArtifactsUpdateBase
    {
    }
}
