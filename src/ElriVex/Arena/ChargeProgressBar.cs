/*
 * Shows a ring-shaped charge bar that stays visible only while the charge is above zero and was
 * reported within the last 0.1 seconds of real time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Arena
{
	public class ChargeProgressBar : MonoBehaviour
	{
		public GameObject barObj;

		public RectTransform endMark;

		public Image filler;

		private const float Radius = 40f;

		private float _total = 1f;

		private float _value;

		private float _lastUpdate;

		public void UpdateValue(float value, float total)
		{
			_value = value;
			_total = total;
			_lastUpdate = Time.realtimeSinceStartup;
		}

		protected void Update()
		{
			bool visible = _value > 0f && _lastUpdate + 0.1f > Time.realtimeSinceStartup;
			barObj.SetActive(visible);
			if (visible)
			{
				float fill = _value / _total;
				filler.fillAmount = fill;
				// Puts the end mark on a circle of radius 40 at angle 2π·fill, measured clockwise
				// from the top. For example, fill 0.25 gives (40, 0).
				this.endMark.anchoredPosition = new Vector2(Mathf.Sin(6.28318548f * fill) * Radius, Mathf.Cos(6.28318548f * fill) * Radius);
			}
		}
	}
}
