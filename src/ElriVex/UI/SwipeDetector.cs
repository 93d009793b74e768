/*
 * Turns a quick press-drag-release of mouse button 0 into one of four direction events. Update
 * records the position and time on press. On release it checks speed and distance, then compares
 * the angle against the horizontal axis and then the vertical axis.
 */
using UnityEngine.Events;

namespace ElriVex.UI {
	using UnityEngine;
	using UnityEngine.UI;

	public class SwipeDetector : MonoBehaviour
	{

		private readonly Vector2 _mXAxis = new Vector2(1, 0);
		private readonly Vector2 _mYAxis = new Vector2(0, 1);
		/// <summary>
		/// Degrees allowed on either side of an axis. Swipes between 30 and 60 degrees off both
		/// axes raise no event.
		/// </summary>
		private const float MAngleRange = 30;
		private const float MMinSwipeDist = 50f;
		/// <summary>
		/// Speed in screen pixels per second. Both this speed and MMinSwipeDist must be exceeded.
		/// </summary>
		private const float MMinVelocity = 2000f;
		private Vector2 _startPosition;
		private float _swipeStartTime;

		public UnityEvent onLeft;
		public UnityEvent onRight;
		public UnityEvent onTop;
		public UnityEvent onBottom;

		protected void Update()
		{

			if (Input.GetMouseButtonDown(0))
			{
				_startPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				_swipeStartTime = Time.realtimeSinceStartup;
			}

			if (Input.GetMouseButtonUp(0))
			{

				var swipeTime = Time.realtimeSinceStartup - _swipeStartTime;
				Vector2 endPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				Vector2 currentSwipe = endPosition - _startPosition;
				// For example, a 300-pixel drag in 0.1 s gives 3000 px/s, which passes.
				var velocity = currentSwipe.magnitude / swipeTime;
				if (velocity > MMinVelocity && currentSwipe.magnitude > MMinSwipeDist)
				{
					currentSwipe.Normalize();
					// The dot product of unit vectors is the cosine of the angle between them, and
					// Acos turns it back into degrees from 0 to 180.
					var angleOfSwipe = Vector2.Dot(currentSwipe, _mXAxis);
					angleOfSwipe = Mathf.Acos(angleOfSwipe) * Mathf.Rad2Deg;

					if (angleOfSwipe < MAngleRange)
					{
						OnSwipeRight();
					}
					else if ((180.0f - angleOfSwipe) < MAngleRange)
					{
						OnSwipeLeft();
					}
					else
					{
						angleOfSwipe = Vector2.Dot(currentSwipe, _mYAxis);
						angleOfSwipe = Mathf.Acos(angleOfSwipe) * Mathf.Rad2Deg;

						if (angleOfSwipe < MAngleRange)
						{
							// Screen y grows upward, so a small angle to +y is an upward swipe.
							OnSwipeTop();
						}
						else if ((180.0f - angleOfSwipe) < MAngleRange)
						{
							OnSwipeBottom();
						}
					}
				}
			}
		}


		void OnSwipeLeft()
		{
			onLeft.Invoke();
		}

		void OnSwipeRight()
		{
			onRight.Invoke();
		}

		void OnSwipeTop()
		{
			onTop.Invoke();
		}

		void OnSwipeBottom()
		{
			onBottom.Invoke();
		}
	}

}
