using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.UI;
using Service;

namespace ElriVex.Cached
{
    /// <summary>
    /// The creature encyclopedia: which kinds the player has seen and how many were caught.
    /// </summary>
    public class CreadexCache : AbstractCache<FCreadex>
    {
        protected override Async<FCreadex> ReadFromServer()
        {
            return Services.userCreature.GetCreadex().OnFail(FadeNotification.ShowError);
        }

        /// <summary>
        /// A full encyclopedia from the server replaces the copy.
        /// </summary>
        public void ApplyCreadexUpdate(FCreadex creadex)
        {
            SetCachedValue(creadex);
        }

        public void MarkAsSeen(List<FWildCreature> wilds)
        {
            if (GetCachedValue() == null) return;
            foreach (var wild in wilds)
            {
                var entry = GetCachedValue().entries.Find(e => e.name == wild.name);
                if (entry != null) entry.seen = true;
            }
        }

        public void IncrementCaughtCount(FUserCreature creature)
        {
            if (GetCachedValue() == null) return;
            var entry = GetCachedValue().entries.Find(e => e.name == creature.name);
            if (entry != null)
            {
                entry.seen = true;
                entry.caughtQuantity++;
            }
        }
    }
}
