/*
 * Runs end-to-end journeys through the start of the game: booting, making an account with nickname
 * checks and the licence, the developer and social sign-ins, the startup warning with its licence
 * and news notices, and Escape on the login screen. Each test builds a Game, acts through Type,
 * Tap and Restart on object paths, and waits with Until for text in the Screen dump, which is also
 * the failure message. Restart keeps the device's state and PlayerPrefs, which is what lets a
 * second start find what the first one saved.
 */
using UnityEngine;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>J1-J5 and J33: start, sign-in, the login screen, startup notices and the dialog kit, driven through the screens.</summary>
	public class StartJobTests
	{
		/// <summary>
		/// Returns only once the world screen shows and the profile holds this nickname; accepting
		/// the licence is part of the sign-up.
		/// </summary>
		private static void SignUp(Game game, string nickname)
		{
			Assert.True(game.Until(() => game.Shows("Create")), game.Screen);
			game.Type("Nickname/Input", nickname);
			game.Tap("Create");
			Assert.True(game.Until(() => game.Shows("LicenceDialog")), game.Screen);
			game.Tap("LicenceDialog(Clone)/Buttons/Accept");
			Assert.True(game.Until(() => game.Shows("WorldScreen") && UserProfile.userInfo.nickname == nickname), game.Screen);
		}

		[Fact]
		public void J1_BootShowsTheVersionAndAKnownDeviceEntersTheWorldSilently()
		{
			using (var game = new Game())
			{
				Assert.True(game.Until(() => game.Shows("Version \"Version: 1")), game.Screen);
				SignUp(game, "Walker");
				game.Restart();
				Assert.True(game.Until(() => game.Shows("WorldScreen") && UserProfile.userInfo.nickname == "Walker"), game.Screen);
				Assert.DoesNotContain("LoginScreen", game.Screen);
			}
		}

		[Fact]
		public void J2_NewAccountValidatesTheNicknameAndNeedsTheLicence()
		{
			using (var game = new Game())
			{
				Assert.True(game.Until(() => game.Shows("Create")), game.Screen);
				game.Type("Nickname/Input", "ab");
				game.Tap("Create");
				// Two letters are refused before any licence dialog appears.
				Assert.True(game.Until(() => game.Shows("Error \"The nickname is too short")), game.Screen);
				SignUp(game, "alice");

				// A new device identity, so "alice" is now taken by the first account.
				game.NewDevice();
				Assert.True(game.Until(() => game.Shows("Create")), game.Screen);
				game.Type("Nickname/Input", "alice");
				game.Tap("Create");
				// The taken name is flagged Busy and "alice1" is offered in its place.
				Assert.True(game.Until(() => game.Shows("Text \"alice1\"")), game.Screen);
				Assert.Contains("Busy", game.Screen);
				// Tapping the proposal copies it into the input, and Create then uses it.
				game.Tap("Nickname/Proposal");
				Assert.Contains("[input \"alice1\"]", game.Screen);
				game.Tap("Create");
				Assert.True(game.Until(() => game.Shows("LicenceDialog")), game.Screen);
				// Declining makes no account; the ?? below treats a null nickname like an empty
				// one, and Create reopens the licence dialog.
				game.Tap("LicenceDialog(Clone)/Buttons/Decline");
				game.Wait(1);
				Assert.Equal("", UserProfile.userInfo.nickname ?? "");
				game.Tap("Create");
				Assert.True(game.Until(() => game.Shows("LicenceDialog")), game.Screen);
				game.Tap("LicenceDialog(Clone)/Buttons/Accept");
				Assert.True(game.Until(() => game.Shows("WorldScreen") && UserProfile.userInfo.nickname == "alice1"), game.Screen);
			}
		}

		[Fact]
		public void J3_DevSignInCreatesOrContinuesADeveloperAccount()
		{
			using (var game = new Game())
			{
				// A stored "DEV" auth type makes the next start show the developer sign-in.
				PlayerPrefs.SetString("authType", "DEV");
				game.Restart();
				Assert.True(game.Until(() => game.Shows("Dev")), game.Screen);
				Assert.Contains("AuthType \"DEVICE\"", game.Screen);
				game.Type("Dev/Login", "Tester");
				game.Tap("Dev/SignIn");
				Assert.True(game.Until(() => game.Shows("WorldScreen") && UserProfile.userInfo.nickname == "Tester"), game.Screen);
			}
		}

		[Fact]
		public void J4_SocialSignInAsksForANicknameThenEntersAndSignsOutToTheDevice()
		{
			using (var game = new Game())
			{
				Assert.True(game.Until(() => game.Shows("Create")), game.Screen);
				Facebook.Unity.FB.HostIdentity = new Facebook.Unity.FacebookIdentity { userId = "fb1" };
				game.Tap("SocialLogIn/Facebook");
				Assert.True(game.Until(() => game.Shows("Connected with FACEBOOK")), game.Screen);
				// The social connection survives a restart, and signing out brings back the social
				// buttons.
				game.Restart();
				Assert.True(game.Until(() => game.Shows("Connected with FACEBOOK")), game.Screen);
				game.Tap("SocialConnected/SignOut");
				Assert.True(game.Until(() => game.Shows("SocialLogIn")), game.Screen);

				// The Google identity is set on Device before the tap. This account has no
				// nickname yet, so the sign-up flow follows.
				Device.googleId = "g1";
				Device.googleToken = "token";
				game.Tap("SocialLogIn/Google");
				Assert.True(game.Until(() => game.Shows("Connected with GOOGLE")), game.Screen);
				SignUp(game, "Googler");
				game.Restart();
				Assert.True(game.Until(() => game.Shows("WorldScreen") && UserProfile.userInfo.nickname == "Googler"), game.Screen);
			}
		}

		/// <summary>Through the loading screen to the startup warning, acknowledged.</summary>
		private static void PastTheWarning(Game game)
		{
			Assert.True(game.Until(() => game.Shows("Stay aware of your surroundings")), game.Screen);
			Assert.DoesNotContain("LoadingScreen", game.Screen);
			game.Tap("ToastDialog(Clone)/Box/Ok");
		}

		[Fact]
		public void J5_StartupWarningThenAPendingLicenceOrUnseenNewsOnce()
		{
			using (var game = new Game())
			{
				PlayerPrefs.SetString("authType", "DEV");
				game.Restart();
				Assert.True(game.Until(() => game.Shows("Dev")), game.Screen);
				game.Type("Dev/Login", "Tester");
				game.Tap("Dev/SignIn");
				PastTheWarning(game);
				// The first entry, after the warning, also shows the licence notice.
				Assert.True(game.Until(() => game.Shows("Title \"Licence update\"")), game.Screen);
				game.Tap("ToastDialog(Clone)/Box/Ok");
				game.Wait(1);
				// Each later entry shows no licence notice and at most the next unseen article:
				// Welcome, then Altars, then nothing once both are seen.
				foreach (var news in new[] { "Welcome", "Altars", null })
				{
					game.Restart();
					Assert.True(game.Until(() => game.Shows("Dev")), game.Screen);
					game.Type("Dev/Login", "Tester");
					game.Tap("Dev/SignIn");
					PastTheWarning(game);
					// The result is ignored; this only gives a news dialog up to 5 to appear, and
					// the assertions below decide.
					game.Until(() => game.Shows("NewsDialog"), 5);
					Assert.DoesNotContain("Licence update", game.Screen);
					if (news == null) Assert.DoesNotContain("NewsDialog", game.Screen);
					else
					{
						Assert.Contains("Title \"" + news + "\"", game.Screen);
						game.Tap("NewsDialog(Clone)/Ok");
						game.Wait(1);
					}
				}
				// After the interval, coming back to the world screen through the fade shows an unseen article.
				PlayerPrefs.DeleteKey("Gogame.seenNews");
				// Deleting the seen-news key makes Welcome unseen again, and an interval of 0 lets
				// the next check run at once.
				UserProfile.config.newsCheckIntervalSeconds = 0;
				game.Tap("AvaSmallPanel(Clone)/Avatar");
				Assert.True(game.Until(() => game.Shows("AccountScreen(Clone)")), game.Screen);
				game.Wait(1); // the account screen's own fade ends first, as a fade started during another one is skipped
				game.Tap("AccountScreen(Clone)/Close");
				Assert.True(game.Until(() => game.Shows("Title \"Welcome\"")), game.Screen);
			}
		}

		[Fact]
		public void J33_EscapeOnTheLoginScreenAsksToCloseTheGame()
		{
			using (var game = new Game())
			{
				Assert.True(game.Until(() => game.Shows("Create")), game.Screen);
				Host.KeyPress(KeyCode.Escape);
				Assert.True(game.Until(() => game.Shows("Close the game?")), game.Screen);
				// Answering No leaves the game running and closes the dialog.
				game.Tap("ModalDialog(Clone)/No");
				Assert.True(game.Until(() => !game.Shows("Close the game?")), game.Screen);
			}
		}
	}
}
