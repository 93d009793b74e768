/*
 * Fills in and shows the post-battle result screen in one of three variants: arena, encounter or
 * wizard battle. Each Show method first calls SetResultText, which writes the win/lose headline
 * and hides all three panels, then fills and activates only its own panel and the root object.
 * Loot display is handed off to the shared loot controller from GameContext. Close hides
 * everything, asks that controller to show its delayed loot unless the wizard panel was the one
 * open, and then closes the arena in WorldContext.
 */
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.UI;
using Util;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using Prefabs = ElriVex.Main.Prefabs;

namespace ElriVex.Arena {
    public class ArenaBattleResultController : MonoBehaviour {

        public Text resultText;
        public Text resultTextWizard;
        public GameObject arenaResult;
        public Text arenaLabel;
        public Text arenaLevel;
        public Text arenaCurrentPrestige;
        public Text arenaExpGained;
        public Text arenaCreaturesDefeated;
        public Text arenaPrestigeBonusStrong;
        public Text arenaPrestigeBonusKillAll;
        public PrestigeAnimator prestigeAnimator;

        public GameObject EncounterResult;
        public Image EncounterResultBg;
        public Image EncounterClawsImg;
        public GameObject CreaturePos;
        public GameObject circleFx;
        public Text EncounterResultText;
        public Text EncounterXpGained;
        public Text EncounterDustGained;
        public GameObject EncounterRunesGained;

        public GameObject WizardResult;
        public Text wizardExpValue;
        public Text wizardDustValue;
        public GameObject wizardCreatures;
        public GameObject candiesList;
        public WizardBattleResultCreatureItem wizardCreatureItem;
        public WizzardCandyRow candyRowTemplate;

        /// <summary>
        /// Solid win and lose colors for the encounter background. The two transparent variants
        /// below keep the same RGB at alpha 0.2 and tint the claws image.
        /// </summary>
        private static readonly Color EncounterWinColor = GameObjectEx.IntToColor(0x134DFF);

        private static readonly Color EncounterLoseColor = GameObjectEx.IntToColor(0xFF1E13);

        private static readonly Color EncounterWinColorTransparent = new Color(EncounterWinColor.r,
            EncounterWinColor.g, EncounterWinColor.b, 0.2f);

        private static readonly Color EncounterLoseColorTransparent = new Color(EncounterLoseColor.r,
            EncounterLoseColor.g, EncounterLoseColor.b, 0.2f);

        public void Start() {
        }

        /// <summary>
        /// Builds a lost encounter whose loot holds 1005 exp and 105 dust, then shows it against
        /// MONSTER_DUNGEON_1. The exp row therefore reads "+1005" and the dust row reads "+105".
        /// </summary>
        public void FillTestData() {
            var encounterResult = new FEncounterBattleResult
            {
                victory = false,
                loot = new FLoot
                {
                    lootList = new List<FBaseLootItem>
                    {
                        new FLootItemExp()
                        {
                            qty = 1005
                        },
                        new FLootItemDust()
                        {
                            qty = 105
                        }
                    }
                },
                resultScreenDelay = 0f
            };

            ShowEncounter(encounterResult, CreatureType.MONSTER_DUNGEON_1);
        }

        public void Close() {
            // This check has to run before the panels are hidden below, or activeSelf would always
            // be false here. After a wizard battle the loot was already passed straight to
            // ShowLootResult, so DoShowDelayed is skipped.
            if (!WizardResult.activeSelf) {
                GameContext.i.lootController.DoShowDelayed();
            }

            gameObject.SetActive(false);

            arenaResult.SetActive(false);
            EncounterResult.SetActive(false);
            WizardResult.SetActive(false);

            WorldContext.i.Arena.Close();
        }

        /// <summary>
        /// Unlike the other variants, the arena variant turns on the circle effect. It activates
        /// arenaResult only after SetResultText, because that call hides every panel.
        /// </summary>
        public void ShowArena(FArenaBattleResult battleResult) {
            circleFx.SetActive(true);

            SetResultText(battleResult.victory, false);

            arenaResult.SetActive(true);
            gameObject.SetActive(true);

            arenaLabel.text = CombinedName.ToUserString(battleResult.combinedName);
            arenaLevel.text = battleResult.level.ToString();
            // The "current / next" prestige text appears only from level 1 upward. At level 0 the
            // label is left empty.
            arenaCurrentPrestige.text = battleResult.level > 0
                ? battleResult.currentPrestige + " / " + battleResult.nextLevelPrestige
                : string.Empty;

            // The prestige bar animation is driven by the current prestige, level and change,
            // measured against the level thresholds in the user's config.
            prestigeAnimator.Animate(battleResult.currentPrestige, battleResult.level, battleResult.prestigeChange,
                UserProfile.config.arenaLevelsThreshold);
            arenaExpGained.text = LocalizationManager.GetLocalizedValue("key.battle.result.exp") + ": +" + battleResult.userExpGained;
            arenaCreaturesDefeated.text = battleResult.creaturesDefeated.ToString();

            // The "kill stronger" bonus row is shown only for ally arenas, while the "kill all"
            // bonus row below is always shown. Both values get a "+" prefix even when they are
            // zero.
            arenaPrestigeBonusStrong.transform.parent.gameObject.SetActive(battleResult.allyArena);
            arenaPrestigeBonusStrong.text = "+" + battleResult.prestigeBonusKillStronger;

            arenaPrestigeBonusKillAll.transform.parent.gameObject.SetActive(true);
            arenaPrestigeBonusKillAll.text = "+" + battleResult.prestigeBonusKillAll;

            GameContext.i.lootController.ShowGroupedDelayedLootResult(battleResult.loot);
        }

        /// <summary>
        /// Sets the headline from different localization keys for wizard and non-wizard battles. A
        /// wizard battle hides resultText and writes to resultTextWizard instead.
        /// </summary>
        private void SetResultText(bool victory, bool wizard) {
            if (wizard) {
                resultText.gameObject.SetActive(false);

                resultTextWizard.text =
                    $"{LocalizationManager.GetLocalizedValue(victory ? "key.wizardBattle.result.win" : "key.wizardBattle.result.lose")}";
            }
            else {
                resultText.gameObject.SetActive(true);

                resultText.text =
                    $"{LocalizationManager.GetLocalizedValue(victory ? "key.battle.result.win" : "key.battle.result.lose")}";
            }

            // Resets all three panels so that whichever Show method called this ends with only its
            // own panel active.
            arenaResult.SetActive(false);
            EncounterResult.SetActive(false);
            WizardResult.SetActive(false);
        }

        public void ShowEncounter(FEncounterBattleResult battleResult, CreatureType enemy) {
            SetResultText(battleResult.victory, false);

            CreaturePos.gameObject.ClearChildren();
            // The enemy model is rebuilt from scratch on each call: old children are cleared, the
            // new model is scaled to a quarter size and moved onto the "EncounterResultPanel"
            // layer along with all its children.
            var creature = Prefabs.creatures.InstantiateCreature(enemy, CreaturePos.gameObject);
            creature.transform.localScale = Vector3.one * 0.25f;
            creature.SetLayersRecursively("EncounterResultPanel");

            EncounterResultBg.color = battleResult.victory ? EncounterWinColor : EncounterLoseColor;
            EncounterClawsImg.color = battleResult.victory ? EncounterWinColorTransparent : EncounterLoseColorTransparent;
            EncounterResultText.text = LocalizationManager.GetLocalizedValue(battleResult.victory
                ? "dialog.encounter.result.outcome.win"
                : "dialog.encounter.result.outcome.lose");

            var exp = battleResult.loot.GetExp();
            // The exp and dust rows are hidden entirely when their amount is 0. Otherwise
            // FormatIncrementNumber produces the text.
            EncounterXpGained.gameObject.transform.parent.gameObject.SetActive(!(exp == 0));
            EncounterXpGained.text = FormatIncrementNumber(exp);

            var dust = battleResult.loot.GetDust();

            EncounterDustGained.gameObject.transform.parent.gameObject.SetActive(!(dust == 0));
            EncounterDustGained.text = FormatIncrementNumber(dust);

            EncounterRunesGained.ClearChildren();
            // Only loot entries of type FLootItemItem whose item is a rune get an icon. Each one
            // becomes a new 180x180 RawImage named after the item type and parented under
            // EncounterRunesGained.
            battleResult.loot.lootList.ForEach(item =>
            {
                if (item is FLootItemItem) {
                    var itemType = ((FLootItemItem) item).item;
                    if (itemType.IsRune()) {
                        var go = new GameObject();
                        go.name = itemType + "";
                        var rawImage = go.AddComponent<RawImage>();
                        rawImage.texture = Prefabs.sprites.GetItemByName(itemType);
                        rawImage.rectTransform.sizeDelta = new Vector2(180, 180);
                        go.SetParent(EncounterRunesGained);
                    }
                }
            });

            GameContext.i.lootController.ShowGroupedDelayedLootResult(battleResult.loot);

            EncounterResult.SetActive(true);
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Prefixes a "+" only for positive numbers: 105 gives "+105", 0 gives "0" and -5 gives
        /// "-5".
        /// </summary>
        private static string FormatIncrementNumber(int num) {
            return (num > 0 ? "+" : string.Empty) + num;
        }

        public void ShowWizard(FWizardBattleResult battleResult) {
            SetResultText(battleResult.victory, true);

            wizardExpValue.text = battleResult.loot.GetExp().ToString();
            wizardDustValue.text = battleResult.loot.GetDust().ToString();

            wizardCreatures.ClearChildren();
            // attackerHps is read in parallel with attackerTypes by index, so it must have at
            // least as many entries. Each value goes straight into an Image fillAmount, which
            // Unity clamps to the 0 to 1 range.
            for (var i = 0; i < battleResult.attackerTypes.Count; i++) {
                var row = Instantiate(wizardCreatureItem);
                row.creature.texture = Prefabs.creatures.GetIconByName(battleResult.attackerTypes[i]);
                row.hpFiller.fillAmount = battleResult.attackerHps[i];
                row.gameObject.SetActive(true);
                row.gameObject.SetParent(wizardCreatures);
            }

            WizardResult.SetActive(true);
            gameObject.SetActive(true);

            candiesList.ClearChildren();

            foreach (var item in battleResult.candies) {
                var row = Instantiate(candyRowTemplate);
                row.title.text = LocalizedTitles.Candie(item);
                row.icon.texture = Prefabs.sprites.GetCandyByName(item);
                row.gameObject.SetActive(true);
                row.gameObject.SetParent(candiesList);
            }

            // Regular loot is shown at once, while levelUpLoot goes through the grouped delayed
            // path.
            GameContext.i.lootController.ShowLootResult(battleResult.loot);
            GameContext.i.lootController.ShowGroupedDelayedLootResult(battleResult.levelUpLoot);

            // The 0.2 second delay lets the rows added above be laid out before the content height
            // is read. Scrolling is enabled only when that height exceeds 1920.
            SmartCoroutine.DelayedExecute(this, () =>
            {
                WizardResult.GetComponent<ScrollRect>().enabled =
                    WizardResult.GetComponent<ScrollRect>().content.sizeDelta.y > 1920;
            }, 0.2f);
        }
    }
}
