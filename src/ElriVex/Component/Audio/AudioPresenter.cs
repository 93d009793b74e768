/*
 * Holds a public AudioListener reference on a Unity scene object.
 */
using UnityEngine;

namespace ElriVex.Component.Audio
{
	internal class AudioPresenter : MonoBehaviour
	{
		public AudioListener AudioListener;
	}
}
