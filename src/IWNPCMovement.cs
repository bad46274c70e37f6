/*
 * Lets NPC movement update, and the animator play, only while the NPC is neither suspended nor
 * hidden. A dead NPC ignores suspend, resume and visibility changes until SetDead(false), which
 * resumes it.
 */
using UnityEngine;

public class IWNPCMovement : NPCMovement
{
    public bool Visible;

    public IWNPCTarget PrevTarget {
        get { return _prevTarget; }
        set { _prevTarget = value; }
    }
    protected IWNPCTarget _prevTarget;

    protected bool _suspended;
    protected bool _visible;

    protected override void Awake()
    {
        base.Awake();
        // Visible seeds the runtime flag once; later changes go through SetVisible.
        _visible = Visible;
    }

    protected override void Update()
    {
        if(IsEnabled() && !_dead) {
            base.Update();
        }
    }

    public void Suspend()
    {
        if(!_dead) {
            _suspended = true;
            _animator.enabled = IsEnabled();
        }
    }

    public void Resume()
    {
        if (!_dead) {
            _suspended = false;
            Animator.enabled = IsEnabled();
        }
    }

    public void SetVisible(bool vis) {
        if (!_dead) {
            _visible = vis;
            _animator.enabled = IsEnabled();
        }
    }

    bool IsEnabled() {
        return !_suspended && _visible;
    }

    public override void SetDead(bool dead)
    {
        base.SetDead(dead);
        if (!dead) {
            Resume();
        }
    }
}
