/*
 * Base class for one menu screen. It toggles its object list on and off, receives shared
 * references from Initialize, and moves to the linked next or previous sheet through
 * MenuSheetManager while playing an optional camera path.
 */
using UnityEngine;

public class MenuSheet : MonoBehaviour
{
  public GameObject[] Objs;
  public MenuSheet NextSheet;
  public MenuSheet PrevSheet;
  public CameraPathAnimator NextAnim;
  public bool ReverseNextAnim = false;
  public CameraPathAnimator PrevAnim;
  public bool ReversePrevAnim = false;

  protected MenuSheetManager _manager;
  protected LocalPlayer _local;
  protected APIManager _api;

  protected bool _sheetVisible = false;

  protected GameDataProperties _data;

  protected virtual void Awake()
  {
    _manager = GetComponentInParent<MenuSheetManager>();
    // Every sheet starts hidden; the manager turns it on during a transition.
    DeactivateSheet();
  }

  protected virtual void Start()
  {
  }

  protected virtual void Update()
  {
  }

  public virtual void Initialize(MenuSheetManager mgr, APIManager api, LocalPlayer local, GameDataProperties gd)
  {
    _manager = mgr;
    _api = api;
    _local = local;
    _data = gd;
  }

  public virtual void ActivateSheet()
  {
    foreach (GameObject obj in Objs)
    {
      obj.SetActive(true);
    }
  }

  public virtual void DeactivateSheet()
  {
    foreach (GameObject obj in Objs)
    {
      obj.SetActive(false);
    }

    _sheetVisible = false;
  }

  public virtual void OnFadeInCompleted()
  {
    // _sheetVisible turns true only after the fade-in has finished, and false again on
    // deactivation.
    _sheetVisible = true;
  }

  public virtual void OnFadeInStarted()
  {
  }

  public virtual void OnFadeOutStarted()
  {
  }

  public virtual void OnNextButton()
  {
    if (NextSheet)
    {
      // The camera path's length becomes the whole transition time, which the manager splits into
      // fade-out and fade-in halves. The path plays only if the manager accepts the switch, and it
      // refuses while another transition runs.
      float nextDuration = (NextAnim != null) ? NextAnim.animationDuration : 0;
      if (_manager.ActivateSheet(NextSheet, false, nextDuration))
      {
        if (NextAnim)
        {
          if (ReverseNextAnim)
            NextAnim.PlayReverse();
          else
            NextAnim.PlayForward();
        }
      }
    }
  }

  public virtual void OnPrevButton()
  {
    if (PrevSheet)
    {
      float prevDuration = (PrevAnim != null) ? PrevAnim.animationDuration : 0;
      if (_manager.ActivateSheet(PrevSheet, false, prevDuration))
      {
        if (PrevAnim)
        {
          if (ReversePrevAnim)
            PrevAnim.PlayReverse();
          else
            PrevAnim.PlayForward();
        }
      }
    }
  }

  protected virtual void OnDestroy()
  {
  }
}
