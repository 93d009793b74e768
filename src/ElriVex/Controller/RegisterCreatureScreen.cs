/*
 * Builds a registration view for one creature: it places and scales an anchor from per-creature
 * position settings, spawns the creature's model under a container on the "CreatureDetails" layer,
 * and fills a grid with up to eight creadex slots around that creature. Prepare must run first. It
 * stores the close callback, the creature and that creature's slot, and PlaceCoverImg and
 * ReplaceSilhouette later act on them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ElriVex.Component;
using ElriVex.Command;
using Gen;
using ElriVex.Main;

namespace ElriVex.Controller
{
	public class RegisterCreatureScreen : ScreenBehavior
	{
		public GameObject creatureContainer;
		public GameObject creaturePosition;

		public GameObject creadexGrid;
		public RegisterCreatureItem template;
		public Image coverImg;
		public Camera registerCamera;

		Action _onClose;

		RegisterCreatureItem _currentItem;
		CreatureType _currentCreature;

		public void Prepare(CreatureType creature, FCreadex creadex, Action onClose)
		{
			_onClose = onClose;
			
			_currentCreature = creature;
			
			creadexGrid.ClearChildren();

			if (GameContext.i.creaturePositionSettings.ContainsKey(creature.ToString()))
			{
				Vector3 pos = GameContext.i.creaturePositionSettings[creature.ToString()].pos;
				// Y is scaled by 1080/1920 and then raised by tan(half the field of view) × z ×
				// 850/1920. With a 60° field of view and z = 10 the lift is 0.577 × 10 × 0.443 ≈
				// 2.56. X and Z are kept as they are.
				Vector3 newPos = new Vector3(pos.x,
					pos.y * 1080f/1920f + Mathf.Tan(Mathf.Deg2Rad * registerCamera.fieldOfView / 2f) * pos.z * 425f/1920f * 2f,
					pos.z);
				creaturePosition.transform.localPosition = newPos;
				creaturePosition.transform.localScale = Vector3.one * GameContext.i.creaturePositionSettings[creature.ToString()].scale * 1080f/1920f;
			}
			else
			{
				creaturePosition.transform.localPosition = Vector3.zero;
                creaturePosition.transform.localScale = Vector3.one;
				Debug.LogWarning("No position for register creature " + creature);
			}
			
			creatureContainer.ClearChildren();
			Prefabs.creatures.InstantiateCreature(creature, creatureContainer , (model, res) =>{
				model.SetLayersRecursively("CreatureDetails");
			});

			// Stays -1 when the creature has no entry, which makes the window below start at 0.
			// With no break, a duplicate entry resolves to the last match.
			int creatureIndex = -1;
			
			for (int i = 0; i < creadex.entries.Count; i++)
			{
				if (creadex.entries[i] != null && creadex.entries[i].name == creature)
				{
					creatureIndex = i;
				}
			}
			
			// Puts the creature seventh of eight slots, clamped so the window never runs past the
			// end; index 10 of 20 gives start 4, index 18 gives start 12. Fewer than eight entries
			// start at 0 and show them all.
			int startFromCreatureIndex = Mathf.Max(0, Mathf.Min(Mathf.Max(0, creatureIndex - 6), creadex.entries.Count - 8));
			int finishToIndex = Mathf.Min(startFromCreatureIndex + 8, creadex.entries.Count);
			
			for (int i = startFromCreatureIndex; i < finishToIndex; i++)
			{
				RegisterCreatureItem slot = Instantiate(template, creadexGrid.transform);
                
				FCreadexEntry entry = creadex.entries[i];
				
				slot.gameObject.SetActive(true);

				if (entry == null)
				{
					// Empty entries become blank slots holding the default creature type. Slot
					// numbers are 1-based positions in the full creadex, not in the window.
					slot.Init(default(CreatureType), false, false, i + 1);
				}
				else if (entry.name == creature)
				{
					// The current creature is always shown as not caught, whatever its
					// caughtQuantity. _currentItem is set here only when that creature falls
					// inside the eight-slot window.
					slot.Init(entry.name, entry.seen, false, i + 1);
					_currentItem = slot;
				}
				else
				{
					slot.Init(entry.name, entry.seen, entry.caughtQuantity > 0, i + 1);
				}
			}
		}

		public void PlaceCoverImg()
		{
			if (_currentItem != null)
			{
				// Passing false for worldPositionStays together with a zero anchored position
				// centres the cover over the current slot.
				coverImg.transform.SetParent(_currentItem.transform, false);
				coverImg.rectTransform.anchoredPosition = Vector2.zero;
			}
		}

		public void ReplaceSilhouette()
		{
			if (_currentItem != null)
			{
				// Shows the current slot as seen and caught. The number argument passed here is 0,
				// not the slot's creadex position.
				_currentItem.Init(_currentCreature, true, true, 0);
			}
		}
		
		public void Close()
		{
			if (_onClose != null)
			{
				_onClose();
			}
		}

		public override bool IsDestroyable()
		{
			return true;
		}
	}
}
