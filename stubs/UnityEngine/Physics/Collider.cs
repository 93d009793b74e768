// Stand-in for Unity's colliders: each shape is a core (point, segment or box) plus a radius, used for overlaps and ray casts.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;

		public Collider() { PhysicsWorld.Add(this); }

		/// <summary>The point of the core nearest to p, in world space.</summary>
		internal virtual Vector3 Core(Vector3 p) { return transform.position; }
		internal virtual float Radius { get { return 0f; } }
		/// <summary>A sphere around the collider (Middle, Reach) that pairs far apart are ruled out by.</summary>
		internal virtual float Reach { get { return 0f; } }
		internal virtual Vector3 Middle { get { return transform.position; } }

		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
				{
					var r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		internal float Distance(Vector3 p) { return (p - Core(p)).magnitude - Radius; }

		/// <summary>Gap between two colliders (negative or zero when they touch) and their nearest core points.</summary>
		internal static float Gap(Collider a, Collider b, out Vector3 pa, out Vector3 pb)
		{
			pa = a.Core(b.transform.position);
			pb = b.Core(pa);
			for (int i = 0; i < 8; i++) { pa = a.Core(pb); pb = b.Core(pa); }
			return (pa - pb).magnitude - a.Radius - b.Radius;
		}

		/// <summary>A ray that starts inside the collider does not hit it, as in Unity.</summary>
		internal bool Raycast(Ray ray, float maxDistance, out float t)
		{
			t = 0f;
			if (Distance(ray.origin) <= 0f) return false;
			for (int i = 0; i < 100 && t <= maxDistance; i++)
			{
				float d = Distance(ray.origin + ray.direction * t);
				if (d < 1e-4f) return true;
				t += d;
			}
			return false;
		}

		protected float MaxScale(bool withY)
		{
			var s = transform.lossyScale;
			return Mathf.Max(Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)), withY ? Mathf.Abs(s.y) : 0f);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Vector3 Core(Vector3 p) { return transform.TransformPoint(center); }
		internal override float Radius { get { return radius * MaxScale(true); } }
		internal override float Reach { get { return Radius; } }
		internal override Vector3 Middle { get { return transform.TransformPoint(center); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override float Reach { get { return size.magnitude * 0.5f * MaxScale(true); } }
		internal override Vector3 Middle { get { return transform.TransformPoint(center); } }

		internal override Vector3 Core(Vector3 p)
		{
			var l = transform.InverseTransformPoint(p) - center;
			var h = size * 0.5f;
			return transform.TransformPoint(center + new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z)));
		}
	}

	/// <summary>Upright (local y) capsule.</summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;

		internal override Vector3 Core(Vector3 p)
		{
			var half = Vector3.up * Mathf.Max(0f, height * 0.5f - radius);
			Vector3 a = transform.TransformPoint(center - half), b = transform.TransformPoint(center + half), ab = b - a;
			float len = ab.sqrMagnitude;
			return len < 1e-8f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		}

		internal override float Radius { get { return radius * MaxScale(false); } }
		internal override float Reach { get { return Mathf.Max(height * 0.5f, radius) * MaxScale(true); } }
		internal override Vector3 Middle { get { return transform.TransformPoint(center); } }
	}

	/// <summary>What OnCollisionEnter receives: the other collider.</summary>
	public class Collision
	{
		public readonly Collider collider;
		internal Collision(Collider other) { collider = other; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}
}
