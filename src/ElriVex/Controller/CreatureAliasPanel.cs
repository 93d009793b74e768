/*
 * Lets the player rename one creature: Show fills the field with its current display name, opens
 * the panel and focuses the input, and Save sends the text as the creature's alias. On success the
 * creature details screen is shown, and its callback refreshes the cached creature, the storage
 * creature panel and the detail stats with the returned creature before the panel closes. On
 * failure an error notification appears.
 */
using ElriVex.UI;
using ElriVex.Command;
using ElriVex.Main;
using ElriVex.Screens;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ElriVex.Controller {
    public class CreatureAliasPanel: MonoBehaviour {
        public InputField input;

        // ----------------------------------------------------------------------
        // PRIVATE FIELDS
        // ----------------------------------------------------------------------

        private FUserCreature _creature;

        // ----------------------------------------------------------------------
        // INTERFACE
        // ----------------------------------------------------------------------

        public void Show(FUserCreature creature) {
            _creature = creature;
            input.text = creature.GetDisplayName();
            gameObject.SetActive(true);
            input.ActivateInputField();
        }

        /// <summary>
        /// Show must have run first, because _creature supplies the id sent with the alias.
        /// </summary>
        public void Save() {
            Service.Services.userCreature.SetCreatureAlias(_creature.id, input.text)
                .OnSuccess((FUserCreature update) => {
                    GameContext.i.ShowScreen(Prefabs.screen.creatureDetails, screen => {
                        Cache.UserCreatures.UpdateCreature(update);
                        GameContext.i.Storage.GetCreaturePanel().UpdateData();
                        screen.GetComponent<CreatureDetailsScreen>().detailsPanel.UpdateStats(update);
                    }, screen => {});
                    Cancel();
                })
                .OnFail(FadeNotification.ShowError);
        }

        public void Cancel() {
            gameObject.SetActive(false);
        }
    }
}
