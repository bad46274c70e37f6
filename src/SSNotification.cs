using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Short notices over the screen, shown one after another: each fades in, stays Duration seconds
/// and fades out before the next one comes up. ok notices take OkColor, the others ErrorColor.
/// </summary>
public class SSNotification : MonoBehaviour
{
	public UILabel Label;
	public Color OkColor = Color.white;
	public Color ErrorColor = Color.red;
	public float Duration = 2.5f;

	class Notice
	{
		public string text;
		public bool ok;
	}

	private List<Notice> _notices = new List<Notice>();
	private bool _active;
	private bool _hiding;
	private float _hideTime;

	public void Add(string text, bool ok)
	{
		// Server info is split by lines, so empty ones are skipped.
		if (string.IsNullOrEmpty(text))
			return;

		Notice notice = new Notice();
		notice.text = text;
		notice.ok = ok;
		_notices.Add(notice);

		if (!_active)
			ShowNext();
	}

	/// <summary>
	/// Ends the notice on show: at once when immediate, else it fades out now. The queued ones
	/// follow as usual.
	/// </summary>
	public void CancelActiveMessage(bool immediate)
	{
		if (!_active || !Label)
			return;

		if (immediate)
		{
			Label.gameObject.SetActive(false);
			_active = false;
		}
		else
		{
			_hideTime = 0f;
		}
	}

	void Update()
	{
		// Real time, because a message box stops the game clock while notices go on.
		if (_active && !_hiding && Time.realtimeSinceStartup >= _hideTime)
		{
			_hiding = true;

			TweenAlpha alpha = Label.GetComponent<TweenAlpha>();
			alpha.SetOnFinished(OnHidden);
			alpha.PlayReverse();
		}
		else if (!_active && _notices.Count > 0)
		{
			ShowNext();
		}
	}

	void ShowNext()
	{
		if (_notices.Count == 0)
			return;

		Notice notice = _notices[0];
		_notices.RemoveAt(0);

		_active = true;
		_hiding = false;
		_hideTime = Time.realtimeSinceStartup + Duration;

		Label.text = notice.text;
		Label.color = notice.ok ? OkColor : ErrorColor;
		Label.gameObject.SetActive(true);

		TweenAlpha alpha = Label.GetComponent<TweenAlpha>();
		// Drops the hide handler of the previous notice so the fade-in does not end this one.
		alpha.onFinished.Clear();
		alpha.value = 0f;
		alpha.PlayForward();
	}

	// The next notice is shown by Update, not from inside the tween's own finish call.
	void OnHidden()
	{
		Label.gameObject.SetActive(false);
		_active = false;
	}
}
