/*
 * Empty abstract base type for objects that wait on a resource bundle load.
 */
namespace ElriVex.Main
{
    public abstract class BaseLoadResourceWrapper
    {
        protected BaseLoadResourceWrapper()
        {
        }
    }
}
