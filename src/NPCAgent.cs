/*
 * Drives a NavMesh-steered NPC that roams between NPCAgentTarget markers, with Animator root
 * motion setting the actual movement. Awake caches components, finds the child tagged "Skeleton"
 * and picks random skin and clothes materials from the sibling NPCMovement. The first Update calls
 * Initialize, which starts NavigateNextDestination. That coroutine waits a random delay, claims a
 * free target and sets the agent's destination. Update then feeds speed and heading to Locomotion
 * until the agent is within stopping distance, turns it to the target's rotation and starts the
 * next leg. Suspend and Resume switch the skeleton, animator, agent and this component off and on
 * together.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;

public class NPCAgent : MonoBehaviour
{
	public Transform[] Destinations;
	public float DestinationDelayMin = 1.0f;
	public float DestinationDelayMax = 5.0f;

	Transform _currentDestination;
	NPCAgentTarget _target;
	Transform _transf;
	bool _waiting;
	RagdollHelper _ragdoll;
	NavMeshAgent _agent;
	Animator _animator;
	Locomotion _loco;
	bool _initialized;
	GameObject _skeletonRoot;
	bool _suspended;

	public Animator Animator
	{
		get { return _animator; }
	}

	public NPCAgentTarget Target
	{
		get { return _target; }
	}

	void Awake()
	{
		_transf = transform;
		_animator = GetComponent<Animator>();
		_loco = new Locomotion(_animator);
		_agent = GetComponent<NavMeshAgent>();
		_ragdoll = GetComponent<RagdollHelper>();

		for (int i = 0; i < _transf.childCount; i++)
		{
			if (_transf.GetChild(i).tag == "Skeleton")
			{
				_skeletonRoot = _transf.GetChild(i).gameObject;
				break;
			}
		}

		NPCMovement move = GetComponent<NPCMovement>();
		SkinnedMeshRenderer renderer = GetComponentInChildren<SkinnedMeshRenderer>();
		Material[] materials = renderer.sharedMaterials;
		// Slot 0 of the renderer's materials takes the skin and slot 1 the clothes; both arrays
		// come from NPCMovement on the same object.
		materials[0] = move.Skins[Random.Range(0, move.Skins.Length)];
		materials[1] = move.Clothes[Random.Range(0, move.Clothes.Length)];
		renderer.sharedMaterials = materials;
	}

	void Start()
	{
	}

	public void Initialize()
	{
		_initialized = true;
		StartNavigation();
	}

	void Update()
	{
		if (!_initialized)
		{
			Initialize ();
		}

		// Suspend also disables this component, so this check mostly guards a frame where
		// _suspended is set but Update still runs.
		if (_suspended || _animator == null)
		{
			return;
		}

		if (_waiting)
		{
			_loco.Do(0.0f, 0.0f);
		}
		else
		{
			if (IsMoving())
			{
				float speed = _agent.desiredVelocity.magnitude;
				// Rotates the desired velocity into local space, so atan2(x, z) is the heading
				// relative to facing: local (1,0,0) gives +90 degrees and straight ahead gives 0.
				Vector3 velocity = Quaternion.Inverse(_transf.rotation) * _agent.desiredVelocity;
				float angle = Mathf.Atan2(velocity.x, velocity.z) * 180.0f / 3.14159f;
				_loco.Do(speed, angle);
			}
			else
			{
				if (_currentDestination != null)
				{
					// Arrived: the path is dropped and the NPC turns at 20 degrees per second
					// toward the target's own rotation.
					_agent.ResetPath();
					_transf.rotation = Quaternion.RotateTowards(_transf.rotation, _currentDestination.rotation, Time.deltaTime * 20.0f);

					if (Quaternion.Angle(_transf.rotation, _currentDestination.rotation) < 2.0f)
					{
						// Clearing the destination before starting the coroutine makes the
						// turn-and-launch happen once per arrival rather than every frame.
						_currentDestination = null;
						StartCoroutine(NavigateNextDestination());
					}
				}

				_loco.Do(0.0f, 0.0f);
			}
		}
	}

	IEnumerator NavigateNextDestination()
	{
		if (Destinations.Length == 0)
		{
			yield break;
		}

		yield return new WaitForSeconds(Random.Range(DestinationDelayMin, DestinationDelayMax));

		NPCAgentTarget target = GetNextDestination();
		if (target != null)
		{
			if (_target != null)
			{
				// Leaves the previous target before claiming the new one, so a target's agent list
				// holds this agent at most once through this path.
				_target.RemoveAgent(this);
			}

			_target = target;
			_target.AddAgent(this);
			_currentDestination = _target.transform;

			if (_agent.enabled)
			{
				_agent.SetDestination(_currentDestination.position);
			}
		}
		else
		{
			// No free target was found, so the coroutine restarts itself and waits another random
			// delay before retrying; this repeats until one is free.
			StartCoroutine(NavigateNextDestination());
		}
	}

	void OnAnimatorMove()
	{
		if (Time.deltaTime > 0.0001f)
		{
			// Root motion drives the agent: delta position divided by frame time becomes its
			// velocity. The threshold skips paused or near-zero frames to avoid a huge or infinite
			// result.
			_agent.velocity = _animator.deltaPosition / Time.deltaTime;
			transform.rotation = _animator.rootRotation;
		}
	}

	bool IsMoving()
	{
		if (_target != null)
		{
			// Compares squared lengths to avoid a square root; with stoppingDistance 0.5 the
			// threshold is 0.25.
			return (_target.transform.position - _transf.position).sqrMagnitude > (_agent.stoppingDistance * _agent.stoppingDistance);
		}

		return false;
	}

	NPCAgentTarget GetNextDestination()
	{
		if (Destinations.Length == 0)
		{
			return null;
		}

		int trys = 0;
		NPCAgentTarget dest = GetRandomDestination();
		if (dest == null)
		{
			return null;
		}

		// One initial pick plus up to 100 retries; if the last pick is still unavailable the
		// method returns null.
		while (!dest.IsAvailable() && trys < 100)
		{
			dest = GetRandomDestination();
			trys++;
		}

		return dest.IsAvailable() ? dest : null;
	}

	NPCAgentTarget GetRandomDestination()
	{
		// A single entry with more than one child is used as a group, and one of its children is
		// picked; otherwise an array entry is picked. The integer Random.Range excludes its upper
		// bound, so indices stay in range.
		if (Destinations.Length == 1 && Destinations[0].childCount > 1)
		{
			return Destinations[0].GetChild(Random.Range(0, Destinations[0].childCount)).GetComponent<NPCAgentTarget>();
		}
		else
		{
			return Destinations[Random.Range(0, Destinations.Length)].GetComponent<NPCAgentTarget>();
		}
	}

	public bool IsWaiting()
	{
		return _waiting;
	}

	public void Wait ()
	{
		// A call while already waiting is ignored, so the pause is not extended; it ends one
		// second after the first call.
		if (!_waiting)
		{
			_waiting = true;
			StartCoroutine(DoWait());
		}
	}

	public void StartNavigation()
	{
		StartCoroutine(NavigateNextDestination());
	}

	IEnumerator DoWait()
	{
		yield return new WaitForSeconds(1.0f);
		_waiting = false;
	}

	public void Suspend()
	{
		_suspended = true;
		_skeletonRoot.SetActive(false);
		_animator.enabled = false;
		if (_agent.enabled)
		{
			_agent.Stop();
			_agent.enabled = false;
		}

		this.enabled = false;
	}

	public void Resume()
	{
		_skeletonRoot.SetActive(true);

		// While ragdolled only the skeleton comes back; the agent stays suspended with navigation
		// off.
		if (_ragdoll.Ragdolled)
		{
			return;
		}

		_suspended = false;
		_animator.enabled = true;
		_agent.enabled = true;
		this.enabled = true;
		_agent.Resume();
		// With no destination a new one is chosen; otherwise the stored destination is sent again
		// to the re-enabled agent.
		if (_currentDestination == null)
		{
			StartCoroutine(NavigateNextDestination());
		}
		else
		{
			_agent.SetDestination(_currentDestination.position);
		}
	}
}
