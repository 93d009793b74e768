/*
 * Library building that behaves as StadiumData but places the creature pointer at height 56.
 */
using ElriVex.Command;

namespace ElriVex.Data
{
    public class LibraryData : StadiumData
    {
        protected override int GetCreaturePointerElevation()
        {
            return 56;
        }
    }
}
