using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ElriVex.Command;
using ElriVex.Controller;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using Util;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>The storage's creature list, the chest panel, the back key, catalogue slots, shop prompts and the encounter panel, on panels built as their prefabs are.</summary>
	public class PanelTests : IDisposable
	{
		private readonly string _data = Path.Combine(Path.GetTempPath(), "elrivex-panels-" + Guid.NewGuid().ToString("N"));

		public PanelTests()
		{
			Engine.Reset();
			Engine.DataPath = _data;
		}

		public void Dispose()
		{
			Engine.Reset();
			try { Directory.Delete(_data, true); } catch (IOException) { }
		}

		/// <summary>An inactive object with the component, its empty inspector fields filled as a prefab's are.</summary>
		internal static T Build<T>(string name) where T : UnityEngine.Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			var component = go.AddComponent<T>();
			Host.FillPlaceholders(go);
			return component;
		}

		/// <summary>A panel's close button, which the back key clicks.</summary>
		private static void CloseButton(DialogBehaviour panel)
		{
			var button = new GameObject("Close").AddComponent<Button>();
			button.transform.SetParent(panel.transform, false);
			button.gameObject.AddComponent<BackButtonBehaviour>();
			button.onClick.AddListener(panel.Hide);
		}

		/// <summary>The storage's creature page, with the tile prefab it instantiates (UI/items/CreatureTile) built alike.</summary>
		private static CreaturePanel CreatureList()
		{
			var tile = Build<CreatureTileController>("CreatureTile").gameObject;
			typeof(GameObjectAsset).GetField("_asset", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Prefabs.ui.items.creatureTile, tile);
			return Build<CreaturePanel>("Creatures");
		}

		private static readonly List<FUserCreature> Creatures = new List<FUserCreature>
		{
			new FUserCreature { id = "bolt", alias = "Bolt", cp = 100, hp = 40, totalHp = 40 },
			new FUserCreature { id = "ash", alias = "Ash", cp = 300, hp = 20, totalHp = 40, isArenaDefender = true },
			new FUserCreature { id = "amber", alias = "Amber", cp = 200, hp = 4, totalHp = 40 },
			new FUserCreature { id = "dusk", alias = "Dusk", cp = 50, hp = 0, totalHp = 40 }
		};

		/// <summary>Shown as the storage shows it (ShowAll without a filter), then handed the list as the creature cache answers.</summary>
		private static void Show(CreaturePanel panel, Func<FUserCreature, bool> filter, string tag, Action<CreatureTileController> onClick = null, List<string> marked = null)
		{
			if (filter == null) panel.Show(onClick, tag);
			else panel.Show(filter, onClick ?? (t => { }), null, marked, false, false, false, tag);
			panel.UpdateCreaturesList(new FUserCreaturesList { userCreatures = Creatures });
		}

		private static CreatureTileController[] Tiles(CreaturePanel panel) { return panel.grid.GetComponentsInChildren<CreatureTileController>(); }

		private static string Order(CreaturePanel panel) { return string.Join(" ", Tiles(panel).Select(t => t.creatureName.text)); }

		[Fact]
		public void TheCreatureListShowsWhatItsCallerFiltersInTheOrderLastChosenUnderTheCallersTag()
		{
			var panel = CreatureList();
			Show(panel, null, CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_MONSTRUM);
			Assert.Equal("Ash Amber Bolt Dusk", Order(panel));
			Assert.Equal("CP", panel.sortLabel.text);

			panel.OnSortClick();
			Assert.Equal("Dusk Amber Ash Bolt", Order(panel));
			Assert.Equal("HP", panel.sortLabel.text);
			panel.OnSortClick();
			Assert.Equal("Amber Ash Bolt Dusk", Order(panel));

			// The potion picker's list: damaged creatures only, in its own tag's order.
			Show(panel, c => c.IsDamaged(), CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_USE_ITEM);
			Assert.Equal("Ash Amber", Order(panel));

			// Kept for the next time the storage opens.
			panel.Hide();
			var again = CreatureList();
			Show(again, null, CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_MONSTRUM);
			Assert.Equal("Amber Ash Bolt Dusk", Order(again));
		}

		[Fact]
		public void ATileTapGoesToTheCallerOrSelectsItForTransferAndTilesCarryTheirMarks()
		{
			var panel = CreatureList();
			var tapped = new List<string>();
			Show(panel, c => true, CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_ENCOUNTER_DEFENDER, t => tapped.Add(t.GetId()), new List<string> { "amber" });
			var tiles = Tiles(panel).ToDictionary(t => t.GetId());
			Assert.Equal("mark_tick", tiles["amber"].MarkIcon.texture.name);
			Assert.Equal("mark_arena", tiles["ash"].MarkIcon.texture.name);
			Assert.False(tiles["bolt"].MarkIcon.gameObject.activeSelf);
			Assert.False(panel.transferButton.activeSelf);

			tiles["amber"].Listener.onClick.Invoke();
			Assert.Equal(new[] { "amber" }, tapped);

			// The storage opened from the catch screen converts creatures to candies: a tap selects.
			panel.SetTransferEnabled(true);
			Assert.True(panel.transferButton.activeSelf);
			tiles["bolt"].Listener.onClick.Invoke();
			Assert.True(tiles["bolt"].IsSelected());
			tiles["bolt"].Listener.onClick.Invoke();
			Assert.False(tiles["bolt"].IsSelected());
			Assert.Equal(new[] { "amber" }, tapped);
		}

		[Fact]
		public void TheChestPanelTellsWhetherTheChestWasOpened()
		{
			// Closing hands the loot over to the boot scene's loot controller.
			using (new Game())
			{
				var panel = Build<ChestPanel>("ChestPanel");
				var open = new GameObject("Open").AddComponent<Button>();
				open.transform.SetParent(panel.transform, false);
				open.onClick.AddListener(panel.OpenChest);
				panel.openButton = open.gameObject;
				CloseButton(panel);
				var chest = new GameObject("Chest");
				var animator = new GameObject("Model").AddComponent<Animator>();
				animator.transform.SetParent(chest.transform, false);
				var picked = new List<bool>();

				panel.ShowChest(chest, picked.Add);
				Host.Tap("ChestPanel/Open");
				Assert.False(open.gameObject.activeSelf);
				Assert.True(animator.parameters.ContainsKey("Open"));
				Host.Tap("ChestPanel/Close");
				Assert.False(panel.gameObject.activeSelf);

				animator.parameters.Clear();
				panel.ShowChest(chest, picked.Add);
				Assert.True(open.gameObject.activeSelf);
				Host.Tap("ChestPanel/Close");
				Assert.Equal(new[] { true, false }, picked);
				Assert.False(animator.parameters.ContainsKey("Open"));
			}
		}

		/// <summary>A window as the program makes it, an instance ("Name(Clone)") with a close button.</summary>
		private static DialogBehaviour Window(string name)
		{
			var dialog = UnityEngine.Object.Instantiate(Build<DialogBehaviour>(name));
			CloseButton(dialog);
			return dialog;
		}

		private static void Back()
		{
			Host.KeyPress(KeyCode.Escape);
			Engine.RunFrames(3);
		}

		[Fact]
		public void TheBackKeyClosesAWindowRankedAboveTheOneShownLastFirst()
		{
			// The buddy panel ranks the storage above itself, so the storage closes first though shown earlier.
			BackButtonBehaviour.SetPriorityOrder("/BuddyPanel", "/Storage");
			var storage = Window("Storage");
			var buddy = Window("BuddyPanel");
			storage.Show();
			buddy.Show();
			Back();
			Assert.False(storage.gameObject.activeSelf);
			Assert.True(buddy.gameObject.activeSelf);
		}

		[Fact]
		public void TheBackKeyClosesTheWindowShownLast()
		{
			var menu = Window("MainMenuDialog");
			var shop = Window("ShopPanel");
			menu.Show();
			shop.Show();
			Back();
			Assert.False(shop.gameObject.activeSelf);
			Assert.True(menu.gameObject.activeSelf);
			Back();
			Assert.False(menu.gameObject.activeSelf);
		}

		[Fact]
		public void CatalogueSlotsTakeEmptyEntriesAndTheRegisterWindowAShortCatalogue()
		{
			// An empty entry, as the catalogue passes it on, shows only its number and does not open.
			var slot = Build<CreadexSlotController>("Slot");
			slot.UpdateItem(3, null, new FCreadex { entries = new List<FCreadexEntry> { null } });
			Assert.Equal("003", slot.indexText.text);
			Assert.False(slot.creatureImage.gameObject.activeSelf);
			slot.OnItemClick();

			// A catalogue of fewer than eight entries fills the register screen's window with all of them.
			using (new Game())
			{
				var screen = Build<RegisterCreatureScreen>("RegisterCreatureScreen");
				var entries = new[] { CreatureType.MONSTER_WATER_1, CreatureType.MONSTER_FIRE_2, CreatureType.MONSTER_FIRE_1 }
					.Select(c => new FCreadexEntry { name = c, seen = true, caughtQuantity = 1 }).ToList();
				screen.Prepare(CreatureType.MONSTER_FIRE_2, new FCreadex { entries = entries }, () => { });
				Assert.Equal(3, screen.creadexGrid.transform.childCount);
			}
		}

		[Fact]
		public void TheShopsPromptsShowOnlyWhatFitsTheCase()
		{
			// A price beyond the balance plus the largest pack: the coin prompt opens without a pack.
			var offer = Build<ShopDontateDescription>("CoinsOffer");
			var packs = new FShopConfig { coins = new Dictionary<string, ProductLot> { { "coins_100", new ProductLot { qty = 100, price = 1 } } } };
			offer.Show(packs, UserProfile.avaUpdate.coins + 500);
			Assert.True(offer.gameObject.activeSelf);
			Assert.False(offer.itemFit.gameObject.activeSelf);

			// The removal prompt shown after a bundle's hides the bundle's rows.
			var dialog = Build<ShopItemDescription>("ItemDescription");
			dialog.Show(ShopItemType.SALE_SET, new SaleSetConfig { price = 100, items = new Dictionary<ItemType, int> { { ItemType.INCENSE, 1 } } }, null, "STARTER SET", () => { });
			Assert.True(dialog.saleSetContent.activeSelf);
			UserProfile.config = new FConfig { artifactSellPrice = new Dictionary<ArtifactName, int> { { ArtifactName.ARTIFACT_TELEPATHY_1, 200 } } };
			dialog.ShowForRemove(ArtifactName.ARTIFACT_TELEPATHY_1, () => { });
			Assert.False(dialog.saleSetContent.activeSelf);
			Assert.Equal("200", dialog.price.text);
		}

		[Fact]
		public void TheEncounterPanelClosesWithoutAWorld()
		{
			var panel = Build<EncounterPanelController>("EncounterPanel");
			panel.Close();
			Assert.False(panel.gameObject.activeSelf);
		}
	}
}
