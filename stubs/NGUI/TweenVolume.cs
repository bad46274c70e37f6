// Stand-in for the NGUI UI library (TweenVolume): tweens the volume of the audio source on its object.
using UnityEngine;

public class TweenVolume : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private float _volume = 1f;

	/// <summary>
	/// The volume of the audio source on this object; kept here when there is none.
	/// </summary>
	public float value
	{
		get
		{
			AudioSource source = GetComponent<AudioSource>();
			return source != null ? source.volume : _volume;
		}
		set
		{
			AudioSource source = GetComponent<AudioSource>();
			if (source != null)
			{
				source.volume = value;
			}
			else
			{
				_volume = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
