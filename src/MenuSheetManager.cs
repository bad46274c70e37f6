/*
 * Switches menu sheets behind a fading overlay. ActivateSheet fades out the current sheet,
 * OnFadeOutCompleted swaps the sheets and starts the fade-in, and OnFadeInCompleted finishes the
 * switch and retries any queued sheet. A finished delegate attached to the active overlay marks a
 * transition in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuSheetManager : MonoBehaviour
{
  public float DefaultTransitionTime = 2f;
  public TweenAlpha Overlay;
  public TweenAlpha BlackOverlay;
  public SSNotification Notification;

  private MenuSheet _active = null;
  private MenuSheet _prev = null;
  private MenuSheet _autoactivate = null;

  private TweenAlpha _activeOverlay;

  private EventDelegate _fadeInEventDelegate;
  private EventDelegate _fadeOutEventDelegate;

  public MenuSheet ActiveSheet
  {
    get { return _active; }
  }

  // Use this for initialization
  void Start()
  {
    Overlay.gameObject.SetActive(true);
    BlackOverlay.gameObject.SetActive(true);
    // The black overlay starts at value 1, so the first sheet appears through the black fade.
    BlackOverlay.value = 1;

    _activeOverlay = BlackOverlay;

    _fadeInEventDelegate = new EventDelegate(OnFadeInCompleted);
    _fadeOutEventDelegate = new EventDelegate(OnFadeOutCompleted);
  }

  // Update is called once per frame
  void Update()
  {
  }

  void OnFadeOutCompleted()
  {
    if (_prev)
    {
      _prev.DeactivateSheet();
    }

    if (_active)
    {
      _active.ActivateSheet();
      _active.OnFadeInStarted();
    }

    _activeOverlay.RemoveOnFinished(_fadeOutEventDelegate);
    _activeOverlay.SetOnFinished(_fadeInEventDelegate);

    StartCoroutine(StartFadeIn());
  }

  IEnumerator StartFadeIn()
  {
    // Starts the fade-in at the end of the frame, rather than inside the tween's own finished
    // callback.
    yield return new WaitForEndOfFrame();
    _activeOverlay.PlayForward();
  }

  void OnFadeInCompleted()
  {
    if (_activeOverlay == BlackOverlay)
    {
      BlackOverlay.gameObject.SetActive(false);
    }

    // Removing the delegate empties onFinished, which is what lets ActivateSheet accept the next
    // switch.
    _activeOverlay.RemoveOnFinished(_fadeInEventDelegate);

    if (_active)
    {
      _active.OnFadeInCompleted();

      if (_autoactivate != null)
      {
        if (ActivateSheet(_autoactivate))
        {
          _autoactivate = null;
        }
      }
    }
  }

  public bool ActivateSheet(MenuSheet sheet, bool blackTransition = false, float transitionTime = 0.0f)
  {
    if (_active == sheet) return true;

    // Refuses while any finished handler is attached, that is, mid-transition; AutoActivateSheet
    // queues such requests.
    if (_activeOverlay.onFinished.Count > 0) return false;

    if (blackTransition)
    {
      BlackOverlay.gameObject.SetActive(true);
      _activeOverlay = BlackOverlay;
    }
    else
    {
      _activeOverlay = Overlay;
    }

    // Each fade takes half the transition time. For example, 3 seconds gives 1.5 out and 1.5 in,
    // while 0 uses the default of 2, giving 1 each.
    if (transitionTime <= 0)
    {
      _activeOverlay.duration = DefaultTransitionTime / 2.0f;
    }
    else
    {
      _activeOverlay.duration = transitionTime / 2.0f;
    }

    _prev = _active;
    _active = sheet;

    if (_prev)
    {
      _activeOverlay.SetOnFinished(_fadeOutEventDelegate);
      
      _prev.OnFadeOutStarted();
      _activeOverlay.tweenFactor = 1;
      _activeOverlay.PlayReverse();
    }
    else
    {
      // With no sheet shown yet, the new sheet is enabled at once and only the fade-in half runs.
      sheet.ActivateSheet();
      sheet.OnFadeInStarted();
      
      _activeOverlay.SetOnFinished(_fadeInEventDelegate);
      _activeOverlay.value = 1;
      _activeOverlay.PlayForward();
    }

    return true;
  }

  public void AutoActivateSheet(MenuSheet sheet)
  {
    if (!ActivateSheet(sheet))
    {
      // Only one sheet is queued, and a later call replaces it.
      _autoactivate = sheet;
    }
  }
}
