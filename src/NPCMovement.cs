/*
 * Moves a CharacterController-based NPC along a chain of NPCMovementTarget waypoints using
 * Animator root motion, and makes it wave at the main camera while idle. SetTarget schedules the
 * start after a random delay. DoSetTarget holds it back while a waving animation plays, then
 * _SetTarget registers the NPC with the target through Begin. Each Update either turns and walks
 * toward the current target or, inside its MinDistance, moves on to a next target. With no next
 * target it snaps, turns and fires the finish callback. SetDead switches the ragdoll on or off,
 * and hand IK goals are applied when assigned.
 */
using UnityEngine;
using static SSTools;

public class NPCMovement : MonoBehaviour
{
	public float Speed = 2.0f;
	public float IdleWaveDistance = 30.0f;
	public float TurnSpeed = 180.0f;
	public bool Wave;
	public NPCMovementTarget Target;
	public Material[] Skins;
	public Material[] Clothes;
	public Collider HitTrigger;

	protected CharacterController _controller;
	protected Animator _animator;
	protected NPCMovementTarget _target;
	NPCMovementTarget _lasttarget;
	protected Locomotion _loco;
	vp_Timer _startTimer;
	vp_Timer _lockTimer;
	Transform _rightHandIK;
	Transform _leftHandIK;
	protected Transform _transf;
	bool _waving;
	vp_Timer _waveTimer;
	CallbackArg _finishCallback;
	object _finishArg;
	bool _setTargetWaited;
	protected bool _dead;
	protected RagdollHelper _rh;

	public RagdollHelper RH
	{
		get 
		{
			if(_rh == null)
			{
				_rh = GetComponent<RagdollHelper>();
			}

			return _rh;
		}
	}

	public Transform LeftHandIK
	{
		get { return _leftHandIK; }
		set { _leftHandIK = value; }
	}

	public Transform RightHandIK
	{
		get { return _rightHandIK; }
		set { _rightHandIK = value; }
	}

	public Animator Animator
	{
		get 
		{
			if(_animator == null)
			{
				_animator = GetComponent<Animator>();
			}
			return _animator;
		}
	}

	public Transform Transf
	{
		get { return _transf; }
	}

	public NPCMovementTarget LastTarget
	{
		get { return _lasttarget; }
		set { _lasttarget = value; }
	}

	public virtual void SetDead (bool dead)
	{
		_dead = dead;

		if(_dead)
		{
            // Dead: the skeleton is moved to layer 14, colliders and the hit trigger are disabled,
            // and the animator is switched off so the ragdoll takes over. Clearing the target also
            // stops root motion through CanAnimatorMove.
            NGUITools.SetLayer(RH.SkeletonRoot, 14);

			if(GetComponent<Collider>())
			{
				GetComponent<Collider>().enabled = false;
			}

			HitTrigger.enabled = false;

			RH.Ragdolled = true;
			RH.SkeletonRoot.SetActive(true);
			Animator.enabled = false;

			if(_lockTimer)
			{
				_lockTimer.Cancel();
				_lockTimer = null;
			}

			_target = null;
		}
		else
		{
			RagdollHelper rh = RH;
			if(rh)
			{
				if(rh.Ragdolled)
				{
					rh.Ragdolled = false;
					// Reviving moves the skeleton back to layer 10, but only if it had been
					// ragdolled.
					NGUITools.SetLayer(rh.SkeletonRoot, 10);
				}

				GetComponent<Collider>().enabled = true;
			}

			HitTrigger.enabled = true;
			// The hit trigger is re-centred on its parent, as the ragdoll may have moved it.
			HitTrigger.transform.localPosition = Vector3.zero;
			Animator.enabled = true;
		}
	}

	public void SetAnimatorVariable (string name, bool value)
	{
		_animator.SetBool(name, value);
	}

	protected virtual void Awake ()
	{
		_transf = transform;
	}

	public void SetTarget (NPCMovementTarget target, CallbackArg finishCallback, object arg)
	{
		// The callback and argument stay stored after they fire. The one-argument overload leaves
		// any callback from an earlier call in place.
		_finishCallback = finishCallback;
		_finishArg = arg;
		SetTarget (target);
	}

	public void SetTarget (NPCMovementTarget target)
	{
		_setTargetWaited = false;
		// Cancelling the pending start makes only the most recent SetTarget call take effect.
		if(_startTimer)
		{
			_startTimer.Cancel();
			_startTimer = null;
		}

		if(target != null)
		{
			// Setup the timer to begin the target following
			// This sets the random delay before leaving this spot
			_startTimer = vp_Timer.In(Random.Range(0.0f, 1.25f), new vp_Timer.ArgCallback(DoSetTarget), target);
		}
		else
		{
			_target = null;
		}
	}

	/// <summary>
	/// Polls every 0.1 seconds while layer 0 is in or moving into or out of the Waving state. Once
	/// that ends, a target that had to wait gets one more 0.1-second delay before _SetTarget;
	/// otherwise it starts at once.
	/// </summary>
	protected void DoSetTarget(object arg)
	{
		NPCMovementTarget target = arg as NPCMovementTarget;
		AnimatorStateInfo anim = _animator.GetCurrentAnimatorStateInfo(0);
		AnimatorTransitionInfo animTransition = _animator.GetAnimatorTransitionInfo(0);
		AnimatorStateInfo nextAnim = _animator.GetNextAnimatorStateInfo(0);
		if(anim.IsName("Waving") || nextAnim.IsName("Waving")
		   || animTransition.IsName("FromWavingToIdle")
		   || animTransition.IsName("FromIdleToWaving")
			)
		{
			_setTargetWaited = true;
			_startTimer = vp_Timer.In(0.1f, new vp_Timer.ArgCallback(DoSetTarget), target);
		}
		else
		{
			if(_setTargetWaited)
			{
				_startTimer = vp_Timer.In(0.1f, new vp_Timer.ArgCallback(_SetTarget), target);
			}
			else
			{
				_SetTarget(target);
			}
		}
	}

	protected void _SetTarget(object args)
	{
		_target = args as NPCMovementTarget;

		// Registers the NPC in the target's list; the matching Finish call happens in Update when
		// the NPC leaves or completes that target.
		_target.Begin(this);
		_lasttarget = _target;
	}

	void Start ()
	{
		Initialize ();
	}

	void OnDestroy ()
	{
		if(_startTimer)
		{
			_startTimer.Cancel();
			_startTimer = null;
		}
		if(_lockTimer)
		{
			_lockTimer.Cancel();
			_lockTimer = null;
		}
		if(_waveTimer)
		{
			_waveTimer.Cancel();
			_waveTimer = null;
		}
	}

	protected virtual void Update ()
	{
		if(_target != null)
		{
			// Positioning
			Vector3 diff = _target.transform.position - _transf.position;

            // Squared comparison: a MinDistance of 0.5 means within 0.25 squared units.
            if (diff.sqrMagnitude < _target.MinDistance * _target.MinDistance)
            {
                if (_target.ChangeParent && _transf.parent != _target.Parent)
                {
                    _transf.parent = _target.Parent;
                }

                // in target range, alter the target target
                NPCMovementTarget newtarget = _target.GetNextTarget(this);
                if (newtarget != null)
                {
                    // Chaining: the old target is finished before the new one begins, so each
                    // target's list drops the NPC as it moves on.
                    _target.Finish(this);
                    _target = newtarget;
                    _target.Begin(this);
                    _lasttarget = _target;
                }
                else
                {
                    _loco.Do(0, 0);
                    
                    // may have to snap NPC to the target position and rotation?
                    if (_target.SnapFinalTarget)
                    {
                        // Snapping pulls the NPC at 2 units per second. It counts as finished once
                        // the squared distance is below 0.1, about 0.32 units.
                        _transf.position = Vector3.MoveTowards(_transf.position, _target.transform.position, Time.deltaTime * 2.0f);
                    }

                    bool bIsSnapFinished = true;

                    if (_target.SnapFinalTarget)
                    {
                        if ((_transf.position - _target.transform.position).sqrMagnitude >= 0.1f)
                        {
                            bIsSnapFinished = false;
                        }
                    }

                    _transf.rotation = Quaternion.RotateTowards(_transf.rotation, _target.transform.rotation, Time.deltaTime * TurnSpeed);
                    // The target is cleared before the callback runs, so the callback may set a
                    // new target without it being overwritten here.
                    if ((Quaternion.Angle(_transf.rotation, _target.transform.rotation) < 2) && bIsSnapFinished)
                    {
                        _target.Finish(this);
                        _target = null;

                        if (_finishCallback != null)
                        {
                            _finishCallback(_finishArg);
                        }
                    }
                }
            }
            else
            {
                // Find out the position of the target, and adjust the animation speed to match the speed of the player
                Vector3 velocity = Quaternion.Inverse(_transf.rotation) * diff;
                // Heading of the target relative to facing, in degrees: a target directly to the
                // left gives -90.
                float angle = Mathf.Atan2(velocity.x, velocity.z) * 180.0f / 3.14159f;

				// Only rotate js 5+ degrees
				if(Mathf.Abs (angle) > 5.0f)
				{
	                // Rotate in the direction of the player, at a sensible rate
	                float deltaAngle = Time.deltaTime * TurnSpeed;
	                // The turn step is TurnSpeed times frame time, for example 180 × 0.02 = 3.6
	                // degrees. A smaller remaining angle is used as is, sign included, so the NPC
	                // does not overshoot. Otherwise the step takes the angle's sign.
	                if(Mathf.Abs (angle) < deltaAngle)
	                {
	                    deltaAngle = angle;    
	                }
	                else if(angle < 0.0f)
	                {
	                    deltaAngle = -deltaAngle;
	                }

	                _transf.Rotate(Vector3.up, deltaAngle);
                }

                // Do the animation
                _loco.Do(Speed, angle);

                // If the controller is not moving for some reason (collision etc then force to the target)
                if(_controller.velocity.magnitude < 0.2f)
				{
					if(!_lockTimer)
					{
						_lockTimer = vp_Timer.In(0.25f, delegate 
						{
							if(_target != null)
							{
								_transf.position = _target.transform.position;
							}

							_lockTimer = null;
						});
					}
				}
				else if(_lockTimer)
				{
					_lockTimer.Cancel();
					_lockTimer = null;
				}
            }
		}
		else
		{
			if(_loco != null)
			{
				_loco.Do(0.0f, 0.0f);
			}

			if(Wave && !_waving && !_waveTimer)
			{
				// If the npc is close to the player then wave at them
				if(Camera.main)
				{
					// Squared comparison: the default distance of 30 means within 900 squared
					// units.
					if((Camera.main.transform.position - _transf.position).sqrMagnitude <= IdleWaveDistance * IdleWaveDistance)
					{
						_waveTimer = vp_Timer.In(Random.Range (0.5f, 2.0f), delegate {

							// A target set during the random delay cancels this wave; otherwise
							// the Wave parameter is held true for 0.25 seconds.
							if(_target == null)
							{
								_waving = true;
								_animator.SetBool("Wave", true);

								vp_Timer.In(0.25f, delegate {
									_waving = false;
									_animator.SetBool("Wave", false);
								});
							}
							
							
						}	);
					}
				}
			}
		}
	}

	public void StopWave()
	{
		if(_waveTimer)
		{
			_waveTimer.Cancel();
			_waveTimer = null;
		}

		_waving = false;
		// Clearing Wave stops the idle branch of Update from scheduling further waves.
		Wave = false;

		_animator.SetBool("Wave", false);
		_animator.CrossFade("Idle", 0.1f, 0);
	}

	public void Initialize ()
	{
		if(_controller == null)
		{
			// The null checks let Initialize run more than once without recreating the controller
			// or Locomotion, but a set Target gets Begin again on each call.
			_controller = GetComponent<CharacterController>();
		}

		if(_loco == null)
		{
			_loco = new Locomotion (Animator);
		}

		if (Target)
		{
			_target = Target;
			_target.Begin(this);
			_lasttarget = _target;
		}

		SkinnedMeshRenderer renderer = GetComponentInChildren<SkinnedMeshRenderer>();
		Material[] materials = renderer.sharedMaterials;
		// In low-memory mode the prefab's materials are kept and no random skin or clothes are
		// assigned.
		if(!Globals.IsLowMemory())
		{
			if (Skins != null && Skins.Length > 0)
			{
				materials[0] = Skins [Random.Range(0, Skins.Length)];
			}

			if (Clothes != null && Clothes.Length > 0)
			{
				materials[1] = Clothes [Random.Range(0, Clothes.Length)];
			}

			renderer.sharedMaterials = materials;
		}

		// On the first call the Animator getter used for Locomotion has filled _animator, which
		// these lines need. The random normalized time starts NPCs at different points of their
		// current state.
		_animator.speed = 1.0f;
		_animator.ForceStateNormalizedTime(Random.Range(0.0f, 2.0f));
	}

	protected virtual void OnAnimatorMove ()
	{
		if (CanAnimatorMove () && Time.deltaTime != 0)
		{
			// SimpleMove takes a velocity, so the root motion delta is divided by frame time; the
			// zero check above prevents dividing by zero.
			_controller.SimpleMove (_animator.deltaPosition / Time.deltaTime);
			_transf.rotation = _animator.rootRotation;
		}
	}

	public virtual bool CanAnimatorMove ()
	{
		if (_controller == null)
		{
			return false;
		}

		if (!_controller.enabled)
		{
			return false;
		}

		// Without a target, root motion is ignored, so an idle animation does not move the NPC.
		if (_target == null)
		{
			return false;
		}

		return true;
	}

	void OnAnimatorIK(int layerIndex)
	{
		if (_rightHandIK != null)
		{
			_animator.SetIKPosition (AvatarIKGoal.RightHand, _rightHandIK.position);
			_animator.SetIKPositionWeight (AvatarIKGoal.RightHand, 1.0f);
			_animator.SetIKRotation (AvatarIKGoal.RightHand, _rightHandIK.rotation);
			_animator.SetIKRotationWeight (AvatarIKGoal.RightHand, 1.0f);
		}

		if (_leftHandIK != null)
		{
			_animator.SetIKPosition (AvatarIKGoal.LeftHand, _leftHandIK.position);
			_animator.SetIKPositionWeight (AvatarIKGoal.LeftHand, 1.0f);
			_animator.SetIKRotation (AvatarIKGoal.LeftHand, _leftHandIK.rotation);
			_animator.SetIKRotationWeight (AvatarIKGoal.LeftHand, 1.0f);
		}
	}
}
