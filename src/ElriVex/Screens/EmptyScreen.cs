/*
 * A screen with no content of its own that reports itself destroyable.
 */
using ElriVex.Main;

namespace ElriVex.Screens
{
    public class EmptyScreen : ScreenBehavior
    {
        public EmptyScreen()
        {
        }

        public override bool IsDestroyable()
        {
            return true;
        }
    }
}
