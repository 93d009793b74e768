/*
 * Fills the creature details screen for one creadex entry: its number, name, caught count,
 * element, 3D model and evolution chain. Each chain link for another seen creature reopens this
 * screen for that creature. The same close callback is passed along, so Close returns to wherever
 * the first screen was opened from. Tapping the model plays an animation once the model has
 * loaded.
 */
using System;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Main;
using Service;
using Gen;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class CreadexDetailsController : ScreenBehavior
    {

        public Text indexLabel;
        public Text title;
        public Text caught;
        public RawImage elementImg;

        public List<GameObject> evolutionObjects;

        public GameObject creatureContainer;

        public CreadexEvolveChain tempalte;
        public RectTransform chainContainer;
        public ScrollRect chainScroll;

        private Animator _animator;

        /// <summary>
        /// Runs on Close. When null, Close returns to the world screen.
        /// </summary>
        private Action _onClose;

        public void Prepare(FCreadexEntry entry, int index, FCreadex creadex, Action onClose = null)
        {
            _onClose = onClose;
            CreatureType creature = entry.name;
            // Three digits, so index 7 shows "007".
            indexLabel.text = String.Format("{0:D3}", index);
            title.text = LocalizedTitles.Creature(creature: creature);
            caught.text = LocalizationManager.GetLocalizedValue("key.creadex.detail.caught", entry.caughtQuantity).ToUpper();
            elementImg.texture = Prefabs.sprites.GetElement(entry.element);


            creatureContainer.ClearChildren();
            // Placement is looked up by the creature's name. A missing entry falls back to the
            // default position and scale with a warning.
            if (GameContext.i.creaturePositionSettings.ContainsKey(creature.ToString()))
            {
                creatureContainer.transform.localPosition = GameContext.i.creaturePositionSettings[creature.ToString()].pos;
                creatureContainer.transform.localScale = Vector3.one * GameContext.i.creaturePositionSettings[creature.ToString()].scale;
            }
            else
            {
                creatureContainer.transform.localPosition = Vector3.zero;
                creatureContainer.transform.localScale = Vector3.one;
                Debug.LogWarning("No position for creadex details " + creature);
            }


            CreatureWrapper wrapper = Prefabs.creatures.InstantiateCreature(creature, creatureContainer, (model, loaded) =>
            {
                // The animator is captured only once the model reports it has loaded, so taps
                // before that do nothing.
                if (loaded)
                {
                    _animator = model.GetComponent<Animator>();
                }
            });

            wrapper.SetLayersRecursively("CreatureDetails");

            GetComponentInChildren<RotateCreatureComponent>()._currentAngle = 195f;

            chainContainer.gameObject.ClearChildren();
            // A chain with a single creature counts as no chain, and all evolution objects are
            // hidden.
            bool chainPresent = entry.chain != null && entry.chain.Count > 1;
            evolutionObjects.ForEach(evolutionObject => evolutionObject.SetActive(chainPresent));

            if (chainPresent)
            {

                for (int i = 0; i < entry.chain.Count; i++)
                {

                    FCreadexChain evolve = entry.chain[i];

                    CreadexEvolveChain item = Instantiate(tempalte, chainContainer.transform);
                    item.gameObject.SetActive(true);
                    int evolveIndex = FindIndex(evolve.creature, creadex);
                    item.Init(evolve.creature, evolve.seen, evolve.caught, evolveIndex);
                    // Unseen links hide the creature's name.
                    item.label.text = evolve.seen ? LocalizedTitles.Creature(creature: evolve.creature) : "???";
                    item.arrow.SetActive(i < entry.chain.Count - 1);


                    // Chains longer than three get wider items, scrolling and a left-anchored
                    // container. Shorter chains stay centered without scrolling.
                    if (entry.chain.Count > 3)
                    {
                        item.GetComponent<LayoutElement>().minWidth = 250;
                        item.image.rectTransform.sizeDelta = new Vector2(250, 250);
                    }


                    if (evolve.creature != entry.name && evolve.seen)
                    {
                        // Looked up once here so the click handler can reopen the screen for that
                        // entry.
                        FCreadexEntry evolveEntry = creadex.entries.Find(creadexEntry => creadexEntry.name == evolve.creature);
                        item.onClick = () =>
                        {
                            GameContext.i.ShowScreen(Prefabs.screen.creadexItem, screen =>
                            {
                                screen.GetComponent<CreadexDetailsController>().Prepare(evolveEntry, evolveIndex, creadex, _onClose);
                            }, screen => { });
                        };
                    }
                }

                chainScroll.enabled = entry.chain.Count > 3;
                chainContainer.anchorMax = new Vector2(entry.chain.Count > 3 ? 0 : 0.5f, 0.5f);
                chainContainer.anchorMin = new Vector2(entry.chain.Count > 3 ? 0 : 0.5f, 0.5f);
                chainContainer.pivot = new Vector2(entry.chain.Count > 3 ? 0 : 0.5f, 0.5f);
            }
        }

        /// <summary>
        /// Returns the creature's 1-based position in the entries, the same as the grid numbering,
        /// or 0 if it is absent.
        /// </summary>
        private int FindIndex(CreatureType creature, FCreadex creadex)
        {
            int index = 0;
            foreach (FCreadexEntry creadexEntry in creadex.entries)
            {
                index++;
                if (creadexEntry.name == creature)
                {
                    return index;
                }
            }

            return 0;
        }

        public void OnCreatureClick()
        {
            if (_animator != null)
            {
                _animator.SetTrigger("Exp");
            }
        }

        public void Close()
        {
            if (_onClose != null)
            {
                _onClose();
            }
            else
            {
                GameContext.i.ShowWorldScreen(true);
            }
        }

        public override bool IsDestroyable()
        {
            return true;
        }
    }
}
