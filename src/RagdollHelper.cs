using UnityEngine;

/// <summary>
/// Switches a character's skeleton between animated bones and a physics ragdoll: ragdolled bones
/// have live rigidbodies and colliders, animated ones are kinematic with colliders off.
/// </summary>
public class RagdollHelper : MonoBehaviour
{
	public GameObject SkeletonRoot;

	private bool _ragdolled;

	public bool Ragdolled
	{
		get { return _ragdolled; }
		set
		{
			_ragdolled = value;

			// Inactive bones are included, since the skeleton may be switched on after this.
			foreach (Rigidbody rb in SkeletonRoot.GetComponentsInChildren<Rigidbody>(true))
				rb.isKinematic = !value;

			foreach (Collider col in SkeletonRoot.GetComponentsInChildren<Collider>(true))
				col.enabled = value;
		}
	}
}
