/*
 * Shows an incoming encounter through a flashing panel change, unless it arrives too soon after
 * startup or after the previous one, or a sudden dialog cannot be shown now. Skipped encounters
 * are dropped, not queued.
 */
using Gen;
using UnityEngine;
using UnityEngine.Events;

namespace ElriVex.Command
{
    public class FEncounterDetails : FEncounterDetailsBase
    {
        /// <summary>
        /// Static, so one timestamp is shared by every encounter. A value of 0 means none has been
        /// shown yet.
        /// </summary>
        private static float _lastEncounterTime;

        public override void Handle()
        {
            if (Time.realtimeSinceStartup < UserProfile.config.encounterDelaySinceStartup || !GameContext.i.CanShowSuddenDialog()) {
                return;
            }
            // Example: with a delay of 60 s and the last encounter at 100 s, one arriving at 130 s
            // is skipped and one at 161 s is shown.
            if (_lastEncounterTime > 0 && Time.realtimeSinceStartup - _lastEncounterTime < UserProfile.config.encounterDelaySinceStartup){
                return;
            }
            _lastEncounterTime = Time.realtimeSinceStartup;
            GameContext.i.FlashingPanelChange(() => GameContext.i.Encounter.Show(this));
        }
    }
}
