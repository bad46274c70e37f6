using UnityEngine;
using static SSTools;

/// <summary>
/// Base for ad providers. The defaults report nothing ready and no user id, and Initialize,
/// ShowVideo and ShowWall only store their arguments.
/// </summary>
public class AdOffers
{
    protected string _userid;
    protected bool _init;
    /// <summary>
    /// Nothing here changes this, so GetTotalCredits returns 0 unless a subclass updates it.
    /// </summary>
    protected int _totalCredits;

    protected CallbackArg _onVideoSuccess;
    protected Callback _onVideoFailed;
    protected CallbackArg _onWallCompleted;
    protected CallbackArg _onAvailabilityChanged;

    #region Virtual Methods

    // Check if SDK has been initialized
    public bool IsInitialized()
    {
       // Never set in this class, so this stays false unless a subclass sets it.
       return _init;
    }
	
    // Initialization of the SDK
    public virtual void Initialize(string userid, CallbackArg onAvailabilityChanged = null)
    {
        _userid = userid;
        _onAvailabilityChanged = onAvailabilityChanged;
    }

    // UnInitialize SDK
    public virtual void UnInitialize()
    {
        // Only the availability callback is dropped. The user id and the video and wall callbacks
        // are kept.
        _onAvailabilityChanged = null;
    }

    // Check if video ad is ready to show
    public virtual bool IsVideoReady()
    {
        return false;
    }

    // Show video ad
    public virtual void ShowVideo(CallbackArg success, Callback fail)
    {
        _onVideoSuccess = success;
        _onVideoFailed = fail;
    }

    // Check if Offer Wall is ready to show
    public virtual bool IsWallReady()
    {
	    return false;
    }

    // Show Offer Wall
    public virtual void ShowWall(CallbackArg onCompleted)
    {
        _onWallCompleted = onCompleted;
    }

    // Pause callback
    public virtual void OnPause(bool pause)
    {
    }

    // Return default user id
    public virtual string GetDefaultUserId()
    {
        return null;
    }

    // Ad tick callback. Called every loop
    public virtual void Tick()
    {
    }

    // Get total credits earned since SDK initialization
    public virtual int GetTotalCredits()
    {
        return _totalCredits;
    }

    // Return provider name
    public virtual string GetProviderId()
    {
        return "adxp";
    }

    // Change user ID
    public virtual void SetUserId(string userid)
    {
    }

    #endregion
}
