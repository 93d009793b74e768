/*
 * Shows one shared toast panel on the global canvas with a green or red background and a width
 * chosen from the text length. The panel stays fully opaque, then fades out linearly and is
 * deactivated. Every Show call reuses the same instance, cancels its pending coroutines, resets
 * the alpha and the fade timers, and schedules the hide again. Update drives the fade from real
 * time since startup.
 */
using System;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ElriVex.UI {
	public class FadeNotification : MonoBehaviour {
		public Text Label;

		private static readonly Color Ok = GameObjectEx.IntToColor(0x50B10D);
		private static readonly Color Error = GameObjectEx.IntToColor(0xE4403D);

		public static FadeNotification Instance() {
			return GameContext.i.GetPanel<FadeNotification>(Prefabs.ui.fadeNotification, GameContext.i.globalCanvas);
		}

		public static void CloseInstance() {
			Instance().Close();
		}

		public static void ShowError(FServiceError error) {
			ShowError(error.GetLocalizedMessage());
		}

		public static void ShowError(string text) {
			Show(text, Error, 2.5f, 3.5f);
			SoundManager.PlaySound(SoundResources.error);
		}

		public static void Show(string text) {
			Show(text, Ok, 2.5f, 3.5f);
		}

		public static void ShowQuick(string text) {
			// The fade starts at 0.7 s and lasts 0.4 s.
			Show(text, Ok, 0.7f, 1.1f);
		}

		private static void Show(string text, Color color, float startFadeInSeconds, float destroyInSeconds) {
			FadeNotification notification = Instance();
			// Cancels the previous delayed hide, so an earlier message's timer cannot deactivate
			// this newer one early.
			notification.StopAllCoroutines();
			notification.GetComponent<Image>().color = color;
			notification.Label.text = text;

			notification.UpdateWidth(text);

			notification._startFadeAt = Time.realtimeSinceStartup + startFadeInSeconds;
			// The default timings give 3.5 - 2.5 = 1 second of fading.
			notification._fadeDuration = destroyInSeconds - startFadeInSeconds;
			GameObjectEx.SetAlpha(notification.gameObject, 1);
			notification.gameObject.SetActive(true);
			notification.transform.SetAsLastSibling();
			SmartCoroutine.DelayedExecute(notification, () => {
				notification.gameObject.SetActive(false);
			}, destroyInSeconds);

		}

		public bool IsShown() {
			return Instance().gameObject.activeSelf;
		}

		private float _startFadeAt;
		private float _fadeDuration;

		public void Update() {
			// A positive duration guards the division below.
			if (_fadeDuration > 0 && _startFadeAt < Time.realtimeSinceStartup) {
				// Halfway through a 1 s fade, alpha is 1 - 0.5 = 0.5. The Max clamps it at 0 once
				// the fade is over.
				float alpha = Math.Max(0, 1 - (Time.realtimeSinceStartup - _startFadeAt) / _fadeDuration);
				GameObjectEx.SetAlpha(gameObject, alpha);
			}
		}

		public void Close() {
			gameObject.SetActive(false);
		}


		private void UpdateWidth(string text) {
			int defaultWidth = 650;
			// For example, 65 characters gives 850. The panel height is kept.
			if (text.Length > 70)
				defaultWidth = 960;
			else if (text.Length > 60)
				defaultWidth = 850;
			else if (text.Length > 50)
				defaultWidth = 750;

			Vector2 sizeDelta = GetComponent<RectTransform>().sizeDelta;
			GetComponent<RectTransform>().sizeDelta = new Vector2(defaultWidth, sizeDelta.y);
		}
	}
}
