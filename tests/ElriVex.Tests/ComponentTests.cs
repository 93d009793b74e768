/*
 * Runs the live game from its login screen, through ServiceTests.AtLoginScreen, and checks several
 * behaviours. These are music cross-fades, localized texts and their composed keys, the chained
 * toast dialog, the timing of a screen change and the back-key dialog. Each test that starts the
 * game disposes it at the end of its using block. Texts are read from the UI by hierarchy path and
 * taps go through game.Tap. The localization tests call LocalizationManager and the title helpers
 * without a running game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ElriVex.Command;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.Screens;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>The components of issue 7 as the game uses them: music, texts, dialogs, screen changes.</summary>
	public class ComponentTests
	{
		/// <summary>
		/// Reads the label of the Text component found at a hierarchy path.
		/// </summary>
		private static string Text(string path)
		{
			return Host.Find(path).GetComponent<Text>().text;
		}

		[Fact]
		public void PlayMusicKeepsAPlayingTrackAndCrossFadesToANewOne()
		{
			using (var game = ServiceTests.AtLoginScreen())
			{
				var host = GameObject.Find("AudioController");
				// Requesting the same track again, 2.5 s later, must leave a single source at full
				// volume.
				SoundManager.PlayMusic(MusicResources.music_common);
				Engine.RunFor(2.5f);
				SoundManager.PlayMusic(MusicResources.music_common);
				var common = Assert.Single(host.GetComponents<AudioSource>());
				Assert.Equal(1f, common.volume);
				Assert.EndsWith("music_common", common.clip.name);

				// A new track adds a second source beside the playing one.
				SoundManager.PlayMusic(MusicResources.music_fight);
				Engine.RunFor(1f);
				var fight = host.GetComponents<AudioSource>().Single(s => s != common);
				Assert.True(common.isPlaying && fight.isPlaying);
				// One second into the fade, both tracks sit near half volume, checked to one
				// decimal.
				Assert.Equal(0.5f, common.volume, 1);
				Assert.Equal(0.5f, fight.volume, 1);
				Engine.RunFor(1.5f);
				// By 2.5 s after the change, the old source has been removed, leaving only the
				// fight track at full volume.
				Assert.Same(fight, Assert.Single(host.GetComponents<AudioSource>()));
				Assert.Equal(1f, fight.volume);
				Assert.EndsWith("music_fight", fight.clip.name);
			}
		}

		[Fact]
		public void LoginAndErrorTextsComeFromTheirComposedKeys()
		{
			// Every validation error must have a text under its composed key.
			foreach (FNicknameValidationError error in Enum.GetValues(typeof(FNicknameValidationError)))
				Assert.NotNull(LocalizationManager.GetLocalizedValueOrNull("error.nickname.validation." + error));
			// The DUPLICATE text takes the suggested nickname as its argument.
			Assert.Equal("This nickname is taken. Try Tester1", LocalizationManager.GetLocalizedValue("error.nickname.validation." + FNicknameValidationError.DUPLICATE, "Tester1"));
			// The causes Async gives itself, with the code as their argument.
			foreach (var cause in new[] { "NO_CONNECTION", "SERVER_MAINTENANCE", "TRY_AGAIN_LATER", "PROTOCOL_MISMATCH", "SESSION_GONE", "USER_BANNED" })
				Assert.NotNull(LocalizationManager.GetLocalizedValueOrNull("key.ServiceException.Cause." + cause));
			Assert.Equal("The server is not available (404)", new FServiceError("SERVER_DOWN", 404).GetLocalizedMessage());
			// The third argument's text does not appear in the message; only the code does.
			Assert.Equal("Server error 418", new FServiceError("RESPONSE_CODE", 418, "418 I'm a Teapot").GetLocalizedMessage());
			// A text that is missing shows its key.
			Assert.Equal("key.ServiceException.Cause.NEW_CAUSE", new FServiceError("NEW_CAUSE").GetLocalizedMessage());
		}

		[Fact]
		public void ItemsAndCreaturesAreNamedByTheirType()
		{
			foreach (ItemType item in Enum.GetValues(typeof(ItemType)))
				Assert.DoesNotContain("key.", LocalizedTitles.Item(item));
			foreach (CreatureType type in Enum.GetValues(typeof(CreatureType)))
				Assert.DoesNotContain("key.", new FUserCreature { name = type }.GetDisplayName());
			var creature = new FUserCreature { name = CreatureType.MONSTER_FIRE_1, alias = "Sparky" };
			// An alias takes the place of the type's name.
			Assert.Equal("Sparky", creature.GetDisplayName());
			// A candy title is the creature's title followed by " Candy".
			Assert.Equal(LocalizedTitles.Creature(CreatureType.MONSTER_FIRE_1) + " Candy", LocalizedTitles.Candie(CreatureType.MONSTER_FIRE_1));
		}

		[Fact]
		public void ToastDialogShowsTheStartupWarningThenTheLicenceNotice()
		{
			using (var game = ServiceTests.AtLoginScreen())
			{
				ServiceTests.SignUpDevice("Reader");
				var account = game.server.game.accounts.Values.Single();
				// Licence 0 makes the restarted game show the licence notice after the startup
				// warning.
				account.licence = 0;
				game.Restart();
				Assert.True(game.Until(() => game.Shows("WorldScreen")), game.Screen);
				GameContext.i.DestroyLoadingScreen();
				Assert.Equal("Stay aware of your surroundings while you play.", Text("ToastDialog(Clone)/Box/Label"));
				Assert.Equal("OK", Text("ToastDialog(Clone)/Box/Ok/Text"));
				// The startup warning has no title.
				Assert.Null(Host.Find("ToastDialog(Clone)/Box/Title"));
				game.Tap("ToastDialog(Clone)/Box/Ok");
				// The notice is shown from the first one's OK, in the same dialog.
				Assert.Equal("Licence update", Text("ToastDialog(Clone)/Box/Title"));
				Assert.Equal("The licence agreement has changed. Please read the new version.", Text("ToastDialog(Clone)/Box/Label"));
				Assert.Equal("I have read it", Text("ToastDialog(Clone)/Box/Ok/Text"));
				game.Tap("ToastDialog(Clone)/Box/Ok");
				Assert.DoesNotContain("ToastDialog", game.Screen);
				// The acceptance reaches the server, which records licence 1.
				Assert.True(game.Until(() => account.licence == 1));
			}
		}

		[Fact]
		public void AScreenChangesOnceTheFaderCoversTheViewAndForgetsEveryScreenItDestroys()
		{
			using (var game = ServiceTests.AtLoginScreen())
			{
				// Two more hidden screens that may be destroyed besides the shown login screen.
				var screens = (Dictionary<string, GameObject>) typeof(GameContext).GetField("_screens", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameContext.i);
				foreach (var path in new[] { "Screens/First", "Screens/Second" })
					screens[path] = new GameObject(path, typeof(EmptyScreen));
				GameObject shown = null;
				// Shows the login screen again, and the first callback receives the new screen.
				GameContext.i.ShowScreen(Prefabs.screen.login, screen => shown = screen, screen => { });
				// The fade-in takes 0.3 s before the change.
				Engine.RunFor(0.15f);
				Assert.Null(shown);
				// At 0.45 s in, past the 0.3 s fade, the new screen exists and both extra cache
				// entries are gone.
				Engine.RunFor(0.3f);
				Assert.Equal("LoginScreen(Clone)", shown.name);
				Assert.DoesNotContain("Screens/First", screens.Keys);
				Assert.DoesNotContain("Screens/Second", screens.Keys);
			}
		}

		[Fact]
		public void TheBackKeyAsksBeforeClosingTheGame()
		{
			using (var game = ServiceTests.AtLoginScreen())
			{
				Host.KeyPress(KeyCode.Escape);
				// Three frames let the key press open the dialog.
				Engine.RunFrames(3);
				Assert.Equal("Close the game?", Text("ModalDialog(Clone)/Label"));
				Assert.Equal("YES", Text("ModalDialog(Clone)/Yes/Text"));
				Assert.Equal("NO", Text("ModalDialog(Clone)/No/Text"));
				game.Tap("ModalDialog(Clone)/No");
				Assert.DoesNotContain("ModalDialog", game.Screen);
				Host.KeyPress(KeyCode.Escape);
				Engine.RunFrames(3);
				// A second press of the back key only opens the dialog again; the game quits only
				// on Yes.
				Assert.False(Engine.QuitRequested);
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(Engine.QuitRequested);
			}
		}
	}
}
