using UnityEngine;

/// <summary>
/// Rain on the vehicle: falling drops around it, drops on the windscreen seen from the driver's
/// seat, and the wipers with three levels (off, slow, fast).
/// </summary>
public class Rain : MonoBehaviour
{
	public ParticleSystem RainParticles;
	public GameObject WindshieldDrops;
	public Transform[] Wipers = new Transform[0];
	// Sweep of a wiper in degrees about its local z axis.
	public float WiperAngle = 80f;
	// Full sweeps (out and back) per second for wiper levels 0, 1 and 2.
	public float[] WiperSpeeds = { 0f, 0.7f, 1.4f };

	private bool _raining;
	private bool _paused;
	private bool _firstPerson;
	private int _wiperLevel;
	private float _wipePhase;
	private Quaternion[] _wiperRest;

	void Awake()
	{
		_wiperRest = new Quaternion[Wipers.Length];

		for (int i = 0; i < Wipers.Length; i++)
			_wiperRest[i] = Wipers[i].localRotation;

		Apply();
	}

	public void SetRaining(bool rain, bool firstPerson)
	{
		_raining = rain;
		_firstPerson = firstPerson;
		Apply();
	}

	/// <summary>
	/// Stops the rain while the vehicle is under cover; Resume brings it back if it still rains.
	/// </summary>
	public void Pause()
	{
		_paused = true;
		Apply();
	}

	public void Resume()
	{
		_paused = false;
		Apply();
	}

	/// <summary>
	/// Steps the wipers to the next level, wrapping from fast back to off. Returns the new level.
	/// </summary>
	public int SwitchWipers()
	{
		_wiperLevel = (_wiperLevel + 1) % WiperSpeeds.Length;

		return _wiperLevel;
	}

	/// <summary>
	/// The camera moved in or out of the driver's seat; windscreen drops show only inside.
	/// </summary>
	public void SetCamraLocation(bool firstPerson)
	{
		_firstPerson = firstPerson;
		Apply();
	}

	void Update()
	{
		if (_wiperLevel > 0)
		{
			_wipePhase += Time.deltaTime * WiperSpeeds[_wiperLevel];
		}
		else if (_wipePhase > 0f)
		{
			// Switched off, a wiper finishes its sweep at the slow speed and stops at rest.
			_wipePhase += Time.deltaTime * WiperSpeeds[1];

			if (_wipePhase >= 1f)
				_wipePhase = 0f;
		}

		_wipePhase %= 1f;

		// Out in the first half of the sweep and back in the second half.
		float angle = (_wipePhase < 0.5f ? _wipePhase : 1f - _wipePhase) * 2f * WiperAngle;

		for (int i = 0; i < Wipers.Length; i++)
			Wipers[i].localRotation = _wiperRest[i] * Quaternion.AngleAxis(angle, Vector3.forward);
	}

	private void Apply()
	{
		bool falling = _raining && !_paused;

		if (RainParticles != null)
		{
			if (falling)
				RainParticles.Play();
			else
				RainParticles.Stop();
		}

		if (WindshieldDrops != null)
			WindshieldDrops.SetActive(falling && _firstPerson);
	}
}
