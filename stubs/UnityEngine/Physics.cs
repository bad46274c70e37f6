// Stand-in for the Unity engine (UnityEngine): physics queries and bodies as plain data holders; there is no simulation, and rays hit the colliders' bounding boxes.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider collider;
		public float distance;
	}

	public struct LayerMask
	{
		public int value;
	}

	public static class Physics
	{
		public static Vector3 gravity { get { return new Vector3(0f, -9.81f, 0f); } }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = Cast(origin, direction, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return Cast(origin, direction, maxDistance, layerMask).Length > 0;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
		{
			return Cast(origin, direction, float.PositiveInfinity, ~0);
		}

		/// <summary>The enabled colliders on the mask's layers whose bounding box the ray enters within maxDistance, nearest first.</summary>
		private static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			float[] o = { origin.x, origin.y, origin.z };
			float[] d = { dir.x, dir.y, dir.z };
			foreach(Collider c in Object.FindObjectsOfType<Collider>())
			{
				if(!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Bounds b = c.bounds;
				Vector3 min = b.center - b.size * 0.5f;
				Vector3 max = b.center + b.size * 0.5f;
				float[] lo = { min.x, min.y, min.z };
				float[] hi = { max.x, max.y, max.z };
				float near = 0f, far = maxDistance;
				int axis = -1;
				for(int i = 0; i < 3 && near <= far; i++)
				{
					if(Mathf.Abs(d[i]) < 1e-6f)
					{
						if(o[i] < lo[i] || o[i] > hi[i])
							far = -1f;
						continue;
					}
					float t1 = (lo[i] - o[i]) / d[i];
					float t2 = (hi[i] - o[i]) / d[i];
					if(Mathf.Min(t1, t2) > near)
					{
						near = Mathf.Min(t1, t2);
						axis = i;
					}
					far = Mathf.Min(far, Mathf.Max(t1, t2));
				}
				if(near > far)
					continue;
				float[] n = { 0f, 0f, 0f };
				if(axis >= 0)
					n[axis] = d[axis] > 0f ? -1f : 1f;
				hits.Add(new RaycastHit { point = origin + dir * near, normal = new Vector3(n[0], n[1], n[2]), collider = c, distance = near });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		/// <summary>Nothing collides here, so there is nothing to ignore.</summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
		}
	}

	/// <summary>Keeps mass and velocity; forces change the velocity, nothing moves the body.</summary>
	public class Rigidbody : Component
	{
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public Vector3 velocity { get; set; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if(isKinematic || mass <= 0f)
				return;
			if(mode == ForceMode.Impulse)
				velocity += force / mass;
			else
				velocity += force / mass * Time.fixedDeltaTime;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>The rigidbody on this object or its nearest parent that has one.</summary>
		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		/// <summary>World box around the collider; a plain collider is a point at its position.</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>The world box around the scaled, rotated local box.</summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 e = new Vector3(size.x * s.x, size.y * s.y, size.z * s.z) * 0.5f;
				Quaternion r = transform.rotation;
				Vector3 ax = r * new Vector3(e.x, 0f, 0f);
				Vector3 ay = r * new Vector3(0f, e.y, 0f);
				Vector3 az = r * new Vector3(0f, 0f, e.z);
				Vector3 ext = new Vector3(
					Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
					Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
					Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(transform.TransformPoint(center), ext * 2f);
			}
		}
	}

	/// <summary>Moves its object when told to; no gravity or ground here, so it never reports being grounded.</summary>
	public class CharacterController : Collider
	{
		public Vector3 velocity { get; private set; }

		public bool SimpleMove(Vector3 speed)
		{
			velocity = speed;
			transform.position += speed * Time.deltaTime;
			return false;
		}
	}

	public struct JointSpring
	{
		public float spring;
		public float targetPosition;
	}

	public class HingeJoint : Component
	{
		public JointSpring spring { get; set; }
	}
}
