// Stand-in for UnityEngine.Rigidbody: velocity and spin integrated each fixed step, with gravity, drag and constraints.
using System;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionY = 4, FreezeRotationX = 16 }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;

		public Rigidbody() { PhysicsWorld.Add(this); }

		public void AddForce(Vector3 force, ForceMode mode) { velocity += Change(force, mode, mass); }

		/// <summary>Spin as for a solid sphere the size of the object's collider.</summary>
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			var c = GetComponent<Collider>();
			float r = c != null && c.Radius > 0f ? c.Radius : 0.5f;
			angularVelocity += Change(torque, mode, 0.4f * mass * r * r);
		}

		private static Vector3 Change(Vector3 f, ForceMode mode, float m)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * Time.fixedDeltaTime / m;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / m;
				default: return f;
			}
		}

		internal void Integrate(float dt)
		{
			if (useGravity) velocity += Physics.gravity * dt;
			velocity *= 1f / (1f + drag * dt);
			angularVelocity *= 1f / (1f + angularDrag * dt);
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			velocity = Free(velocity, 2);
			angularVelocity = Free(angularVelocity, 16);
			transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}

		/// <summary>Zeroes the axes the constraints freeze: bit for x, the next two bits for y and z.</summary>
		private Vector3 Free(Vector3 v, int bit)
		{
			int c = (int)constraints;
			return new Vector3((c & bit) != 0 ? 0f : v.x, (c & bit << 1) != 0 ? 0f : v.y, (c & bit << 2) != 0 ? 0f : v.z);
		}
	}
}
