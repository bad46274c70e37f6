// Stand-in for the camera path animation package (CameraPathAnimator): plays its path forward or in reverse over animationDuration seconds.
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
	public float animationDuration = 1f;

	// 0 at the path's start, 1 at its end.
	private float _percentage;
	private float _direction;

	public void PlayForward()
	{
		_percentage = 0f;
		_direction = 1f;
	}

	public void PlayReverse()
	{
		_percentage = 1f;
		_direction = -1f;
	}

	private void Update()
	{
		if (_direction == 0f)
			return;

		_percentage = Mathf.Clamp01(_percentage + _direction * Time.deltaTime / Mathf.Max(animationDuration, 0.0001f));

		if ((_direction > 0f && _percentage >= 1f) || (_direction < 0f && _percentage <= 0f))
			_direction = 0f;
	}
}
