// Stand-in for the Unity engine's physics (PhysX is not rebuilt): the plainest physics that lets the
// game's code run. Every collider is a box, axis-aligned in world space around its transform's
// position (rotation and scale left out). Raycasts hit those boxes; a CharacterController's Move
// sends the trigger messages and is pushed out of solid boxes with OnControllerColliderHit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		private int _value;

		public int value
		{
			get { return _value; }
			set { _value = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask._value;
		}

		public static implicit operator LayerMask(int value)
		{
			return new LayerMask { _value = value };
		}
	}

	public class Collider : Component
	{
		private bool _enabled = true;
		private bool _isTrigger;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public bool isTrigger
		{
			get { return _isTrigger; }
			set { _isTrigger = value; }
		}

		internal bool TakesPart
		{
			get { return !_destroyed && _enabled && gameObject.activeInHierarchy; }
		}

		internal virtual Vector3 Center
		{
			get { return transform.position; }
		}

		internal virtual Vector3 Extents
		{
			get { return Vector3.zero; }
		}

		internal Vector3 Min
		{
			get { return Center - Extents; }
		}

		internal Vector3 Max
		{
			get { return Center + Extents; }
		}
	}

	public class BoxCollider : Collider
	{
		private Vector3 _center;
		private Vector3 _size = Vector3.one;

		public Vector3 center
		{
			get { return _center; }
			set { _center = value; }
		}

		public Vector3 size
		{
			get { return _size; }
			set { _size = value; }
		}

		internal override Vector3 Center
		{
			get { return transform.position + _center; }
		}

		internal override Vector3 Extents
		{
			get { return _size * 0.5f; }
		}
	}

	public class ControllerColliderHit
	{
		public GameObject gameObject { get; internal set; }
		public Collider collider { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 moveDirection { get; internal set; }
	}

	public class CharacterController : Collider
	{
		private readonly HashSet<Collider> _triggersInside = new HashSet<Collider>();
		private float _radius = 0.5f;
		private float _height = 2f;

		public float radius
		{
			get { return _radius; }
			set { _radius = value; }
		}

		public float height
		{
			get { return _height; }
			set { _height = value; }
		}

		public Vector3 velocity { get; private set; }

		internal override Vector3 Extents
		{
			get { return new Vector3(_radius, _height * 0.5f, _radius); }
		}

		/// <summary>
		/// Moves by the motion, is pushed out of solid boxes along the axis of least overlap, then
		/// sends OnTriggerEnter, OnTriggerStay and OnTriggerExit for the trigger boxes it overlaps.
		/// </summary>
		public void Move(Vector3 motion)
		{
			// Returns nothing, whereas Unity's CharacterController.Move returns CollisionFlags
			// telling which sides were hit.
			if (!TakesPart)
				return;

			Vector3 start = transform.position;
			transform.position = start + motion;

			Collider[] others = EngineHost._colliders.Where(c => c != this && c.TakesPart && !c.transform.IsChildOf(transform)).ToArray();
			foreach (Collider other in others.Where(c => !c.isTrigger))
			{
				Vector3 push;
				if (!Physics.Overlap(this, other, out push))
					continue;

				transform.position += push;
				var hit = new ControllerColliderHit
				{
					gameObject = other.gameObject,
					collider = other,
					normal = push.normalized,
					point = Center - Vector3.Scale(push.normalized, Extents),
					moveDirection = motion.normalized
				};
				Physics.SendToAll(gameObject, "OnControllerColliderHit", hit);
			}

			velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;

			Vector3 unused;
			var overlapping = new HashSet<Collider>(others.Where(c => c.isTrigger && Physics.Overlap(this, c, out unused)));
			foreach (Collider trigger in overlapping)
			{
				string message = _triggersInside.Add(trigger) ? "OnTriggerEnter" : "OnTriggerStay";
				Physics.SendToAll(gameObject, message, trigger);
				Physics.SendToAll(trigger.gameObject, message, this);
			}

			foreach (Collider trigger in _triggersInside.ToArray())
			{
				if (trigger.TakesPart && overlapping.Contains(trigger))
					continue;

				_triggersInside.Remove(trigger);
				if (!trigger.TakesPart)
					continue;

				Physics.SendToAll(gameObject, "OnTriggerExit", trigger);
				Physics.SendToAll(trigger.gameObject, "OnTriggerExit", this);
			}
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public static class Physics
	{
		/// <summary>
		/// Fixed and without a setter, whereas Unity's Physics.gravity can be set.
		/// </summary>
		public static Vector3 gravity
		{
			get { return new Vector3(0, -9.81f, 0); }
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			// Passes -1, every layer, whereas Unity's default mask leaves out the Ignore Raycast
			// layer.
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, -1);
		}

		/// <summary>
		/// The nearest collider within the distance on a layer in the mask, triggers included; a box
		/// the ray starts inside is not hit.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			foreach (Collider collider in EngineHost._colliders.Where(c => c.TakesPart && (layerMask & (1 << c.gameObject.layer)) != 0))
			{
				float distance;
				Vector3 normal;
				if (!Intersect(ray, collider.Min, collider.Max, out distance, out normal) || distance > maxDistance)
					continue;

				if (hitInfo.collider == null || distance < hitInfo.distance)
					hitInfo = new RaycastHit { collider = collider, distance = distance, point = ray.origin + ray.direction * distance, normal = normal };
			}

			return hitInfo.collider != null;
		}

		/// <summary>
		/// Whether two boxes overlap, and the smallest push that separates the first from the second.
		/// </summary>
		internal static bool Overlap(Collider mover, Collider other, out Vector3 push)
		{
			push = Vector3.zero;
			Vector3 moverMin = mover.Min;
			Vector3 moverMax = mover.Max;
			Vector3 otherMin = other.Min;
			Vector3 otherMax = other.Max;
			float best = float.MaxValue;
			for (int axis = 0; axis < 3; axis++)
			{
				float intoPositive = Get(moverMax, axis) - Get(otherMin, axis);
				float intoNegative = Get(otherMax, axis) - Get(moverMin, axis);
				if (intoPositive <= 0 || intoNegative <= 0)
					return false;

				float depth = Math.Min(intoPositive, intoNegative);
				if (depth >= best)
					continue;

				best = depth;
				push = Vector3.zero;
				Set(ref push, axis, intoPositive < intoNegative ? -depth : depth);
			}

			return true;
		}

		internal static void SendToAll(GameObject target, string message, object argument)
		{
			foreach (MonoBehaviour behaviour in target._components.OfType<MonoBehaviour>().ToArray())
			{
				if (behaviour._awoken && !behaviour._destroyed)
					EngineHost.Send(behaviour, message, argument);
			}
		}

		private static bool Intersect(Ray ray, Vector3 min, Vector3 max, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			float near = float.MinValue;
			float far = float.MaxValue;
			bool inside = true;
			for (int axis = 0; axis < 3; axis++)
			{
				float origin = Get(ray.origin, axis);
				float direction = Get(ray.direction, axis);
				float low = Get(min, axis);
				float high = Get(max, axis);
				inside &= origin > low && origin < high;
				if (Math.Abs(direction) < 1e-8f)
				{
					if (origin < low || origin > high)
						return false;

					continue;
				}

				float first = (low - origin) / direction;
				float second = (high - origin) / direction;
				if (first > second)
				{
					float swap = first;
					first = second;
					second = swap;
				}

				if (first > near)
				{
					near = first;
					normal = Vector3.zero;
					Set(ref normal, axis, -Math.Sign(direction));
				}

				far = Math.Min(far, second);
			}

			if (inside || near > far || near < 0)
				return false;

			distance = near;
			return true;
		}

		private static float Get(Vector3 vector, int axis)
		{
			return axis == 0 ? vector.x : axis == 1 ? vector.y : vector.z;
		}

		private static void Set(ref Vector3 vector, int axis, float value)
		{
			if (axis == 0)
				vector.x = value;
			else if (axis == 1)
				vector.y = value;
			else
				vector.z = value;
		}
	}
}
