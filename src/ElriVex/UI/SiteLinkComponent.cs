/*
 * Opens a fixed website address when its OnClick is wired to a UI control.
 */
using UnityEngine;

namespace ElriVex.UI
{
	public class SiteLinkComponent : MonoBehaviour
	{
		public void OnClick()
		{
			Application.OpenURL("https://game.example");
		}
	}
}
