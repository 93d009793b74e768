/*
 * Holds the signed-in player's data as static fields shared across the program.
 */
namespace ElriVex
{
	using Command;

	public static class UserProfile
	{
		public static FUserInfo userInfo = new FUserInfo();
		public static FConfig config = new FConfig();
		public static FAvaUpdate avaUpdate = new FAvaUpdate();
		public static string portalId;

		public static FFightUpdate arenaFight;
		public static FFightUpdate wizardFight;
		public static FEncounterUpdate encounter;
		public static FActiveObjectsUpdate activeObjects;

		public static float avaUpdateTime;

		/// <summary>
		/// Replaces only userInfo and avaUpdate. The config, portalId, fight, encounter and
		/// active-object fields keep their values.
		/// </summary>
		public static void Reset()
		{
			userInfo = new FUserInfo();
			avaUpdate = new FAvaUpdate();
		}
	}
}
