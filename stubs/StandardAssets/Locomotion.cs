// Stand-in for the Unity Mecanim locomotion sample (Locomotion): hands speed and heading to the character's animator.
using UnityEngine;

public class Locomotion
{
	private Animator _animator;

	public Locomotion(Animator animator)
	{
		_animator = animator;
	}

	// speed in units per second, direction in degrees relative to the facing (positive is right).
	public void Do(float speed, float direction)
	{
		if (_animator == null)
			return;

		_animator.SetFloat("Speed", speed);
		_animator.SetFloat("Direction", direction);
	}
}
