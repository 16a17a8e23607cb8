// Stand-in for the Unity engine, which cannot run here: colliders, triggers, raycasts, rigidbodies and a
// navigation agent that walks straight lines on the ground plane (there is no navmesh).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		internal abstract bool Contains(Vector3 point);
		// distance along the normalized direction to where the ray enters, or -1
		internal abstract float Cast(Vector3 origin, Vector3 direction);

		internal float Radius
		{
			// Sphere and character colliders are spheres of half the largest scale here; that
			// matches a default Unity SphereCollider, but Unity's CharacterController is a
			// capsule.
			get { Vector3 s = transform.lossyScale; return 0.5f * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		}
		internal bool SphereContains(Vector3 point) { return (point - transform.position).magnitude <= Radius; }
		internal float SphereCast(Vector3 origin, Vector3 direction)
		{
			Vector3 oc = origin - transform.position;
			float b = Vector3.Dot(oc, direction), disc = b * b - (oc.sqrMagnitude - Radius * Radius);
			return disc < 0 ? -1 : -b - (float)Math.Sqrt(disc);
		}
	}

	public class BoxCollider : Collider
	{
		internal override bool Contains(Vector3 point)
		{
			Vector3 p = transform.InverseTransformPoint(point);
			return Math.Abs(p.x) <= 0.5001f && Math.Abs(p.y) <= 0.5001f && Math.Abs(p.z) <= 0.5001f;
		}
		internal override float Cast(Vector3 origin, Vector3 direction)
		{
			Vector3 o = transform.InverseTransformPoint(origin), d = transform.InverseTransformPoint(origin + direction) - o;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-7f)
				{
					if (Math.Abs(os[i]) > 0.5f) return -1;
					continue;
				}
				float t1 = (-0.5f - os[i]) / ds[i], t2 = (0.5f - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far ? near : -1;
		}
	}

	public class SphereCollider : Collider
	{
		internal override bool Contains(Vector3 point) { return SphereContains(point); }
		internal override float Cast(Vector3 origin, Vector3 direction) { return SphereCast(origin, direction); }
	}

	public class CharacterController : Collider
	{
		internal override bool Contains(Vector3 point) { return SphereContains(point); }
		internal override float Cast(Vector3 origin, Vector3 direction) { return SphereCast(origin, direction); }

		/// <summary>
		/// Moves by the full motion through anything, while Unity's CharacterController stops at
		/// colliders.
		/// </summary>
		public void Move(Vector3 motion) { transform.position += motion; }
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// Nothing here moves a Rigidbody, so velocity has no effect, unlike Unity's physics.
		/// </summary>
		public bool isKinematic;
		public bool freezeRotation;
		public Vector3 velocity;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public static class LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
		};

		public static int NameToLayer(string layerName)
		{
			int layer;
			// An unknown name gets a new layer here, the first 8 and the next 9, while Unity gives
			// -1 for a layer not defined.
			if (!layers.TryGetValue(layerName, out layer)) layers[layerName] = layer = 8 + layers.Count - 5;
			return layer;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
			float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			foreach (RaycastHit hit in RaycastAll(origin, direction, maxDistance, layerMask))
				if (hit.distance < hitInfo.distance) hitInfo = hit;
			return hitInfo.collider != null;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction,
			float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			direction.Normalize();
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.Contains(origin)) continue;
				float distance = c.Cast(origin, direction);
				if (distance >= 0 && distance <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = distance });
			}
			return hits.ToArray();
		}

		static List<Collider> Colliders()
		{
			var all = new List<Collider>();
			foreach (GameObject go in Host.objects)
				if (go.ActiveInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider collider && collider.enabled) all.Add(collider);
			return all;
		}

		static Transform Root(Transform t) { return t.parent == null ? t : Root(t.parent); }

		internal static void Reset() { touching.Clear(); }

		// a trigger touches a collider of another hierarchy whose centre lies inside it
		internal static void Step()
		{
			// Triggers fire here without any Rigidbody, which Unity needs on one side, and only
			// when the other collider's centre is inside, not on any overlap.
			List<Collider> all = Colliders();
			var now = new HashSet<(Collider, Collider)>();
			foreach (Collider trigger in all)
				if (trigger.isTrigger)
					foreach (Collider other in all)
						if (!other.isTrigger && Root(trigger.transform) != Root(other.transform) && trigger.Contains(other.transform.position))
							now.Add((trigger, other));
			foreach (var pair in now) Notify(touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair.Item1, pair.Item2);
			foreach (var pair in touching)
				if (!now.Contains(pair) && pair.Item1 && pair.Item2) Notify("OnTriggerExit", pair.Item1, pair.Item2);
			touching = now;
		}

		static void Notify(string message, Collider trigger, Collider other)
		{
		Host.SendAll(trigger.gameObject, message, other);
			Rigidbody body = trigger.GetComponentInParent<Rigidbody>();
			if (body != null && body.gameObject != trigger.gameObject) Host.SendAll(body.gameObject, message, other);
			Host.SendAll(other.gameObject, message, trigger);
		}
	}

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshPath
	{
		public NavMeshPathStatus status { get { return NavMeshPathStatus.PathComplete; } }
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public int avoidancePriority = 50;
		public Vector3 velocity;
		private Vector3 _destination;
		private bool hasDestination, stopped;

		public Vector3 destination { get { return _destination; } set { SetDestination(value); } }
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		public bool pathPending { get { return false; } } // straight lines are found at once
		public NavMeshPath path { get { return new NavMeshPath(); } }
		public float remainingDistance
		{
			get
			{
				if (!hasDestination) return 0;
				Vector3 d = _destination - transform.position;
				d.y = 0;
				return d.magnitude;
			}
		}

		public bool SetDestination(Vector3 target)
		{
			_destination = target;
			hasDestination = true;
			return true;
		}
		public void Stop() { stopped = true; }
		public void Resume() { stopped = false; }

		internal void Move(float deltaTime)
		{
			velocity = Vector3.zero;
			float distance = remainingDistance;
			if (stopped || distance <= 0) return;
			Vector3 d = _destination - transform.position;
			d.y = 0;
			// The agent goes straight at full speed from the first frame, with no acceleration,
			// obstacles or avoidance, unlike Unity's NavMeshAgent.
			Vector3 step = d / distance * Math.Min(distance, speed * deltaTime);
			if (step.sqrMagnitude == 0) return;
			transform.position += step;
			transform.rotation = Quaternion.LookRotation(step);
			velocity = step / deltaTime;
		}
	}
}
