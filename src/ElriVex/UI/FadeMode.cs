/*
 * Fade states visible only inside this assembly: the two fade directions plus IDLE.
 */
using UnityEngine;

namespace ElriVex.UI
{
	internal enum FadeMode
	{
		FADE_IN,
		FADE_OUT,
		IDLE
	}
}
