// Stand-in for the Unity engine (UnityEngine.AI): navigation agent as a plain data holder; there is no nav mesh, so it only keeps its goal and the way it wants to go.
namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour
	{
		private const float Speed = 3.5f;
		private Vector3 _destination;
		private bool _hasPath;
		private bool _stopped;

		public Vector3 velocity { get; set; }
		public float stoppingDistance { get; set; }

		/// <summary>Straight towards the goal at full speed while it has one, is not stopped and is farther than stoppingDistance.</summary>
		public Vector3 desiredVelocity
		{
			get
			{
				if(!_hasPath || _stopped)
					return Vector3.zero;
				Vector3 d = _destination - transform.position;
				if(d.magnitude <= stoppingDistance)
					return Vector3.zero;
				return d.normalized * Speed;
			}
		}

		public bool SetDestination(Vector3 target)
		{
			_destination = target;
			_hasPath = true;
			return true;
		}

		public void ResetPath()
		{
			_hasPath = false;
		}

		public void Stop()
		{
			_stopped = true;
		}

		public void Resume()
		{
			_stopped = false;
		}
	}
}
