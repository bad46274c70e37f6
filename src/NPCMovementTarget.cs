/*
 * Marks a waypoint for NPCMovement. It offers a random follow-on target from NextTargets, or null
 * to end the chain, and keeps a list of the NPCs it has begun and not finished. The members are
 * virtual so subclasses can change this choice and bookkeeping.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCMovementTarget : MonoBehaviour
{
	public float MinDistance = 0.5f;
	public NPCMovementTarget[] NextTargets;
	public bool ChangeParent;
	public Transform Parent;
	public bool SnapFinalTarget;

	protected List<NPCMovement> _npcs = new List<NPCMovement>(); 

	public virtual NPCMovementTarget GetNextTarget (NPCMovement npc)
	{
		if(NextTargets == null || NextTargets.Length == 0)
		{
			return null;
		}

		return NextTargets[Random.Range(0, NextTargets.Length)];
	}

	public virtual void Finish (NPCMovement npc)
	{
		// Removes one matching entry; a duplicate left by a repeated Begin stays in the list.
		_npcs.Remove(npc);
	}

	public virtual void Begin (NPCMovement npc)
	{
		_npcs.Add(npc);
	}

	public virtual void Reset ()
	{
	}
}
