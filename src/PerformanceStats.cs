using UnityEngine;

/// <summary>
/// Measures the frame rate over short intervals. GameManager reads FPS to drop to low quality
/// when it stays under 20; with ShowStats on the rate is written to StatsLabel.
/// </summary>
public class PerformanceStats : MonoBehaviour
{
	public bool ShowStats;
	public UILabel StatsLabel;
	public float UpdateInterval = 0.5f;

	private float _fps;
	private int _frames;
	private float _elapsed;

	/// <summary>
	/// Frames per second of the last finished interval; 0 until the first one ends.
	/// </summary>
	public float FPS
	{
		get { return _fps; }
	}

	void Update()
	{
		// Unscaled time, so a paused game (time scale 0) still measures real frames.
		_frames++;
		_elapsed += Time.unscaledDeltaTime;

		if (_elapsed >= UpdateInterval)
		{
			_fps = _frames / _elapsed;
			_frames = 0;
			_elapsed = 0f;

			if (ShowStats && StatsLabel != null)
				StatsLabel.text = string.Format("{0:0} FPS", _fps);
		}
	}
}
