// Stand-in for the Unity engine's physics, kept plain: colliders are world-aligned boxes, each
// fixed step moves the non-kinematic bodies by their velocity (drag, frozen axes, no gravity and
// no collision response) and then sends the collision and trigger messages of touching pairs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		public Vector3 center;

		protected virtual Vector3 Extents { get { return Vector3.zero; } }

		public Bounds bounds
		{
			// Bounds here ignore the transform's scale and rotation, unlike Unity, whose collider
			// bounds enclose the scaled, rotated shape in world space.
			get { return new Bounds(transform.TransformPoint(center), Extents * 2f); }
		}

		internal bool Touches
		{
			get { return enabled && !destroyed && gameObject.activeInHierarchy; }
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		protected override Vector3 Extents { get { return size * 0.5f; } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		protected override Vector3 Extents { get { return new Vector3(radius, radius, radius); } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float drag;
		public float mass = 1f;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		private Vector3 force;

		public void AddForce(Vector3 f)
		{
			force = force + f;
		}

		internal void Step(float dt)
		{
			if (isKinematic || !gameObject.activeInHierarchy)
			{
				force = Vector3.zero;
				return;
			}
			velocity = (velocity + force / mass * dt) * Mathf.Clamp01(1f - drag * dt);
			force = Vector3.zero;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0f;
			transform.position = transform.position + velocity * dt;
		}
	}

	public class Collision
	{
		public Collider collider;

		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		/// <summary>Every layer but 2, "Ignore Raycast".</summary>
		public const int DefaultRaycastLayers = ~(1 << 2);

		private static HashSet<Tuple<Collider, Collider, bool>> touching = new HashSet<Tuple<Collider, Collider, bool>>();

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hit = new RaycastHit();
			hit.distance = float.MaxValue;
			Vector3 dir = direction.normalized;
			foreach (Collider c in Engine.colliders)
			{
				if (!c.Touches || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				float t;
				Vector3 normal;
				if (Intersect(c.bounds, origin, dir, out t, out normal) && t <= distance && t < hit.distance)
				{
					hit.distance = t;
					hit.point = origin + dir * t;
					hit.normal = normal;
					hit.collider = c;
				}
			}
			return hit.collider != null;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit)
		{
			return Raycast(start, end - start, out hit, Vector3.Distance(start, end));
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			var found = new List<Collider>();
			foreach (Collider c in Engine.colliders)
			{
				if (!c.Touches || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Bounds b = c.bounds;
				Vector3 d = Vector3.zero;
				d.x = Math.Max(0f, Math.Abs(position.x - b.center.x) - b.extents.x);
				d.y = Math.Max(0f, Math.Abs(position.y - b.center.y) - b.extents.y);
				d.z = Math.Max(0f, Math.Abs(position.z - b.center.z) - b.extents.z);
				if (d.magnitude <= radius)
					found.Add(c);
			}
			return found.ToArray();
		}

		/// <summary>Slab test; a box that holds the origin is not hit.</summary>
		private static bool Intersect(Bounds b, Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			float near = float.MinValue, far = float.MaxValue;
			Vector3 min = b.min, max = b.max;
			bool inside = true;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = Get(origin, axis), d = Get(dir, axis), lo = Get(min, axis), hi = Get(max, axis);
				if (o < lo || o > hi)
					inside = false;
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi)
						return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2)
				{
					float swap = t1; t1 = t2; t2 = swap;
				}
				if (t1 > near)
				{
					near = t1;
					normal = Vector3.zero;
					if (axis == 0) normal.x = -Math.Sign(d);
					if (axis == 1) normal.y = -Math.Sign(d);
					if (axis == 2) normal.z = -Math.Sign(d);
				}
				far = Math.Min(far, t2);
				if (near > far)
					return false;
			}
			if (inside || near < 0f)
				return false;
			t = near;
			return true;
		}

		private static float Get(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
		}

		private static bool Overlap(Bounds a, Bounds b)
		{
			const float skin = 0.01f;
			return Math.Abs(a.center.x - b.center.x) <= a.extents.x + b.extents.x + skin &&
				Math.Abs(a.center.y - b.center.y) <= a.extents.y + b.extents.y + skin &&
				Math.Abs(a.center.z - b.center.z) <= a.extents.z + b.extents.z + skin;
		}

		/// <summary>Moves the bodies, then sends OnCollisionEnter/Exit for solid pairs and
		/// OnTriggerEnter where one is a trigger, to both objects.</summary>
		internal static void Step(float dt)
		{
			foreach (Rigidbody body in Engine.bodies.ToArray())
				body.Step(dt);
			Collider[] all = Engine.colliders.FindAll(c => c.Touches).ToArray();
			var now = new HashSet<Tuple<Collider, Collider, bool>>();
			for (int i = 0; i < all.Length; i++)
			{
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.rigidbody, rb = b.rigidbody;
					bool trigger = a.isTrigger || b.isTrigger;
					bool moving = (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
					if (a.gameObject == b.gameObject || (trigger ? ra == null && rb == null : !moving) || !Overlap(a.bounds, b.bounds))
						continue;
					var pair = Tuple.Create(a, b, trigger);
					now.Add(pair);
					if (touching.Contains(pair))
						continue;
					if (trigger)
					{
						a.gameObject.SendMessage("OnTriggerEnter", b);
						b.gameObject.SendMessage("OnTriggerEnter", a);
					}
					else
					{
						a.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = b });
						b.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = a });
					}
				}
			}
			// Only collision pairs get an exit here: this stub never sends OnTriggerExit or any
			// Stay message, both of which Unity sends.
			foreach (Tuple<Collider, Collider, bool> old in touching)
			{
				if (!old.Item3 && !now.Contains(old) && old.Item1.Touches && old.Item2.Touches)
				{
					old.Item1.gameObject.SendMessage("OnCollisionExit", new Collision { collider = old.Item2 });
					old.Item2.gameObject.SendMessage("OnCollisionExit", new Collision { collider = old.Item1 });
				}
			}
			touching = now;
		}
	}
}
