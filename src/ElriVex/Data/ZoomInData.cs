/*
 * Base class for objects that run a timed camera fly-in. ZoomIn runs as a coroutine: it turns this
 * object toward the avatar and moves the main camera along a curve that bends toward the avatar
 * over 1.5 seconds. It sets GameContext.CameraMoving for the flight so sudden dialogs wait, and it
 * turns off orbit control at the start.
 */
using System.Collections;
using UnityEngine;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.UI;
using Util;
using Gen;
using Service;

namespace ElriVex.Data
{
	public abstract class ZoomInData : MonoBehaviour
	{
		private const float flyTime = 1.5f;

		protected ZoomInData ()
		{
		}

		protected IEnumerator ZoomIn (Vector3 lookAt, Vector3 endCamPos)
		{
			GameContext.CameraMoving = true;
			// The end rotation is found by briefly pointing at the avatar and then restoring the
			// start rotation, so the turn can be blended frame by frame.
			var startRotation = gameObject.transform.rotation;
			gameObject.transform.LookAt (Main.WorldContext.i.avatar.transform);
			var endRotation = gameObject.transform.rotation;
			gameObject.transform.rotation = startRotation;
			var startCamPos = Camera.main.transform.position;
			var avatarPos = Main.WorldContext.i.avatar.transform.position;

			Main.WorldContext.i.goOrbit.orbitEnabled = false;

			var startTime = Time.realtimeSinceStartup;
			float deltaTime;
			while ((deltaTime = Time.realtimeSinceStartup - startTime) <= flyTime) {
				float percent = deltaTime / flyTime;
				gameObject.transform.rotation = Quaternion.Slerp (startRotation, endRotation, percent);
				// Two nested lerps trace a quadratic curve with the avatar as control point; at
				// percent 0.5 the camera sits a quarter toward the start, half toward the avatar
				// and a quarter toward the end.
				var firstLerp = Vector3.Lerp (startCamPos, avatarPos, percent);
				var secondLerp = Vector3.Lerp (avatarPos, endCamPos, percent);
				Camera.main.transform.position = Vector3.Lerp (firstLerp, secondLerp, percent);
				Camera.main.transform.LookAt (lookAt);

				yield return new WaitForEndOfFrame ();
			}

			// The loop can end short of percent 1, so the final position and aim are set exactly
			// here.
			Camera.main.transform.position = endCamPos;
			Camera.main.transform.LookAt (lookAt);
			GameContext.CameraMoving = false;
		}
	}
}
