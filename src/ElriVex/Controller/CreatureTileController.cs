/*
 * Drives one creature slot in a list or battle lineup. SetModel fills the labels, bars and icons
 * from either an owned creature or a fight creature, SetNull and SetEmpty turn the slot into a
 * placeholder, and the Mark methods overlay a status icon. Configure stores the battle and border
 * flags that SetModel later reads through UpdateBattleMode, so it has to run before a model is set
 * for those flags to apply. Selection state is not a field but the active state of Border, which
 * UpdateBattleMode also writes. PlayHealAnim animates the hp bar toward a new value with one
 * coroutine at a time and then calls back.
 */
using UnityEngine;
using UnityEngine.UI;
using Gen;
using ElriVex.Command;
using System;
using System.Collections;
using ElriVex.Component;
using Util;

namespace ElriVex.Controller
{
    public class CreatureTileController : MonoBehaviour
    {
        public Text creatureName;
        public Text cp;
        public Image Border;
        public RawImage creatureImg;
        public RawImage elementType;
        public RawImage attackerType;
        public GameObject healthBar;
        public Image hpFiller;
        public Button healBtn;
        public RawImage MarkIcon;
        public LongPress Listener;
        public GameObject disabledOverlay;

        /// <summary>
        /// Both flags are set only by Configure. When true, _battleMode shows the element icon and
        /// allows the heal button, and _showBorder is the Border state applied on every SetModel.
        /// </summary>
        private bool _battleMode;
        private bool _showBorder;

        /// <summary>
        /// Placeholder texture captured in Awake from the image as set up in the scene;
        /// SetEmpty(true) puts it back.
        /// </summary>
        private Texture _initialImage;

        /// <summary>
        /// Name tint used while a mark icon is shown; DefaultColor is the gray restored when the
        /// mark is removed.
        /// </summary>
        private static readonly Color MarkedColor = new Color(0.173f, 0.741f, 0.196f);
        private static readonly Color DefaultColor = new Color(93f / 255f, 98f / 255f, 105f / 255f);

        /// <summary>
        /// Running HealProgress, kept so that a second PlayHealAnim stops the first before
        /// starting; it is cleared when the coroutine ends.
        /// </summary>
        private Coroutine _healCoroutine;

        public FUserCreature UserCreature { get; private set; }

        public FFightCreature FightCreature { get; private set; }

        void Awake()
        {
            _initialImage = creatureImg.texture;
        }

        public void Configure(bool battleMode, bool showBorder)
        {
            _battleMode = battleMode;
            _showBorder = showBorder;
        }

        public void SetModel(FUserCreature model)
        {
            // A tile without a cp label leaves the model unset and the view untouched.
            if (cp == null)
            {
                return;
            }
            UserCreature = model;
            SetEmpty(false);
            creatureName.text = model.GetDisplayName();
            cp.text = model.cp.ToString();
            // Black when cp equals baseCp, and the increased color whenever the two differ.
            cp.color = model.cp == model.baseCp ? CreatureDetailsPanel.COLOR_CP_BASE_BLACK : CreatureDetailsPanel.COLOR_CP_INCREASED;
            // Fraction of health left, e.g. hp 30 of totalHp 60 gives a half-filled bar.
            hpFiller.fillAmount = model.hp / model.totalHp;
            // Set after SetEmpty(false), which shows the heal button unconditionally; here it
            // stays visible only in battle mode and for damaged creatures.
            healBtn.gameObject.SetActive(_battleMode && model.IsDamaged());
            creatureImg.texture = Main.Prefabs.creatures.GetIconByName(model.name);
            elementType.texture = Main.Prefabs.sprites.GetElementSmall(model.elementType);
            attackerType.texture = Main.Prefabs.sprites.GetAttackerTypeSmall(model.isAttacker);
            attackerType.color = Main.Prefabs.sprites.GroupColor[model.group];
            // Resizes each image to its new texture's own pixel size.
            creatureImg.SetNativeSize();
            elementType.SetNativeSize();
            attackerType.SetNativeSize();
            // Runs last so the border and element icon follow the Configure flags; this also
            // resets any selection made through SetSelected back to _showBorder.
            UpdateBattleMode();
        }

        public void SetModel(FFightCreature model)
        {
            if (cp == null)
            {
                return;
            }
            FightCreature = model;
            // Clears the owned creature so GetId, IsEmpty and Refresh see only the fight creature.
            UserCreature = null;
            SetEmpty(false);
            creatureName.text = model.GetDisplayName();
            cp.text = model.cp.ToString();
            cp.color = model.cp == model.baseCp ? CreatureDetailsPanel.COLOR_CP_BASE_BLACK : CreatureDetailsPanel.COLOR_CP_INCREASED;
            hpFiller.fillAmount = model.hp / model.totalHp;
            // Damaged here means hp below totalHp.
            healBtn.gameObject.SetActive(_battleMode && model.hp < model.totalHp);
            creatureImg.texture = Main.Prefabs.creatures.GetIconByName(model.name);
            elementType.texture = Main.Prefabs.sprites.GetElementSmall(model.type);
            attackerType.texture = Main.Prefabs.sprites.GetAttackerTypeSmall(model.attacker);
            // No group is read from a fight creature, so the first GroupColor entry is used.
            attackerType.color = Main.Prefabs.sprites.GroupColor[0];
            creatureImg.SetNativeSize();
            elementType.SetNativeSize();
            attackerType.SetNativeSize();
            UpdateBattleMode();
        }

        public void SetNull()
        {
            if (cp == null)
            {
                return;
            }
            SetEmpty(true);
            // SetEmpty(true) has just re-shown the image with the placeholder; an unset slot hides
            // it altogether.
            creatureImg.gameObject.SetActive(false);
            // Disables long-press input and drops the click handlers on the tile and heal button,
            // so a reused tile keeps no callbacks from its previous creature.
            Listener.interactable = false;
            Listener.onClick.RemoveAllListeners();
            healBtn.onClick.RemoveAllListeners();
            // Null removes the mark icon and resets the name color.
            MarkTile(null);
        }

        void UpdateBattleMode()
        {
            Border.gameObject.SetActive(_showBorder);
            elementType.gameObject.SetActive(_battleMode);
            attackerType.gameObject.SetActive(true);
        }

        public void SetEmpty(bool empty)
        {
            // Emptying restores the placeholder image, forgets both models and clears the
            // selection border before the visibility pass below.
            if (empty)
            {
                creatureImg.texture = _initialImage;
                creatureImg.SetNativeSize();
                UserCreature = null;
                FightCreature = null;
                SetSelected(false);
            }
            if (creatureImg == null)
            {
                return;
            }
            // The creature image stays visible in both states and shows the placeholder when
            // empty; every other field is shown only when the tile is not empty.
            creatureImg.gameObject.SetActive(true);
            creatureName.gameObject.SetActive(!empty);
            // Hides the cp label's parent object, so any frame around the value goes with it.
            cp.rectTransform.parent.gameObject.SetActive(!empty);
            healthBar.gameObject.SetActive(!empty);
            healBtn.gameObject.SetActive(!empty);
            elementType.gameObject.SetActive(!empty);
            attackerType.gameObject.SetActive(!empty);
        }

        public bool IsEmpty()
        {
            return UserCreature == null && FightCreature == null;
        }

        public bool ToggleSelected()
        {
            // Returns the new state read back from Border: true when the tile became selected.
            SetSelected(!IsSelected());
            return IsSelected();
        }

        public bool IsSelected()
        {
            // Selection is the Border's own active flag, so anything that toggles Border changes
            // the answer.
            return Border.gameObject.activeSelf;
        }

        public void SetSelected(bool value)
        {
            Border.gameObject.SetActive(value);
        }

        public void MarkTileWithTick(bool doMark)
        {
            MarkTile(doMark ? "mark_tick" : null);
        }

        public void MarkTileAsArenaDefender(bool doMark)
        {
            MarkTile(doMark ? "mark_arena" : null);
        }
        
        public void MarkTileAsBuddy()
        {
            MarkTile("mark_buddy");
        }

        public void MarkTileAsLibraryDefender(bool doMark)
        {
            MarkTile(doMark ? "mark_library" : null);
        }

        public void MarkTile(string textureName)
        {
            // A texture name shows that icon and tints the name. Null hides the icon, so each Mark
            // method called with false clears whatever mark is on the tile, not only its own.
            if (textureName != null)
            {
                MarkIcon.texture = Main.Prefabs.sprites.GetCommonTexture(textureName);
                MarkIcon.gameObject.SetActive(true);
                creatureName.color = MarkedColor;
            }
            else
            {
                MarkIcon.gameObject.SetActive(false);
                creatureName.color = DefaultColor;
            }
        }

        public string GetId()
        {
            // The owned creature wins when both are set.
            if (UserCreature != null)
            {
                return UserCreature.id;
            }
            if (FightCreature != null)
            {
                return FightCreature.id;
            }
            return null;
        }

        /// <summary>
        /// Re-applies the stored owned creature, picking up changes made to its fields since the
        /// last SetModel.
        /// </summary>
        public void Refresh()
        {
            SetModel(UserCreature);
        }

        public void RefreshHp(float newHp)
        {
            // Writes the new hp into the model itself, then redraws the tile from it.
            UserCreature.hp = newHp;
            SetModel(UserCreature);
        }

        public void PlayHealAnim(ItemType type, bool anim, float newHp, Action onHealed)
        {
            GameObject effect;
            // Items that neither heal nor resurrect return here, with no effect and no change to
            // the bar.
            if (type.IsHeal())
            {
                effect = Main.Prefabs.sprites.healEffect;
            }
            else if (type.IsResurrection())
            {
                effect = Main.Prefabs.sprites.resurectionEffect;
            }
            else return;
            if (anim)
            {
                var go = Instantiate(effect);
                // The effect object is attached to this tile and its animator is started; nothing
                // here destroys it.
                go.SetParent(gameObject);
                go.GetComponent<Animator>().SetTrigger("Start");
            }
            if (_healCoroutine != null)
            {
                // Stopping an earlier run also drops its onHealed callback, which is then never
                // invoked.
                StopCoroutine(_healCoroutine);
            }
            // The target is capped at a full bar: newHp 150 against totalHp 100 gives 1, not 1.5.
            _healCoroutine = SmartCoroutine.Start(this, HealProgress(hpFiller.fillAmount, Mathf.Min(1f, newHp / UserCreature.totalHp), onHealed));
        }

        private IEnumerator HealProgress(float startFill, float targetFill, Action onHealed)
        {
            // Timing is a 0.5 s pause, a 2 s fill, a 1.5 s hold, then onHealed.
            yield return new WaitForSeconds(0.5f);
            var start = Time.realtimeSinceStartup;
            float totalTime = 2f;
            // Real time since the start drives the fill, so going from 0.25 to 0.75 the bar reads
            // 0.5 after one second.
            for (float delta; (delta = Time.realtimeSinceStartup - start) < totalTime;)
            {
                var percent = delta / totalTime;
                hpFiller.fillAmount = startFill + (targetFill - startFill) * percent;
                yield return null;
            }
            // Sets the exact target, since the last frame of the loop stops short of it.
            hpFiller.fillAmount = startFill + (targetFill - startFill);
            yield return new WaitForSeconds(1.5f);
            onHealed.Invoke();
            _healCoroutine = null;
        }
    }
}
