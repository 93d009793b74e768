using Gen;

namespace ElriVex.Command
{
    /// <summary>
    /// Adds nothing to its base. All behaviour comes from FHatchingResultBase.
    /// </summary>
    public class FHatchingResult : FHatchingResultBase
    {
    }
}
