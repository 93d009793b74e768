/*
 * Popup for an egg that has finished hatching in an incubator. Show picks the egg model for its
 * type and plays the arrival animation, and it stores the incubator id that ProceedEggOpening
 * needs. ProceedEggOpening plays the opening and, after a six-second delay, asks the server to
 * open the egg. The result goes through the registration screen when a creadex update is present
 * and then the creature details screen, and the local creature and creadex caches are updated at
 * once.
 */
using System;
using ElriVex.Command;
using ElriVex.Controller;
using ElriVex.Main;
using ElriVex.Screens;
using ElriVex.UI;
using Gen;
using Service;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ElriVex.Data
{
    public class HatchedEggData : MonoBehaviour
    {
        public Text textProgress;
        public GameObject egg1;
        public GameObject egg2;
        public GameObject egg3;
        public GameObject egg4;
        public Animator anim;
        private string _incubatorId;
        private float _openedTime;
        private float _lastZeroEggOpenTime;

        public void Show(string incubatorId, FEgg egg)
        {
            if (!GameContext.i.CanShowSuddenDialog())
            {
                return;
            }

            if (egg.eggType == ItemType.EGG_KM_0)
            {
                // limit frequency of 0km eggs
                if (_lastZeroEggOpenTime > 0 && Time.realtimeSinceStartup - _lastZeroEggOpenTime < 20)
                {
                    return;
                }

                // Example: after a 0 km popup at 50 s, one at 65 s is dropped because 15 < 20,
                // while one at 71 s is shown and becomes the new reference.
                _lastZeroEggOpenTime = Time.realtimeSinceStartup;
            }

            // Exactly one model is active for the 2, 5, 10 and 0 km types, and any other type
            // leaves all four hidden.
            egg1.SetActive(egg.eggType == ItemType.EGG_KM_2);
            egg2.SetActive(egg.eggType == ItemType.EGG_KM_5);
            egg3.SetActive(egg.eggType == ItemType.EGG_KM_10);
            egg4.SetActive(egg.eggType == ItemType.EGG_KM_0);

            textProgress.text = egg.eggType == ItemType.EGG_KM_0 ? string.Empty : egg.GetProgressTxt();

            gameObject.SetActive(true);
            // Moves the popup to the end of its parent's children so it draws over its siblings.
            gameObject.transform.SetAsLastSibling();
            PlayEggAnim("plant");
            anim.ResetTrigger("open");
            anim.SetTrigger("return");
            _incubatorId = incubatorId;
            // With _openedTime reset to zero, the cooldown check lets the next open through.
            _openedTime = 0;

            if (GameContext.i.audioController.IsVibration)
            {
                Handheld.Vibrate();
            }
        }

        public void ProceedEggOpening()
        {
            float eggCooldownSeconds = 6f;
            // Taps within six seconds of the last accepted one are ignored: after an open at 100
            // s, a tap at 103 s returns early.
            if (_openedTime + eggCooldownSeconds > Time.realtimeSinceStartup)
            {
                return;
            }

            _openedTime = Time.realtimeSinceStartup;

            PlayEggAnim("open");
            anim.ResetTrigger("return");
            anim.SetTrigger("open");
            // The server request is sent only after the same six seconds have passed.
            SmartCoroutine.DelayedExecute(this, () =>
            {
                PlayEggAnim("plant");

                Services.userCreature.OpenHatchedEgg(_incubatorId)
                    .OnSuccess(hatchUpdate =>
                    {
                        // This runs either directly or from the registration screen when it
                        // finishes. The details screen hides this popup, and closing it returns to
                        // the world and shows the level-up loot.
                        Action showDetails = () =>
                        {
                            GameContext.i.ShowScreen(Prefabs.screen.creatureDetails, screen =>
                            {
                                gameObject.SetActive(false);
                                screen.GetComponent<CreatureDetailsScreen>().OnServerUpdate(hatchUpdate.creature,
                                    updatedCreature =>
                                    {
                                        GameContext.i.ShowWorldScreen(true);
                                        GameContext.i.lootController.ShowLootResult(hatchUpdate.levelUpLoot);
                                    }, true);
                            }, screen =>
                            {

                            });
                            // Hatch loot is shown as soon as the details screen is requested,
                            // ahead of the level-up loot.
                            GameContext.i.lootController.ShowLootResult(hatchUpdate.loot);
                        };
                        if (hatchUpdate.creadex != null)
                        {
                            GameContext.i.ShowScreen(Prefabs.screen.registerCreature, screen =>
                            {
                                screen.GetComponent<RegisterCreatureScreen>().Prepare(hatchUpdate.creature.name, hatchUpdate.creadex, showDetails);
                            }, screen =>
                            {

                            });
                        }
                        else
                        {
                            showDetails();
                        }

                        // The caches are updated without waiting for the screens. A creadex
                        // payload is applied as a whole; otherwise only the caught count is
                        // raised.
                        Cache.UserCreatures.AddNewCreature(hatchUpdate.creature);

                        // instantly update creadex
                        if (hatchUpdate.creadex != null)
                        {
                            Cache.Creadex.ApplyCreadexUpdate(hatchUpdate.creadex);
                        }
                        else
                        {
                            Cache.Creadex.IncrementCaughtCount(hatchUpdate.creature);
                        }

                        hatchUpdate.avaUpdate.Handle();
                    })
                    .OnFail(err => { gameObject.SetActive(false); });
            }, eggCooldownSeconds);
        }

        private void PlayEggAnim(string animName)
        {
            PlayEggAnim(egg1, animName);
            PlayEggAnim(egg2, animName);
            PlayEggAnim(egg3, animName);
            PlayEggAnim(egg4, animName);
        }

        private void PlayEggAnim(GameObject egg, string animName)
        {
            // Only the active egg receives triggers, and the other three are skipped.
            if (!egg.activeSelf)
            {
                return;
            }
            egg.GetComponent<Animator>().SetTrigger(animName);
        }
    }
}
