// Stand-in for UnityEngine.Physics, Ray, RaycastHit and LayerMask: gravity, the fixed-step world and ray casts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		private const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Cast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Cast(ray, out hitInfo, maxDistance, layerMask); }

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Cast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}

		private static bool Cast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (var c in PhysicsWorld.Colliders())
			{
				float t;
				if ((layerMask & 1 << c.gameObject.layer) == 0 || !c.Raycast(ray, maxDistance, out t) || (found && t >= hit.distance)) continue;
				found = true;
				hit = new RaycastHit { collider = c, distance = t, point = ray.origin + ray.direction * t };
			}
			return found;
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public struct LayerMask
	{
		/// <summary>Unity's built-in layers, then the game's own from 8.</summary>
		private static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Gotcha", "GotchaRaycast", "DungeonCollision",
			"CreatureDetails", "ArenaPanel", "BuddySmall", "AvatarSmall", "EncounterPanel", "EncounterResultPanel", "UsePotionLayer"
		};

		public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
	}

	/// <summary>Moves the rigidbodies each fixed step (in sub-steps of at most 5 cm for fast bodies) and sends
	/// OnCollisionEnter / OnTriggerEnter when two colliders, one of them on a rigidbody, start to touch.</summary>
	internal static class PhysicsWorld
	{
		private static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		private static readonly List<Collider> colliders = new List<Collider>();
		private static HashSet<long> touching = new HashSet<long>();

		static PhysicsWorld() { Engine.physicsStep += Step; }

		internal static void Add(Rigidbody b) { bodies.Add(b); }
		internal static void Add(Collider c) { colliders.Add(c); }

		internal static List<Collider> Colliders()
		{
			colliders.RemoveAll(c => c.destroyed);
			return colliders.Where(c => c.gameObject != null && c.gameObject.activeInHierarchy).ToList();
		}

		private static void Step()
		{
			bodies.RemoveAll(b => b.destroyed);
			var moving = bodies.Where(b => b.gameObject != null && b.gameObject.activeInHierarchy).ToList();
			float dt = Time.fixedDeltaTime, fastest = moving.Count == 0 ? 0f : moving.Max(b => b.velocity.magnitude) * dt;
			int n = Mathf.Max(1, Mathf.Min(20, (int)System.Math.Ceiling(fastest / 0.05f)));
			for (int i = 0; i < n; i++)
			{
				foreach (var b in moving) b.Integrate(dt / n);
				Contacts();
			}
		}

		private static void Contacts()
		{
			var all = Colliders();
			var bodyOf = all.Select(c => c.attachedRigidbody).ToArray();
			var middle = all.Select(c => c.Middle).ToArray();
			var reach = all.Select(c => c.Reach).ToArray();
			var now = new HashSet<long>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					if ((bodyOf[i] == null && bodyOf[j] == null) || (middle[i] - middle[j]).magnitude > reach[i] + reach[j] + 0.01f) continue;
					Collider a = all[i], b = all[j];
					Rigidbody ra = bodyOf[i], rb = bodyOf[j];
					Vector3 pa, pb;
					if ((ra == null && rb == null) || ra == rb || Collider.Gap(a, b, out pa, out pb) > 0f) continue;
					long key = (long)a.GetInstanceID() << 32 | (uint)b.GetInstanceID();
					now.Add(key);
					bool trigger = a.isTrigger || b.isTrigger;
					// A contact here only removes the velocity that goes into the other collider;
					// unlike Unity, overlapping colliders are never pushed apart.
					if (!trigger) { Stop(ra, pa - pb); Stop(rb, pb - pa); }
					// Only the first step of a contact sends a message in this stub; Unity also
					// sends OnCollisionStay, OnCollisionExit, OnTriggerStay and OnTriggerExit,
					// which never come here.
					if (touching.Contains(key)) continue;
					if (trigger) { Send(a, ra, "OnTriggerEnter", b); Send(b, rb, "OnTriggerEnter", a); }
					else { Send(a, ra, "OnCollisionEnter", new Collision(b)); Send(b, rb, "OnCollisionEnter", new Collision(a)); }
				}
			touching = now;
		}

		/// <summary>A touching body loses the part of its velocity that goes into the other collider.</summary>
		private static void Stop(Rigidbody body, Vector3 away)
		{
			if (body == null || away.sqrMagnitude < 1e-12f) return;
			var n = away.normalized;
			float into = Vector3.Dot(body.velocity, n);
			if (into < 0f) body.velocity -= n * into;
		}

		private static void Send(Collider c, Rigidbody body, string message, object arg)
		{
			if (!c.destroyed) (body != null ? body.gameObject : c.gameObject).SendMessage(message, arg);
		}
	}
}
