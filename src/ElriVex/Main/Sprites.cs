/*
 * Loads and caches UI textures from the UI/Sprites resource folder, keyed by name, enum value or
 * number. Most getters choose a subfolder and call GetTexture. GetTexture returns a cached entry,
 * or else loads UI/Sprites/<path><key> through Texture2DAsset, falls back to UI/Sprites/_default
 * when the result is null, and caches it. Element and attacker-type icons use their own caches
 * with the same lookup but no fallback. Fixed icons, group colors and journal icons are loaded
 * once, as readonly fields, when a Sprites object is created.
 */
using ElriVex.Component;
using Gen;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElriVex.Main
{
	public class Sprites
	{
		private readonly Dictionary<String, Texture2D> _common = new Dictionary<String, Texture2D>();
		/// <summary>
		/// Shared by rune slots and item icons. Rune-slot keys carry the _rune_slot suffix, so they
		/// stay apart from plain item names.
		/// </summary>
		private readonly Dictionary<String, Texture2D> _items = new Dictionary<String, Texture2D>();
		private readonly Dictionary<String, Texture2D> _personalization = new Dictionary<String, Texture2D>();
        private readonly Dictionary<BuffType, Texture2D> _buffs = new Dictionary<BuffType, Texture2D>();
        private readonly Dictionary<InstantUseItem, Texture2D> _instantUseItem = new Dictionary<InstantUseItem, Texture2D>();
		private readonly Dictionary<String, Texture2D> _recipes = new Dictionary<String, Texture2D>();
		private readonly Dictionary<ElementType, Texture2D> _elementTypes = new Dictionary<ElementType, Texture2D>();
		private readonly Dictionary<ElementType, Texture2D> _elementTypesSmall = new Dictionary<ElementType, Texture2D>();
		private readonly Dictionary<bool, Texture2D> _attackerTypeSmall = new Dictionary<bool, Texture2D>();
		private readonly Dictionary<int, Texture2D> _donates = new Dictionary<int, Texture2D>();
		private readonly Dictionary<String, Texture2D> _candies = new Dictionary<String, Texture2D>();
		public readonly Texture2D attacker = Resources.Load<Texture2D>("UI/Sprites/AttackerTypes/Sword_color");
		public readonly Texture2D defender = Resources.Load<Texture2D>("UI/Sprites/AttackerTypes/Shild_color");
		public readonly GameObject healEffect = Resources.Load<GameObject>("UI/items/UI_heal");
		public readonly GameObject resurectionEffect = Resources.Load<GameObject>("UI/items/UI_resurection");
		/// <summary>
		/// Maps a group index from 0 to 3 to a color. Index 0 is fully transparent white, and 1 to
		/// 3 come from packed integers converted by GameObjectEx.IntToColor.
		/// </summary>
		public readonly Dictionary<Int32, Color> GroupColor = new Dictionary<Int32, Color> { {0, new Color(1,1,1,0)}, { 1, GameObjectEx.IntToColor(49920) },	{ 2, GameObjectEx.IntToColor(16763392) },{ 3, GameObjectEx.IntToColor(16731434) } };
		public readonly Texture2D menuBestiary = Resources.Load<Texture2D>("UI/Sprites/Menu/menuCreadex");
		public readonly Texture2D menuDate = Resources.Load<Texture2D>("UI/Sprites/Menu/menuDate");
		public readonly Texture2D menuGroup1 = Resources.Load<Texture2D>("UI/Sprites/Menu/group1");
		public readonly Texture2D menuGroup2 = Resources.Load<Texture2D>("UI/Sprites/Menu/group2");
		public readonly Texture2D menuGroup3 = Resources.Load<Texture2D>("UI/Sprites/Menu/group3");
		public readonly Texture2D menuName = Resources.Load<Texture2D>("UI/Sprites/Menu/menuName");
		public readonly Texture2D menuCp = Resources.Load<Texture2D>("UI/Sprites/Menu/menuCp");
        public readonly Texture2D loadingBackground = Resources.Load<Texture2D>("UI/Sprites/loadingBg");
        public readonly Texture2D libraryIcon = Resources.Load<Texture2D>("UI/Sprites/Journal/library");
        /// <summary>
        /// Daily and weekly quest events share the obelisk icon. Event types not listed have no
        /// entry, so indexing them throws KeyNotFoundException.
        /// </summary>
        public readonly Dictionary<EventLogType,Texture2D> JournalIcons = new Dictionary<EventLogType, Texture2D> {
            {EventLogType.WIZARD_BATTLE_LIMIT_ENHANCED,Resources.Load<Texture2D>("UI/Sprites/Journal/WizardBattleLimitUpgrade")},
            {EventLogType.UPGRADE_BAG_BOUGHT,Resources.Load<Texture2D>("UI/Sprites/Items/icons/upgradeBag")},
            {EventLogType.UPGRADE_STORAGE_BOUGHT,Resources.Load<Texture2D>("UI/Sprites/Items/icons/upgradeStorage")},
            {EventLogType.CHEST_OPENED,Resources.Load<Texture2D>("UI/Sprites/Journal/Chest")},
            {EventLogType.LEVEL_UP,Resources.Load<Texture2D>("UI/Sprites/Journal/XP")},
            {EventLogType.DAILY_QUEST_COMPLETED,Resources.Load<Texture2D>("UI/Sprites/Journal/obelisk")},
            {EventLogType.WEEKLY_QUEST_COMPLETED,Resources.Load<Texture2D>("UI/Sprites/Journal/obelisk")},
            {EventLogType.HARD_CURRENCY_BOUGHT,Resources.Load<Texture2D>("UI/Sprites/Common/coin_78x78")}
        };

        public Texture2D GetCommonTexture(String name)
		{
			return GetTexture(_common, name, "Common/");
		}

		public Texture2D GetRuneSlot(String name)
		{
			// Loads Items/RuneSlot/<name>_rune_slot and caches it in _items under that suffixed
			// key.
			return GetTexture(_items, name + "_rune_slot", "Items/RuneSlot/");
		}

		public Texture2D GetItemByName (String name)
		{
			return GetTexture(_items, name, "Items/icons/");
		}

		public Texture2D GetItemByName (ItemType type)
		{
			// The key is the enum name, so GetItemByName(ItemType.X) and GetItemByName("X") share
			// one cache entry.
			return GetTexture(_items, type.ToString(), "Items/icons/");
		}

		public Texture2D GetDonateByQuantity(int quantity)
		{
			// The quantity forms the file name: 100 loads UI/Sprites/Donate/100.
			return GetTexture(_donates, quantity, "Donate/");
        }

        public Texture2D GetBuff(BuffType buffType)
        {
            return GetTexture(_buffs, buffType, "Buffs/");
        }

        public Texture2D GetBuff(String buffType)
        {
            // Enum.Parse is case-sensitive here. It throws for a name not in BuffType before any
            // cache lookup.
            return GetBuff((BuffType)Enum.Parse(typeof(BuffType), buffType));
        }

        public Texture2D GetInstantUseItem(String instantUseItem)
        {
            return GetInstantUseItem((InstantUseItem)Enum.Parse(typeof(InstantUseItem), instantUseItem));
        }

        public Texture2D GetInstantUseItem(InstantUseItem instantUseItem)
        {
            // Looks under the IntsantItems/ folder with the enum name as the file name.
            return GetTexture(_instantUseItem, instantUseItem, "IntsantItems/");
        }

        public Texture2D GetRecipeByName (String recipe)
		{
			return GetTexture(_recipes, recipe, "Recipes/");
		}

		public Texture2D GetCandyByName (String candy)
		{
			return GetTexture(_candies, candy, "Candy/");
		}

		public Texture2D GetCandyByName (CreatureType candy)
		{
			return GetTexture(_candies, candy.ToString(), "Candy/");
		}

		public Texture2D GetElement (ElementType type)
		{
			Texture2D texture2D;
			if (_elementTypes.TryGetValue(type, out texture2D))
			{
				return texture2D;
			}

			// Unlike GetTexture, there is no _default fallback. The loaded result is cached as it
			// is.
			texture2D = new Texture2DAsset("UI/Sprites/ElementTypes/Medium/" + type);
			_elementTypes[type] = texture2D;
			return texture2D;
		}

		public Texture2D GetElementSmall (ElementType type)
		{
			Texture2D texture2D;
			if (_elementTypesSmall.TryGetValue(type, out texture2D))
			{
				return texture2D;
			}

			texture2D = new Texture2DAsset("UI/Sprites/ElementTypes/Small/" + type);
			_elementTypesSmall[type] = texture2D;
			return texture2D;
		}

		public Texture2D GetAttackerTypeSmall (bool isAttacker)
		{
			Texture2D texture2D;
			if (_attackerTypeSmall.TryGetValue(isAttacker, out texture2D))
			{
				return texture2D;
			}
			// Only two keys are possible, so this cache holds at most two textures.
			texture2D = new Texture2DAsset("UI/Sprites/AttackerTypes/" + (isAttacker ? "attacker_small" : "defender_small"));
			_attackerTypeSmall[isAttacker] = texture2D;
			return texture2D;
		}

		private Texture2D GetTexture<T>(Dictionary<T, Texture2D> map, T key, String path)
		{
			Texture2D texture2D;
			if (map.TryGetValue(key, out texture2D))
			{
				return texture2D;
			}

			// The key's ToString forms the file name. Key Potion with path Items/icons/ loads
			// UI/Sprites/Items/icons/Potion.
			texture2D = new Texture2DAsset("UI/Sprites/" + path + key);
			// A failed load is replaced by the _default texture and cached under the original key,
			// so the missing path is not tried again.
			if (texture2D == null)
			{
				texture2D = new Texture2DAsset("UI/Sprites/_default");
			}
			map[key] = texture2D;
			return texture2D;
		}

		public Texture2D GetPersonalization(PersonalizedStop personalizedValue)
		{
			// Both the cache key and the file name append _personalization_icon to the enum name.
			return GetTexture(_personalization, personalizedValue.ToString() + "_personalization_icon", "PersonalizationIcons/");
		}
	}
}
