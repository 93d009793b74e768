/*
 * Shows exactly one of three catch backdrops, dungeon, night or day, each a renderer with its own
 * particle effect, and spins the whole object to a random heading.
 */
using UnityEngine;

using Util;

namespace ElriVex.Gotcha.Logic
{
	public class CatchEnvironment : MonoBehaviour {

		// =================================================================
		// Inspector
		// =================================================================
		public Renderer Day;
		public ParticleSystem DayFx;

		public Renderer Night;
		public ParticleSystem NightFx;

		public Renderer Dungeon;
		public ParticleSystem DungeonFx;

		// =================================================================
		// Methods
		// =================================================================
		public void SetActive(bool active) {
			// Toggles the whole environment object and leaves the choice made by Prepare
			// untouched.
			gameObject.SetActive(active);
		}

		// =================================================================
		// Methods
		// =================================================================
		public void Prepare() {

			// check daytime
			Day.gameObject.SetActive(false);
			// All six objects are switched off first, so repeated calls never leave two backdrops
			// active.
			DayFx.gameObject.SetActive(false);

			Night.gameObject.SetActive(false);
			NightFx.gameObject.SetActive(false);

			Dungeon.gameObject.SetActive(false);
			DungeonFx.gameObject.SetActive(false);

			// Dungeon takes priority; the night check only runs outside a dungeon.
			if (UserProfile.avaUpdate.InDungeon) {
				Dungeon.gameObject.SetActive (true);
				DungeonFx.gameObject.SetActive (true);
			} else if (DayNightHelper.IsNight ()) {
				Night.gameObject.SetActive (true);
				NightFx.gameObject.SetActive (true);
			} else {
				Day.gameObject.SetActive (true);
				DayFx.gameObject.SetActive (true);
			}

			// The integer overload excludes the maximum, giving -180 to 179 degrees; the turn adds
			// to the current rotation on each call.
			gameObject.transform.RotateAround(Vector3.zero, Vector3.up,  Random.Range(-180, 180));
		}
	}
}
