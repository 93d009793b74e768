using Xunit;

namespace ElriVex.Tests
{
	/// <summary>J1-J5: start, sign-in, the login screen and the startup notices, driven through the screens.</summary>
	public class StartJobTests
	{
		[Fact]
		public void ANewDeviceBootsToTheLoginScreen()
		{
			using (var game = new Game())
			{
				Assert.True(game.Until(() => game.Shows("Version \"Version: 1")), game.Screen);
				Assert.True(game.Until(() => game.Shows("LoginScreen")), game.Screen);
			}
		}
	}
}
