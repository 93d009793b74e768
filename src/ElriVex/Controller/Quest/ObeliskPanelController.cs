/*
 * Obelisk dialog that passes the obelisk details, and whether the player is beyond activation
 * radius, to its daily and weekly quest panels. Show fills them at once, and a check every second
 * refills them when the too-far state flips.
 */
using ElriVex.Command;
using ElriVex.Component;
using UnityEngine;

namespace ElriVex.Controller.Quest
{
    public class ObeliskPanelController : DialogBehaviour
    {
        private FObeliskDetails _details;
        private bool prevIsTooFar = false;

        protected void Start()
        {
            InvokeRepeating("UpdateLabels", 1, 1);
        }

        private void UpdateLabels()
        {
            if (gameObject.activeSelf && _details != null)
            {
                if (prevIsTooFar != isTooFar())
                {
                    // Flipping is enough here: the two values differ, so the toggled value equals
                    // the new state.
                    prevIsTooFar = !prevIsTooFar;
                    onTooFarChanged(prevIsTooFar);
                }
            }
        }

        private void onTooFarChanged(bool tooFar)
        {
            UpdateForm(_details, tooFar);
        }

        private bool isTooFar()
        {
            // Compares against the obelisk coordinates converted to ground level.
            return GameContext.i.locationManager.isFartherThanActivationRadius(_details.coords.toGroundLevel());
        }
        
        public void Show(FObeliskDetails details)
        {
            _details = details;
            Show();
            UpdateForm(details, isTooFar());
        }

        private void UpdateForm(FObeliskDetails details, bool tooFar)
        {
            gameObject.GetComponentInChildren<DailyQuestPanel>().FillInfo(details, tooFar);
            gameObject.GetComponentInChildren<WeeklyQuestPanel>().FillInfo(details, tooFar);
        }
    }
}
