/*
 * Shows the player's artifact bag as a grid of slots and keeps a linked ArtifactsPanel in sync.
 * Each incoming update first has its avaUpdate handled. It is then either forwarded to the
 * ArtifactsPanel or used to rebuild the grid from scratch. Clicking a slot opens the details
 * panel. Removing goes through a confirmation in the sell panel and then a service call, and on
 * success refreshes both the bag and the ArtifactsPanel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriVex.Component;
using UnityEngine;
using ElriVex.Component.Localization;
using ElriVex.Component.Widget;
using ElriVex.Main;
using Gen;
using UnityEngine.UI;
using ElriVex.Command;
using Service;

namespace ElriVex.UI
{
    public class AllArtifactsPanel : TabPanel
    {
        public GameObject allArtifactsGrid;
        public ArtifactDetailsPanel detailsPanel;

        public GameObject artifactsPanel;
        public GameObject artifactListSlotTemplate;

        /// <summary>
        /// Shared failure handler for service calls, which shows errors as a fade notification.
        /// </summary>
        static Action<FServiceError> showError = FadeNotification.ShowError;

        public override void Show()
        {
            gameObject.SetActive(true);
        }

        public void UpdateParentModel(FArtifactsUpdate update)
        {
            update.avaUpdate.Handle();

            artifactsPanel.GetComponent<ArtifactsPanel>().UpdateModel(update);
        }

        public void UpdateBag(FArtifactsUpdate update) 
        {
            update.avaUpdate.Handle();

            // Old slots are cleared before rebuilding, so repeated updates do not stack duplicates
            // in the grid.
            allArtifactsGrid.ClearChildren();

            // Tracks names that already got a worn slot. With artifacts [A, A] and A in putOn,
            // only the first A slot is marked worn and the second is not.
            List<Gen.ArtifactName> markedWorn = new List<Gen.ArtifactName>();

            foreach (var artifact in update.artifacts)
            {
                bool wearing = update.putOn.Contains(artifact) && !markedWorn.Contains(artifact);
                if (wearing)
                {
                    markedWorn.Add(artifact);
                }
                CreateArtifactListElement(artifact, allArtifactsGrid, wearing, true, art =>
                {
                    detailsPanel.Show(art);
                }
                , RemoveArtifact
                );
            } 
        }

        private void RemoveArtifact(Gen.ArtifactName art)
        {
            var panel = artifactsPanel.GetComponent<ArtifactsPanel>();

            // The service call sits inside the callback given to ShowForRemove, so nothing is
            // removed until that panel invokes it.
            panel.sellArtifactPanel.ShowForRemove(art, () => {
                Services.player.RemoveArtifact(art)
                            .OnSuccess(artifactsUpdate =>
                                        {
                                            // One response refreshes both the bag grid and the
                                            // parent panel before the dialog closes. On failure
                                            // the dialog stays open and only the error is shown.
                                            UpdateBag(artifactsUpdate);
                                            panel.UpdateModel(artifactsUpdate);
											panel.sellArtifactPanel.Close();
                                        })
                                       .OnFail(showError);
            });
        }

        public ArtifactListSlot CreateArtifactListElement(ArtifactName artifactName, GameObject parent,
                                                     bool wearing, bool showDeleteBtn,
                                                     Action<ArtifactName> onClick, Action<ArtifactName> onRemove)
        {
            GameObject artifactSlot = Instantiate(artifactListSlotTemplate);
            artifactSlot.SetParent(parent);
            // Instantiate copies the template's active state, so the copy is activated explicitly.
            artifactSlot.SetActive(true);

            ArtifactListSlot slot = artifactSlot.GetComponent<ArtifactListSlot>();

            slot.SetData(artifactName, wearing, showDeleteBtn, onClick, onRemove);
            return slot;
        }
    }
}
