/*
 * Extends NPC movement targets with an id, a used flag and a cached transform, and lets an
 * IWNPCMovement return to its previous target when no next target exists. GetNPCData turns a
 * target and its links into an IWNPCData; IWNPCTargetPos pairs a position with a target and an
 * NPC.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IWNPCTarget : NPCMovementTarget
{
    public Transform Transf {
        get 
        {
            // The transform is looked up on first access and reused afterwards.
            if (_transf == null)
            {
                _transf = transform;
            }
            return _transf;
        }
    }
    private Transform _transf;

    public bool Used {
        get { return _used; }
        set { _used = value; }
    }
    bool _used;

    public int Id {
        get { return _id; }
        set { _id = value; }
    }
    int _id;

    /// <summary>
    /// For an IWNPCMovement, a null result from the base sends the NPC back to PrevTarget.
    /// Otherwise the NPC's last target is stored as PrevTarget before the new target is returned.
    /// </summary>
    public override NPCMovementTarget GetNextTarget(NPCMovement npc)
    {
        IWNPCMovement inpc = npc as IWNPCMovement;
        if (inpc)
        {
            NPCMovementTarget nt = base.GetNextTarget(npc);
            if (nt == null)
            {
                return inpc.PrevTarget;
            }
            inpc.PrevTarget = inpc.LastTarget as IWNPCTarget;
            return nt;
        }
        else
        {
            return base.GetNextTarget(npc);
        }
    }

    public override void Begin(NPCMovement npc)
    {
        base.Begin(npc);
    }

    public override void Finish(NPCMovement npc)
    {
        base.Finish(npc);
    }

    public IWNPCData GetNPCData()
    {
        IWNPCData r = new IWNPCData(_id);
        // Positions are rounded to whole units. Every entry in NextTargets must be an IWNPCTarget,
        // because its Id is read after the cast.
        r.posx = Mathf.RoundToInt(Transf.localPosition.x);
        r.posy = Mathf.RoundToInt(Transf.localPosition.y);
        r.posz = Mathf.RoundToInt(Transf.localPosition.z);
        foreach (NPCMovementTarget tg in NextTargets)
        {
            IWNPCTarget target = tg as IWNPCTarget;
            r.targets.Add(target.Id);
        }
        return r;
    }
}


public class IWNPCTargetPos
{
    public Vector3 Pos {
        get { return _pos; }
        set { _pos = value; }
    }
    public IWNPCTarget Target {
        get { return _target; }
        set { _target = value; }
    }
    public IWNPCMovement NPC {
        get { return _npc; }
        set { _npc = value; }
    }

    private Vector3 _pos;
    private IWNPCTarget _target;
    public IWNPCMovement _npc;

    public IWNPCTargetPos(Vector3 pos, IWNPCTarget target) {
        _pos = pos;
        _target = target;
    }
}
