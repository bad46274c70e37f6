// Stand-in for the Unity engine (UnityEngine): physics queries and bodies as plain data holders; there is no physics world, so rays hit nothing.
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
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return false;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
		{
			return new RaycastHit[0];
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
