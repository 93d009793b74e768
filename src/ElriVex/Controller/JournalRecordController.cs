/*
 * Renders one journal record into a UI row. Init calls FillRecordInfo, which uses record.type to
 * pick an icon, format arguments and optional loot tiles, then formats the record time relative to
 * today. The description comes from the localization key "event.log." plus the type, filled with
 * that type's param array. FillLoot builds the loot tiles: it parses JSON lists and maps out of
 * record.details through GetStrings and GetStringMap, and clones itemTemplate into itemsGrid
 * through AddLootItemToUI. Detail values are strings keyed by LogDetailsType names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using Core.Helpers;
using Util;
using Debug = UnityEngine.Debug;

namespace ElriVex.Controller {
	public class JournalRecordController : MonoBehaviour {
		public Text description;

		public GameObject cpRow;
		public Text cpValue;
		public Text time;
		public Image imageIcon;
		public JournalRecordItem itemTemplate;
		public GameObject itemsGrid;

		/// <summary>
		/// Any exception from FillRecordInfo is logged, and Init returns before the time text is
		/// set and before the object is activated. An unknown type does not throw, so it still gets
		/// a time and is shown.
		/// </summary>
		public void Init(FJournalRecord record) {
			try {
				FillRecordInfo(record);
			} catch (Exception e) {
				Debug.LogException(e);
				return;
			}


			// record.date holds milliseconds. The converted DateTime is shifted to the device's
			// local zone so the day comparisons below use local calendar days.
			var date = TimeHelper.MilisecondsToDatetime(record.date);
			var localTime = TimeZone.CurrentTimeZone.ToLocalTime(date);

			// The same local day shows only the time, and the previous day shows the localized
			// yesterday word plus the time. Anything else, including dates after today, shows the
			// full date and time. For example, if today is the 10th, a record at 23:05 on the 9th
			// falls in the second branch.
			if (DateTime.Now.Date == localTime.Date) {
				time.text = TimeHelper.ToTimeString(localTime);
			} else if (DateTime.Now.Date.AddDays(-1) == localTime.Date) {
				time.text = LocalizationManager.GetLocalizedValue("key.journal.yesterday") + " " + TimeHelper.ToTimeString(localTime);
			}

			else {
				time.text = TimeHelper.ToDateTimeString(localTime);
			}

			gameObject.SetActive(true);
		}

		/// <summary>
		/// Each case sets icon or leaves it null, fills the CP row or loot where the event has
		/// them, and builds param. The order of param must match the placeholders of that type's
		/// localized string.
		/// </summary>
		void FillRecordInfo(FJournalRecord record) {
			Texture2D icon;
			object[] param;
			switch (record.type) {
				// Creature events show the creature icon looked up by name and enable the CP row
				// with the raw CP string.
				case EventLogType.CREATURE_CAUGHT:
					icon = Main.Prefabs.creatures.GetIconByName(record.details[LogDetailsType.CREATURE_NAME.ToString()]);
					cpValue.text = record.details[LogDetailsType.CREATURE_CP.ToString()];
					cpRow.SetActive(true);

					param = new object[] {
						LocalizedTitles.Creature(null, record.details[LogDetailsType.CREATURE_NAME.ToString()])
					};
					break;


				case EventLogType.EGG_HATCHED:
					icon = Main.Prefabs.creatures.GetIconByName(record.details[LogDetailsType.CREATURE_NAME.ToString()]);
					cpValue.text = record.details[LogDetailsType.CREATURE_CP.ToString()];
					cpRow.SetActive(true);
					// EGG_DISTANCE must parse as an int, or the exception reaches Init. A value of
					// 0 selects the gold text. Otherwise the text gets dist / 1000 with integer
					// division, so 5000 gives "5" and 2500 gives "2".
					var dist = int.Parse(record.details[LogDetailsType.EGG_DISTANCE.ToString()]);
					param = new object[] {
						LocalizedTitles.Creature(null, record.details[LogDetailsType.CREATURE_NAME.ToString()]),
						LocalizationManager.GetLocalizedValue(dist == 0 ? "event.log.EGG_HATCHED.gold" : "event.log.EGG_HATCHED.distance", (dist / 1000).ToString())
					};
					break;

				case EventLogType.ROOST_EGG_HATCHED:
					icon = Main.Prefabs.creatures.GetIconByName(record.details[LogDetailsType.CREATURE_NAME.ToString()]);
					cpValue.text = record.details[LogDetailsType.CREATURE_CP.ToString()];
					cpRow.SetActive(true);
					// Here the divided distance goes in as an int rather than a string, so 10000
					// becomes 10.
					param = new object[] {
						LocalizedTitles.Creature(null, record.details[LogDetailsType.CREATURE_NAME.ToString()]),
						int.Parse(record.details[LogDetailsType.EGG_DISTANCE.ToString()]) / 1000
					};
					break;

				case EventLogType.CHEST_OPENED:
					icon = Main.Prefabs.sprites.JournalIcons[EventLogType.CHEST_OPENED];
					FillLoot(record);
					param = new object[] { };
					break;

				case EventLogType.ENCOUNTER_VICTORY:
					icon = Main.Prefabs.creatures.GetIconByName(record.details[LogDetailsType.CREATURE_NAME.ToString()]);
					FillLoot(record);
					param = new object[] { };
					break;

				case EventLogType.ENCOUNTER_LOOSE:
					icon = Main.Prefabs.creatures.GetIconByName(record.details[LogDetailsType.CREATURE_NAME.ToString()]);
					param = new object[] { };
					break;

				case EventLogType.ARENA_LOST_CONTROL:
				case EventLogType.LIBRARY_LIST_CONTROL:
					icon = Main.Prefabs.creatures.GetIconByName(record.details[LogDetailsType.CREATURE_NAME.ToString()]);
					// The alias is optional. TryGetValue leaves it null when the key is absent,
					// and it is passed to LocalizedTitles.Creature as is.
					string alias;
					record.details.TryGetValue(LogDetailsType.CREATURE_ALIAS.ToString(), out alias);
					// BUILDING_NAME must be numeric, and CombinedName.ToUserString turns its int
					// into the display name.
					param = new object[] {
						CombinedName.ToUserString(int.Parse(record.details[LogDetailsType.BUILDING_NAME.ToString()])),
						LocalizedTitles.Creature(alias, record.details[LogDetailsType.CREATURE_NAME.ToString()])
					};
					break;

				case EventLogType.LEVEL_UP:
					icon = Main.Prefabs.sprites.JournalIcons[EventLogType.LEVEL_UP];
					FillLoot(record);
					param = new object[] {
						record.details[LogDetailsType.LEVEL.ToString()]
					};
					break;

				case EventLogType.BUDDY_FOUND_CANDY:
					icon = Main.Prefabs.creatures.GetIconByName(record.details[LogDetailsType.CREATURE_NAME.ToString()]);
					string alias2;
					record.details.TryGetValue(LogDetailsType.CREATURE_ALIAS.ToString(), out alias2);
					param = new object[] {
						LocalizedTitles.Candie(record.details[LogDetailsType.CANDY_TYPE.ToString()]),
						LocalizedTitles.Creature(alias2, record.details[LogDetailsType.CREATURE_NAME.ToString()])
					};
					break;

				case EventLogType.DAILY_QUEST_COMPLETED:
					icon = Main.Prefabs.sprites.JournalIcons[EventLogType.DAILY_QUEST_COMPLETED];
					FillLoot(record);
					param = new object[]{
						LocalizedTitles.QuestTitle(record.details[LogDetailsType.QUEST_TYPE.ToString()]),
					};
					break;

				case EventLogType.WEEKLY_QUEST_COMPLETED:
					icon = Main.Prefabs.sprites.JournalIcons[EventLogType.WEEKLY_QUEST_COMPLETED];
					FillLoot(record);
					param = new object[] { };
					break;

				case EventLogType.WIZARD_BATTLE_LIMIT_ENHANCED:
					icon = Main.Prefabs.sprites.JournalIcons[EventLogType.WIZARD_BATTLE_LIMIT_ENHANCED];
					// This icon is drawn at three quarters scale; the hard-currency icon below
					// uses half scale.
					imageIcon.gameObject.transform.localScale = Vector3.one * 0.75f;
					param = new object[] {
						record.details[LogDetailsType.COINS.ToString()]
					};
					break;

				case EventLogType.ITEM_BOUGHT:
					icon = Main.Prefabs.sprites.GetItemByName(record.details[LogDetailsType.ITEM_TYPE.ToString()]);
					param = new object[] {
						LocalizedTitles.Item(record.details[LogDetailsType.ITEM_TYPE.ToString()]),
						record.details[LogDetailsType.QUANTITY.ToString()],
						record.details[LogDetailsType.COINS.ToString()]
					};
					break;
				case EventLogType.ARTIFACT_BOUGHT:
					// icon stays null so the shared sprite step after the switch is skipped. The
					// sprite is set instead in the LoadArtifactByName callback, once the texture
					// is handed over.
					icon = null;
					Main.Prefabs.textures.LoadArtifactByName(record.details[LogDetailsType.ARTIFACT.ToString()], image => {
						imageIcon.overrideSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(.5f, .5f));
					});
					param = new object[] {
						LocalizedTitles.Artifact(record.details[LogDetailsType.ARTIFACT.ToString()]),
						record.details[LogDetailsType.COINS.ToString()]
					};
					break;

				case EventLogType.HARD_CURRENCY_BOUGHT:
					icon = Main.Prefabs.sprites.JournalIcons[EventLogType.HARD_CURRENCY_BOUGHT];
					imageIcon.gameObject.transform.localScale = Vector3.one * 0.5f;
					param = new object[] {
						record.details[LogDetailsType.COINS.ToString()],
						record.details[LogDetailsType.PRICE.ToString()]
					};
					break;

				case EventLogType.UPGRADE_BAG_BOUGHT:
					icon = Main.Prefabs.sprites.JournalIcons[EventLogType.UPGRADE_BAG_BOUGHT];
					imageIcon.gameObject.transform.localScale = Vector3.one * 0.75f;
					param = new object[] {
						record.details[LogDetailsType.COINS.ToString()]
					};
					break;
				case EventLogType.UPGRADE_STORAGE_BOUGHT:
					icon = Main.Prefabs.sprites.JournalIcons[EventLogType.UPGRADE_STORAGE_BOUGHT];
					imageIcon.gameObject.transform.localScale = Vector3.one * 0.75f;
					param = new object[] {
						record.details[LogDetailsType.COINS.ToString()]
					};
					break;

				default:
					// Unknown types return before the description and the object name are set.
					Debug.LogError("Unknown event type: " + record.type);
					return;
			}
			if (icon != null) {
				// The sprite spans the whole texture with a centred pivot and is applied as
				// overrideSprite.
				imageIcon.overrideSprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(.5f, .5f));
			}
			string loc;
			// A formatting failure is logged and replaced by a visible "???." marker plus the
			// type, so the row still renders.
			try {
				loc = LocalizationManager.GetLocalizedValue("event.log." + record.type, param);
			} catch (Exception e) {
				Debug.LogException(e);
				loc = "???." + record.type.ToString();
			}
			description.text = loc;
			gameObject.name = record.type.ToString();
		}

		/// <summary>
		/// Tiles are added in a fixed order: artifacts, items, instant-use items, recipes, candies,
		/// dust, buffs, experience, coins. LOOT_DUST, LOOT_EXP and LOOT_COIN are read
		/// unconditionally, and each JSON detail must be present and parseable.
		/// </summary>
		void FillLoot(FJournalRecord record) {
			var loot_artifacts = GetStrings(record, LogDetailsType.LOOT_ARTIFACTS);
			foreach (var artifact in loot_artifacts) {
				// Artifacts always show "+1", so the tile is never skipped and item is non-null.
				// Its texture is filled in when LoadArtifactByName calls back.
				var item = AddLootItemToUI(artifact, "+1", null);
				Main.Prefabs.textures.LoadArtifactByName(artifact, img => { item.image.texture = img; });
			}
			var loot_items = GetStringMap(record, LogDetailsType.LOOT_ITEMS);
			foreach (var itemPair in loot_items) {
				AddLootItemToUI(itemPair.Key, "+" + itemPair.Value, Main.Prefabs.sprites.GetItemByName(itemPair.Key));
			}
			var instantUseItems = GetStringMap(record, LogDetailsType.LOOT_INSTANT_USE_ITEMS);
			foreach (var instantUseItem in instantUseItems) {
				// Instant-use items show a minus prefix, so a zero count is not filtered out by
				// the "+0" check.
				AddLootItemToUI(instantUseItem.Key, "-" + instantUseItem.Value.ToUserString(), Main.Prefabs.sprites.GetInstantUseItem(instantUseItem.Key));
			}

			var loot_recipes = GetStrings(record, LogDetailsType.LOOT_RECIPE);
			foreach (var recipe in loot_recipes) {
				AddLootItemToUI(recipe, "+1", Main.Prefabs.sprites.GetRecipeByName(recipe));
			}
			var loot_candies = GetStringMap(record, LogDetailsType.LOOT_CANDY);
			foreach (var itemPair in loot_candies) {
				AddLootItemToUI(itemPair.Key, "+" + itemPair.Value, Main.Prefabs.sprites.GetCandyByName(itemPair.Key));
			}
			// A dust value of "0" produces "+0", and AddLootItemToUI skips the tile; experience
			// and coins behave the same way.
			AddLootItemToUI("key.loot.result.dust", "+" + record.details[LogDetailsType.LOOT_DUST.ToString()], Main.Prefabs.sprites.GetCommonTexture("dust"));

			var buffs = GetStringMap(record, LogDetailsType.LOOT_BUFF);
			foreach (var itemPair in buffs) {
				AddLootItemToUI(itemPair.Key, "+" + itemPair.Value, Main.Prefabs.sprites.GetBuff(itemPair.Key));
			}

			AddLootItemToUI("key.loot.result.exp", "+" + record.details[LogDetailsType.LOOT_EXP.ToString()], Main.Prefabs.sprites.GetCommonTexture("exp"));
			AddLootItemToUI("key.loot.result.coin", "+" + record.details[LogDetailsType.LOOT_COIN.ToString()], Main.Prefabs.sprites.GetCommonTexture("coin_78x78"));

			itemsGrid.SetActive(true);
		}

		/// <summary>
		/// Returns null without creating a tile when qty is exactly "+0". Otherwise it clones
		/// itemTemplate, names the copy after itemName, activates it and parents it to itemsGrid.
		/// </summary>
		JournalRecordItem AddLootItemToUI(string itemName, string qty, Texture2D icon) {
			if (qty == "+0") return null;
			var item = Instantiate(itemTemplate);
			item.name = itemName;
			item.label.text = qty;
			item.image.texture = icon;
			item.gameObject.SetActive(true);
			item.gameObject.SetParent(itemsGrid);
			return item;
		}

		Dictionary<string, int> GetStringMap(FJournalRecord record, LogDetailsType detailType) {
			// The detail must be a JSON object whose values go through ToString and int.Parse, so
			// {"a":3} yields a→3. A non-integer value throws.
			var map = (Dictionary<string, object>)Json.Deserialize(record.details[detailType.ToString()]);
			return map.ToDictionary(item => item.Key, item => int.Parse(item.Value.ToString()));
		}

		List<string> GetStrings(FJournalRecord record, LogDetailsType logType) {
			// The detail must be a JSON array, and each element is converted to its string form.
			var list = (List<object>)Json.Deserialize(record.details[logType.ToString()]);
			return list.Select(artifat => artifat.ToString()).ToList();
		}

		int GetInt(FJournalRecord record, LogDetailsType logType) {
			// Throws when the detail text is not an integer.
			return int.Parse(record.details[logType.ToString()]);
		}



	}
}
