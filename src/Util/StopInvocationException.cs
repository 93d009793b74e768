using System;

namespace Util
{
    /// <summary>
    /// Thrown by a click handler to abort the click quietly (InteractiveButton catches it).
    /// </summary>
    public class StopInvocationException : Exception
    {
    }
}
