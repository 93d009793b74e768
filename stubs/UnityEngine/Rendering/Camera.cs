// Stand-in for UnityEngine.Camera and RenderSettings: a plain perspective projection for the fixed Screen size; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Depth = 3 }

	public class Camera : Behaviour
	{
		private static readonly List<Camera> all = new List<Camera>();
		private const float NearClip = 0.3f;
		public float fieldOfView = 60f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		public Camera() { all.Add(this); }

		/// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				all.RemoveAll(c => c.destroyed);
				Camera first = null;
				foreach (var c in all)
				{
					if (c.gameObject == null || !c.isActiveAndEnabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		private static float Width { get { return Screen.width; } }
		private static float Height { get { return Screen.height; } }
		private float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		/// <summary>x, y in 0..1 across the view; z is the depth along the camera's forward axis.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var q = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = TanHalf * q.z, w = h * Width / Height;
			return new Vector3(0.5f + 0.5f * q.x / w, 0.5f + 0.5f * q.y / h, q.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * Width, position.y * Height, position.z); }
		public Vector3 ViewportToWorldPoint(Vector3 position) { return ScreenToWorldPoint(ViewportToScreenPoint(position)); }

		/// <summary>The point at depth position.z (along forward) under the screen pixel.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = TanHalf * position.z, w = h * Width / Height;
			var local = new Vector3((position.x / Width * 2f - 1f) * w, (position.y / Height * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>A ray from the near plane through the screen pixel.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, NearClip));
			return new Ray(origin, origin - transform.position);
		}
	}

	public static class RenderSettings
	{
		public static float fogStartDistance, fogEndDistance = 300f;
	}
}
