// Stand-in for the Unity engine (UnityEngine): Animator as a plain data holder of parameters and the state last played; no animation runs.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AvatarIKGoal
	{
		LeftFoot,
		RightFoot,
		LeftHand,
		RightHand
	}

	public struct AnimatorStateInfo
	{
		private string _name;

		internal AnimatorStateInfo(string name)
		{
			_name = name;
		}

		public bool IsName(string name)
		{
			return _name != null && _name == name;
		}
	}

	/// <summary>No transitions run here, so it never names one.</summary>
	public struct AnimatorTransitionInfo
	{
		public bool IsName(string name)
		{
			return false;
		}
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		private string _state;
		private float _normalizedTime;

		public float speed { get; set; } = 1f;

		/// <summary>No clip moves the root, so the motion of a frame is nothing.</summary>
		public Vector3 deltaPosition
		{
			get { return Vector3.zero; }
		}

		/// <summary>No clip turns the root, so it keeps the object's rotation.</summary>
		public Quaternion rootRotation
		{
			get { return transform.rotation; }
		}

		public void SetBool(string name, bool value)
		{
			_parameters[name] = value;
		}

		public void SetInteger(string name, int value)
		{
			_parameters[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			_parameters[name] = value;
		}

		public void SetTrigger(string name)
		{
			_parameters[name] = true;
		}

		public bool GetBool(string name)
		{
			object v;
			return _parameters.TryGetValue(name, out v) && v is bool && (bool)v;
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			_state = stateName;
			_normalizedTime = normalizedTime;
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer)
		{
			_state = stateName;
			_normalizedTime = 0f;
		}

		public void ForceStateNormalizedTime(float normalizedTime)
		{
			_normalizedTime = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(_state);
		}

		/// <summary>Nothing is blending into a next state.</summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(null);
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
		{
			return new AnimatorTransitionInfo();
		}

		/// <summary>Inverse kinematics only bends the drawn skeleton; nothing is drawn here.</summary>
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
		{
		}

		public void SetIKPositionWeight(AvatarIKGoal goal, float value)
		{
		}

		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
		{
		}

		public void SetIKRotationWeight(AvatarIKGoal goal, float value)
		{
		}
	}
}
