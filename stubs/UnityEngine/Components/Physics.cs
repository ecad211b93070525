// Stand-in for the engine's physics (UnityEngine): Collider, BoxCollider, Rigidbody, RaycastHit and Physics. No dynamics:
// each fixed step finds overlapping world-space boxes and sends OnTriggerEnter/OnTriggerExit; RaycastAll tests boxes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Collider : Component
	{
		static int _count;
		internal readonly int id = ++_count;

		public bool enabled = true;
		public bool isTrigger;

		/// <summary>The Rigidbody on this object or its nearest ancestor that has one.</summary>
		internal Rigidbody AttachedRigidbody()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Rigidbody r = t.GetComponent<Rigidbody>();
				if (r != null)
					return r;
			}
			return null;
		}

		/// <summary>The world-space box: center, unit axes and half extents along them; false for a shape with none.</summary>
		internal virtual bool WorldBox(out Vector3 center, Vector3[] axes, float[] extents)
		{
			// A collider shape other than a box has no world box here, so RaycastAll never hits it
			// and it never takes part in triggers. Unity tests every shape.
			center = Vector3.zero;
			return false;
		}

		protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
		{
			base.CopyFrom(source, remap);
			enabled = ((Collider)source).enabled;
			isTrigger = ((Collider)source).isTrigger;
		}
	}

	public class BoxCollider : Collider
	{
		public BoxCollider()
		{
			size = Vector3.one;
		}

		public Vector3 center { get; set; }
		public Vector3 size { get; set; }

		internal override bool WorldBox(out Vector3 worldCenter, Vector3[] axes, float[] extents)
		{
			Quaternion rotation = transform.rotation;
			Vector3 scale = transform.lossyScale;
			worldCenter = transform.TransformPoint(center);
			axes[0] = rotation * Vector3.right;
			axes[1] = rotation * Vector3.up;
			axes[2] = rotation * Vector3.forward;
			extents[0] = Math.Abs(size.x * scale.x) * 0.5f;
			extents[1] = Math.Abs(size.y * scale.y) * 0.5f;
			extents[2] = Math.Abs(size.z * scale.z) * 0.5f;
			return true;
		}

		protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
		{
			base.CopyFrom(source, remap);
			center = ((BoxCollider)source).center;
			size = ((BoxCollider)source).size;
		}
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// Both flags are only stored and copied, and nothing here moves a body. Unity applies
		/// gravity and forces to a non-kinematic Rigidbody.
		/// </summary>
		public bool isKinematic;
		public bool useGravity = true;

		protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
		{
			base.CopyFrom(source, remap);
			isKinematic = ((Rigidbody)source).isKinematic;
			useGravity = ((Rigidbody)source).useGravity;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		sealed class Box
		{
			public Collider collider;
			public Rigidbody body;
			public Vector3 center;
			public readonly Vector3[] axes = new Vector3[3];
			public readonly float[] extents = new float[3];
			public Vector3 half;
		}

		sealed class Pair
		{
			public long key;
			public Collider a, b;
			public GameObject bodyA, bodyB;
		}

		static readonly List<Pair> tracked = new List<Pair>();

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray, float.PositiveInfinity);
		}

		/// <summary>Every enabled box of an active scene object that the ray enters within distance, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			var hits = new List<RaycastHit>();
			foreach (Box box in Boxes())
			{
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				Vector3 offset = box.center - ray.origin;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float e = Vector3.Dot(box.axes[i], offset);
					float f = Vector3.Dot(box.axes[i], ray.direction);
					if (Math.Abs(f) < 1e-8f)
					{
						miss = Math.Abs(e) > box.extents[i];
						continue;
					}
					float t1 = (e - box.extents[i]) / f, t2 = (e + box.extents[i]) / f;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
					miss = near > far;
				}
				if (!miss && near >= 0f && near <= distance)
					hits.Add(new RaycastHit { collider = box.collider, point = ray.GetPoint(near), distance = near });
			}
			// Hits are sorted nearest first here; Unity returns RaycastAll hits in no guaranteed
			// order.
			return hits.OrderBy(h => h.distance).ToArray();
		}

		static List<Box> Boxes()
		{
			var boxes = new List<Box>();
			foreach (Collider c in Engine.ActiveComponents<Collider>())
			{
				if (!c.enabled)
					continue;
				var box = new Box { collider = c };
				if (!c.WorldBox(out box.center, box.axes, box.extents))
					continue;
				for (int i = 0; i < 3; i++)
					box.half = box.half + new Vector3(Math.Abs(box.axes[i].x), Math.Abs(box.axes[i].y), Math.Abs(box.axes[i].z)) * box.extents[i];
				boxes.Add(box);
			}
			return boxes;
		}

		/// <summary>
		/// One fixed step: pairs of overlapping boxes where one is a trigger and one has a Rigidbody (on it or an ancestor; not
		/// the same one) get OnTriggerEnter when they start to overlap and OnTriggerExit when they stop or one goes away.
		/// </summary>
		internal static void Simulate()
		{
			List<Box> boxes = Boxes();
			foreach (Box box in boxes)
				box.body = box.collider.AttachedRigidbody();
			var current = new List<Pair>();
			var keys = new HashSet<long>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
				{
					Box a = boxes[i], b = boxes[j];
					// Two non-trigger colliders are skipped, so no OnCollision message is ever
					// sent in this stub, unlike Unity.
					if (!a.collider.isTrigger && !b.collider.isTrigger)
						continue;
					if ((a.body == null && b.body == null) || ReferenceEquals(a.body, b.body))
						continue;
					if (!Overlap(a, b))
						continue;
					if (a.collider.id > b.collider.id)
					{
						Box t = a;
						a = b;
						b = t;
					}
					long key = ((long)a.collider.id << 32) | (uint)b.collider.id;
					keys.Add(key);
					current.Add(new Pair
					{
						key = key, a = a.collider, b = b.collider,
						bodyA = a.body != null ? a.body.gameObject : null, bodyB = b.body != null ? b.body.gameObject : null
					});
				}
			foreach (Pair p in tracked.Where(p => !keys.Contains(p.key)).ToArray())
			{
				tracked.Remove(p);
				Send(p, "OnTriggerExit");
			}
			// Only enter and exit are sent. Unity also sends OnTriggerStay on every fixed step
			// while a pair overlaps.
			foreach (Pair p in current)
				if (!tracked.Any(t => t.key == p.key))
				{
					tracked.Add(p);
					Send(p, "OnTriggerEnter");
				}
		}

		static void Send(Pair p, string message)
		{
			Send(p.a.gameObject, message, p.b);
			if (p.bodyA != p.a.gameObject)
				Send(p.bodyA, message, p.b);
			Send(p.b.gameObject, message, p.a);
			if (p.bodyB != p.b.gameObject)
				Send(p.bodyB, message, p.a);
		}

		static void Send(GameObject target, string message, Collider other)
		{
			if (target == null || !target.activeInHierarchy)
				return;
			try
			{
				target.SendMessage(message, other);
			}
			catch (Exception e)
			{
				Host.ReportException(e is TargetInvocationException ? e.InnerException : e);
			}
		}

		/// <summary>Separating-axis test of two oriented boxes, after a world-axis box check.</summary>
		static bool Overlap(Box a, Box b)
		{
			Vector3 d = b.center - a.center;
			if (Math.Abs(d.x) > a.half.x + b.half.x || Math.Abs(d.y) > a.half.y + b.half.y || Math.Abs(d.z) > a.half.z + b.half.z)
				return false;
			for (int i = 0; i < 3; i++)
				if (Separates(a.axes[i], d, a, b) || Separates(b.axes[i], d, a, b))
					return false;
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
				{
					Vector3 axis = Vector3.Cross(a.axes[i], b.axes[j]);
					if (axis.sqrMagnitude > 1e-6f && Separates(axis.normalized, d, a, b))
						return false;
				}
			return true;
		}

		static bool Separates(Vector3 axis, Vector3 d, Box a, Box b)
		{
			return Math.Abs(Vector3.Dot(d, axis)) > Radius(a, axis) + Radius(b, axis);
		}

		static float Radius(Box box, Vector3 axis)
		{
			float r = 0f;
			for (int i = 0; i < 3; i++)
				r += box.extents[i] * Math.Abs(Vector3.Dot(box.axes[i], axis));
			return r;
		}
	}
}
