/*
 * Presents one creature, either through the details panel or as an evolution sequence on a podium
 * scene. ShowEvolve hides both canvases, shows the previous creature, triggers the animator's
 * Evolve state and waits 19 seconds before restoring the UI. SwitchEvolvedCreature swaps the model
 * to the type that ShowEvolve stored. If the update carries creadex data, a register screen opens,
 * and its completion reopens the details screen for the updated creature. SetCreatureModel is a
 * static helper that positions and scales a container from per-creature settings before loading
 * the model.
 */
using System;
using System.Collections;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Main;
using ElriVex.Controller;
using Gen;
using UnityEngine;

namespace ElriVex.Screens
{
    public class CreatureDetailsScreen : ScreenBehavior
    {
        public CreatureDetailsPanel detailsPanel;
        public CreatureTransformEditor container;
        public GameObject CloseButton;
        public GameObject MenuButton;
        public GameObject OptionsPanel;
        public GameObject uiCanvas;
        public GameObject bgCanvas;
        public GameObject podiumScene;
        public GameObject monsterContainer;
        public GameObject evolveFx;
        public Animator evolveAnim;

        /// <summary>
        /// Model currently on the podium; the animation triggers require it to be set.
        /// </summary>
        CreatureWrapper _creatureModel = null;
        CreatureType _newCreature;

        /// <summary>
        /// Close callback from the last OnServerUpdate, reused when ShowEvolve reopens the details.
        /// </summary>
        System.Action<FUserCreature> _onCreatureClose;

        public void OnServerUpdate(FUserCreature creature, Action<FUserCreature> onCreatureClose, bool sendUpdateOnTransfer)
        {
            podiumScene.SetActive(false);
            detailsPanel.ShowDetails(creature, onCreatureClose, sendUpdateOnTransfer);

            // Moving these to last sibling draws them above the details panel in the UI hierarchy.
            CloseButton.transform.SetAsLastSibling();
            MenuButton.transform.SetAsLastSibling();
            OptionsPanel.transform.SetAsLastSibling();
            _onCreatureClose = onCreatureClose;
        }

        /// <summary>
        /// Must run as a coroutine. WaitForSeconds follows scaled time, so the 19-second wait
        /// stretches or shrinks with Time.timeScale.
        /// </summary>
        public IEnumerator ShowEvolve(CreatureType prevCreature, FUserCreatureUpdate update)
        {
            _newCreature = update.creature.name;
            uiCanvas.SetActive(false);
            bgCanvas.SetActive(false);
            podiumScene.SetActive(true);
            SetCreature(prevCreature);

            evolveAnim.SetTrigger("Evolve");

            yield return new WaitForSeconds(19);

            podiumScene.SetActive(false);
            uiCanvas.SetActive(true);
            bgCanvas.SetActive(true);

            // Without creadex data, the coroutine ends with the UI restored and opens nothing
            // else.
            if (update.creadex != null)
            {
                GameContext.i.ShowScreen(Prefabs.screen.registerCreature, screen =>
                {
                    screen.GetComponent<RegisterCreatureScreen>().Prepare(update.creature.name, update.creadex, () =>
                    {
                        GameContext.i.ShowScreen<CreatureDetailsScreen>(Prefabs.screen.creatureDetails).
                                OnServerUpdate(update.creature, updatedCreature =>
                                {
                                    // Uses the callback this instance held when the inner callback
                                    // runs; if there is none, it returns to the world and shows
                                    // storage silently.
                                    if (_onCreatureClose != null)
                                    {
                                        _onCreatureClose(updatedCreature);
                                    }
                                    else
                                    {
                                        GameContext.i.ShowWorldScreen(true);
                                        GameContext.i.Storage.ShowSilent();
                                    }


                                },true);
                    });
                }, screen => { });
            }
        }

        public void TriggerAnimationAttack()
        {
            _creatureModel.TriggerAnimation("Attack");
        }

        public void TriggerAnimationExpression()
        {
            _creatureModel.TriggerAnimation("Exp");
        }

        public void SwitchEvolvedCreature()
        {
            SetCreature(_newCreature);
        }

        void SetCreature(CreatureType creature)
        {
            _creatureModel = SetCreatureModel(creature, monsterContainer, evolveFx, "CreatureDetails");
        }

        public static CreatureWrapper SetCreatureModel(CreatureType creature, GameObject monsterContainer, GameObject evolveFx, string layerName)
        {
            // Settings are looked up by the creature type's ToString. A scale of 1.5 gives a
            // localScale of (1.5, 1.5, 1.5). Types without settings reset to the origin and unit
            // scale.
            monsterContainer.ClearChildren();

            if (GameContext.i.creaturePositionSettings.ContainsKey(creature.ToString()))
            {
                monsterContainer.transform.localPosition = GameContext.i.creaturePositionSettings[creature.ToString()].pos;
                monsterContainer.transform.localScale = Vector3.one*
                                                        GameContext.i.creaturePositionSettings[creature.ToString()].
                                                            scale;
            }
            else
            {
                monsterContainer.transform.localPosition = Vector3.zero;
                monsterContainer.transform.localScale = Vector3.one;
            }

            CreatureWrapper visual = Prefabs.creatures.InstantiateCreature(creature, monsterContainer,
                (GameObject o, bool loaded) =>
                {
                    if (evolveFx != null && loaded)
                    {
                        // Once loaded, the effect moves to the model's SightPlaceholder, which the
                        // model must contain.
                        evolveFx.transform.position = o.GetComponentInChildren<SightPlaceholder>().transform.position;
                    }
                });
            visual.SetLayersRecursively(layerName);
            return visual;
        }

        public override bool IsDestroyable()
        {
            return true;
        }
    }
}
