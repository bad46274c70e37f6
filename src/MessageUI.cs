/*
 * Animated popup with a title, text and an OK button. Show fades it in, OnOk runs the callback and
 * fades it out, and OnFinished hides it and reports closure.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class MessageUI : MonoBehaviour
{
  public UILabel Title;
  public UILabel Message;
  public UILabel OkLabel;

  private string _defaultOkLabel = null;

  private SSTools.Callback _okCallback;
  private SSTools.Callback _closedCallback;

  private EventDelegate _onFinishedDelegate;
  private bool _done = false;

  void Hide()
  {
    TweenAlpha alpha = GetComponent<TweenAlpha>();

    if (_onFinishedDelegate == null)
    {
      _onFinishedDelegate = new EventDelegate(OnFinished);
    }
    alpha.SetOnFinished(_onFinishedDelegate);

    alpha.PlayReverse();

    UIHelper.Instance.RemoveAll(transform);
    _done = true;
  }

  void OnFinished()
  {
    TweenAlpha alpha = GetComponent<TweenAlpha>();
    alpha.RemoveOnFinished(_onFinishedDelegate);

    // Deactivating before the closed callback matters, because MessageManager shows the next
    // message only when this object is inactive.
    gameObject.SetActive(false);

    if (_closedCallback != null)
    {
      _closedCallback();
    }
  }

  public void OnOk()
  {
    // _done makes further OK presses do nothing while the fade-out runs.
    if (!_done)
    {
      if (_okCallback != null)
      {
        _okCallback();
      }

      Hide();
    }
  }

  public void Show(string title, string message, SSTools.Callback okCallback = null, SSTools.Callback onClosedCallback = null, string oktext = null)
  {
    _done = false;
    // The label's first text is kept as the default, so a custom oktext does not carry over to
    // later messages.
    if (string.IsNullOrEmpty(_defaultOkLabel))
    {
      _defaultOkLabel = OkLabel.text;
    }

    _okCallback = okCallback;
    _closedCallback = onClosedCallback;

    Title.text = title;
    Message.text = message;

    if (!string.IsNullOrEmpty(oktext))
    {
      OkLabel.text = oktext;
    }
    else
    {
      OkLabel.text = _defaultOkLabel;
    }

    gameObject.SetActive(true);

    TweenAlpha alpha = GetComponent<TweenAlpha>();
    // Clearing onFinished drops a pending hide handler left by an interrupted fade-out.
    alpha.onFinished.Clear();
    alpha.value = 0f;
    alpha.PlayForward();

    UIHelper.Instance.AddAll(transform);
  }
}
