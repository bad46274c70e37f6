/*
 * Runs a day-night cycle with a rain or snow layer on top. Awake links the DayClimate keyframes
 * into a ring, and SetTime picks the pair that brackets the start time. A one-second vp_Timer then
 * calls OnTime, which advances _time, steps _from and _to along the ring and calls SetClimate.
 * SetClimate interpolates the pair, blends in the active weather preset, and pushes the result to
 * the sun light, render settings, skybox colour and camera far clip. PrepareWeather reschedules
 * itself to toggle precipitation at random, OnEffectChanged switches between rain and snow and
 * tracks whether the player is outside, and RainCallback tells listeners of each change.
 */
using System;
using UnityEngine;

public class IWClimate : MonoBehaviour {
	public Light SunLight;
	public Camera MainCam;
	public float SunriseTime = 0.25f;
	public float SunsetTime = 0.75f;
	public bool CanRain = true;
	public float RainTransitionTime = 5f;
	public float DayLength = 1200f;
	public float DaySpeed = 1f;
	public float StartTime = 0.25f;
	public float RainProbability = 0.2f;
	public IWClimateData[] DayClimate;
	public IWClimateData RainData;
	public IWClimateData SnowData;
	/// <summary>
	/// Fraction of a day from 0 to 1, copied from _time after every step.
	/// </summary>
	public float TimeOfDay;
	public MaterialMap[] NightMatMaps;
	public MaterialMap[] SnowMatMaps;
	/// <summary>
	/// Receives the interpolated climate on every tick and is reused rather than reallocated.
	/// </summary>
	private IWClimateData _current = new IWClimateData();
	private bool _isOutside = true;
	/// <summary>
	/// Index 0 is the snow particle system and index 1 the rain one; Start fills both from
	/// IWEffectManager's first two effects.
	/// </summary>
	private ParticleSystem[] Effects = new ParticleSystem[2];
	private float[] _effectEmissionRate = new float[2];
	
	private static IWClimate __inst;
	
	public static IWClimate Instance
	{
		get
		{
			return __inst;
		}
	}
	
	public bool Night {
		get {
			// Night is the wrap-around band from 0.8 through midnight to 0.2. For example, 0.9 and
			// 0.1 count as night and 0.5 does not.
			return this.TimeOfDay >= 0.8f || this.TimeOfDay <= 0.2f;
		}
	}
	
	public bool Snow {
		get {
			return this._issnow;
		}
	}
	
	public bool Outside {
		get {
			return this._isOutside;
		}
	}
	
	private Material _sky;
	private float _dayStartTime;
	private float _time;
	private IWClimateData _from;
	private IWClimateData _to;
	private bool _israining;
	private bool _issnow;
	private vp_Timer _rainTimer;
	private vp_Timer _timeTimer;
	/// <summary>
	/// Time.time at which a weather fade began, or 0 once the fade has finished.
	/// </summary>
	private float _rainTransition;
	/// <summary>
	/// Snapshot of _current taken when a fade starts; the fade blends away from it or back toward
	/// it.
	/// </summary>
	private IWClimateData _transitionData = new IWClimateData();
	private SSTools.CallbackArg _onRainStateChanged;
	/// <summary>
	/// The night state last applied to the materials, so they are swapped only when Night changes.
	/// </summary>
	private bool _night;
	private IWClimateData _activeWeatherData;
	/// <summary>
	/// Scale from 0 to 1 applied to the emission rates saved in Start.
	/// </summary>
	private float _rateMultiplier;
	/// <summary>
	/// This stays null, so each Interpolate call that passes it allocates a new result object.
	/// </summary>
	private IWClimateData _tempData;

	public SSTools.CallbackArg RainCallback {
		get { return this._onRainStateChanged; }
		set { this._onRainStateChanged = value; }
	}

	void Awake() {
		__inst = this;
		// Links each keyframe to its neighbour and then closes the ring, so Next and Prev are set
		// on every entry. With a single entry, it is its own Next and Prev. An empty DayClimate
		// throws at the last-index access.
		for(int i = 1; i < DayClimate.Length; i++) {
			IWClimateData next = DayClimate[i];
			DayClimate[i - 1].Next = next;
			next.Prev = DayClimate[i - 1];
		}
		DayClimate[DayClimate.Length - 1].Next = DayClimate[0];
		DayClimate[0].Prev = DayClimate[DayClimate.Length - 1];
		this._sky = RenderSettings.skybox;
		// Runs before Start while not raining, so SetClimate sets _from and _to without touching
		// the particle systems, which are still unset.
		this.SetTime(this.StartTime);
	}

	void Start () {

		IWEffectManager.Instance.SetCallback(OnEffectChanged);

		this.Effects[0] = IWEffectManager.Instance.Effects[0].GetComponent<ParticleSystem>();
		this.Effects[1] = IWEffectManager.Instance.Effects[1].GetComponent<ParticleSystem>();
		
		// Saves the authored emission rates as the full-strength values that _rateMultiplier
		// scales.
		this._effectEmissionRate[0] = Effects[0].emission.rateOverTime.constant;
		this._effectEmissionRate[1] = Effects[1].emission.rateOverTime.constant;
		
		if(this.CanRain) {
			// The first weather roll comes 45 to 75 seconds after Start.
			this._rainTimer = vp_Timer.In(45f + UnityEngine.Random.Range(0f, 30f), this.PrepareWeather, 1, 0);
		}
		this._timeTimer = vp_Timer.In(1f, this.OnTime, 1, 0);

	}

	private void OnTime() {
		// A DayLength of 100000 or more freezes the clock, but SetClimate still runs on every
		// tick.
		if(DayLength < 100000f) {
			// Each one-second tick adds 1/DayLength of a day, so the default 1200 gives a
			// 20-minute day. DaySpeed scales only daytime ticks; for example, DaySpeed 2 adds
			// 2/1200 per daytime tick.
			float inc = 1f/DayLength;
			if(!Night) {
				inc *= this.DaySpeed;
			}
			_time += inc;

			// When _to lies after _from, the pair advances once _time passes _to. When the pair
			// wraps past midnight, it waits until _time passes 1 and then moves _time back by a
			// whole day. Either way the pair steps at most once per tick.
			if(_from.time < _to.time) {
				if(_time > _to.time) {
					_from = _to;
					_to = _to.Next;
					Debug.Log(_from.ToString() + " - " + _to.ToString());
				}
			} else {
				if(_time > 1f) {
					_time -= 1f;
					_from = _to;
					_to = _to.Next;
					Debug.Log(_from.ToString() + " - " + _to.ToString());
				}
			}
			this.TimeOfDay = this._time;
			
			if(Night && !_night) {
				this._night = true;
				this.UpdateNightMaterials(true);
			}
			if(!Night && _night) {
				this._night = false;
				this.UpdateNightMaterials(false);
			}
		}
		this.SetClimate(_from, _to);
		this._timeTimer = vp_Timer.In(1f, this.OnTime, 1, 0);
	}

	private void SetClimate(IWClimateData from, IWClimateData to) {
		float t = 1f;
		// t is the fraction of the way from _from to _to, measured against 1 instead of to.time
		// for a pair that wraps. For example, from 0.25 to 0.75 at _time 0.5 gives t = 0.5.
		t = to.time > from.time ? (_time - from.time) / (to.time - from.time) : (_time - from.time) / (1 - from.time);
		this.Interpolate(from, to, t, _current);
		
		// express is the same object as _current, so the weather blending below, which writes into
		// _current, is what gets applied at the end.
		IWClimateData express = this._current;
		if(_israining) {
			// During a fade-in, t climbs from 0 to 1 over RainTransitionTime and is then halved,
			// so the preset is mixed in at most halfway. For example, 2.5 s into a 5 s fade gives
			// t = 0.25 and a rate multiplier of 0.5.
			if(this._rainTransition > 0) {
				t = (Time.time - this._rainTransition) / this.RainTransitionTime;
				if(t > 1) {
					this._rainTransition = 0;
					t = 1;
				}
				t /= 2f;
			} else {
				t = 0.5f;
			}
			this._rateMultiplier = t * 2f;
			Vector3 sunAngle = this._current.SunAngle;
			// First mixes the day climate toward the weather preset by t, then moves from the
			// switch-time snapshot toward that mix by 2t. The change therefore starts from what
			// was on screen, while the sun angle stays with the day cycle.
			IWClimateData tmpdata = this.Interpolate(this._current, this._activeWeatherData, t, this._tempData);
			this.Interpolate(this._transitionData, tmpdata, t * 2f, this._current);
			this._current.SunAngle = sunAngle;
			
			if(this._issnow) {
				ParticleSystem.EmissionModule em = this.Effects[0].emission;
				ParticleSystem.MinMaxCurve emcurve = em.rateOverTime;
				emcurve.constant = this._rateMultiplier * this._effectEmissionRate[0];
				em.rateOverTime = emcurve;
			} else {
				ParticleSystem.EmissionModule em = this.Effects[1].emission;
				ParticleSystem.MinMaxCurve emcurve = em.rateOverTime;
				emcurve.constant = this._rateMultiplier * this._effectEmissionRate[1];
				em.rateOverTime = emcurve;
			}
			if(this._issnow) {
				// The active particle system plays only while the multiplier is above 0.1 and
				// stops once it falls to 0.1 or below.
				if(this._rateMultiplier > 0.1f) {
						if(!this.Effects[0].isPlaying) {
						this.Effects[0].Play();
					}
				} else {
						if(this.Effects[0].isPlaying) {
						this.Effects[0].Stop();
					}
				}
			} else {
				if(this._rateMultiplier > 0.1f) {
						if(!this.Effects[1].isPlaying) {
						this.Effects[1].Play();
					}
				} else {
						if(this.Effects[1].isPlaying) {
						this.Effects[1].Stop();
					}
				}
			}
		} else {
			if(this._rainTransition > 0) {
				// The fade-out mirrors the fade-in: t falls from 1 to 0, and at 0 _rainTransition
				// is cleared and no weather is blended at all.
				t = 1f - (Time.time - this._rainTransition) / this.RainTransitionTime;
				if(t < 0) {
					this._rainTransition = 0;
					t = 0;
				}
				t /= 2f;
				this._rateMultiplier = t * 2f;
				Vector3 sunAngle = this._current.SunAngle;
				IWClimateData tmpdata = this.Interpolate(this._current, this._activeWeatherData, t, this._tempData);
				// The blend runs from the weather mix toward the snapshot. At the start of the
				// fade (2t = 1) the snapshot shows, and at the end the plain day climate shows.
				this.Interpolate(tmpdata, this._transitionData, t * 2f, this._current);
				this._current.SunAngle = sunAngle;
			
				if(this._issnow) {
					ParticleSystem.EmissionModule em = this.Effects[0].emission;
					ParticleSystem.MinMaxCurve emcurve = em.rateOverTime;
					emcurve.constant = this._rateMultiplier * this._effectEmissionRate[0];
					em.rateOverTime = emcurve;
				} else {
					ParticleSystem.EmissionModule em = this.Effects[1].emission;
					ParticleSystem.MinMaxCurve emcurve = em.rateOverTime;
					emcurve.constant = this._rateMultiplier * this._effectEmissionRate[1];
					em.rateOverTime = emcurve;
				}
				if(this._issnow) {
					if(this._rateMultiplier > 0.1f) {
						if(!this.Effects[0].isPlaying) {
							this.Effects[0].Play();
						}
					} else {
						if(this.Effects[0].isPlaying) {
							this.Effects[0].Stop();
						}
					}
				} else {
					if(this._rateMultiplier > 0.1f) {
						if(!this.Effects[1].isPlaying) {
							this.Effects[1].Play();
						}
					} else {
						if(this.Effects[1].isPlaying) {
							this.Effects[1].Stop();
						}
					}
				}

			}
		}
		// Below an intensity of 0.05 the sun light is switched off.
		if(express.SunIntensity > 0.05f) {
			this.SunLight.intensity = express.SunIntensity;
			this.SunLight.color = express.SunColor;
			this.SunLight.transform.rotation = Quaternion.Euler(express.SunAngle);
			this.SunLight.enabled = true;
		} else {
			this.SunLight.enabled = false;
		}
		RenderSettings.ambientLight = express.AmbientColor;
		RenderSettings.fogColor = express.FogColor;
		RenderSettings.fogStartDistance = express.FogStart;
		RenderSettings.fogEndDistance = express.FogEnd;
		// _sky is the skybox material taken in Awake; its _Color is set back to white in OnDestroy
		// and on quit.
		if(this._sky) {
			this._sky.SetColor("_Color", express.SkyColor);
		}
		
		MainCam.farClipPlane = express.CameraFarClip;
	}

	/// <summary>
	/// Blends every climate field except name and time, writing into res when one is given and
	/// returning a new object otherwise. Sun angles are blended as quaternions rather than as
	/// separate Euler components.
	/// </summary>
	private IWClimateData Interpolate(IWClimateData from, IWClimateData to, float t, IWClimateData res = null) {
		if(res == null) {
			res = new IWClimateData();
		}
		res.AmbientColor = Color.Lerp(from.AmbientColor, to.AmbientColor, t);
		res.FogColor = Color.Lerp(from.FogColor, to.FogColor, t);
		res.FogStart = Mathf.Lerp(from.FogStart, to.FogStart, t);
		res.FogEnd = Mathf.Lerp(from.FogEnd, to.FogEnd, t);
		res.SkyColor = Color.Lerp(from.SkyColor, to.SkyColor, t);
		res.SunIntensity = Mathf.Lerp(from.SunIntensity, to.SunIntensity, t);
		res.SunAngle = Quaternion.Lerp(Quaternion.Euler(from.SunAngle), Quaternion.Euler(to.SunAngle), t).eulerAngles;
		res.SunColor = Color.Lerp(from.SunColor, to.SunColor, t);
		res.CameraFarClip = Mathf.Lerp(from.CameraFarClip, to.CameraFarClip, t);
		return res;
	}
	
	/// <summary>
	/// Jumps the clock to t and finds the keyframe nearest in time. If t is at or after that
	/// keyframe it becomes _from, otherwise it becomes _to. For example, with keyframes at 0.25 and
	/// 0.75, t = 0.3 picks 0.25→0.75. The distance ignores wrap-around, so 0.95 counts as far from
	/// 0.0.
	/// </summary>
	public void SetTime(float t) {
		this._time = t;
		IWClimateData t1 = null;
		float dif = float.MaxValue;
		for(int i = 0; i < DayClimate.Length; i++) {
			IWClimateData c = DayClimate[i];
			if(dif > Mathf.Abs(c.time - t)) {
				dif = Mathf.Abs(c.time - t);
				t1 = c;
			}
		}
		if(t >= t1.time) {
			this._from = t1;
			this._to = t1.Next;
		} else {
			this._to = t1;
			this._from = t1.Prev;
		}

		this.TimeOfDay = this._time;
		
		if(Night && !_night) {
			this._night = true;
			this.UpdateNightMaterials(true);
		}
		if(!Night && _night) {
			this._night = false;
			this.UpdateNightMaterials(false);
		}
		
		this.SetClimate(_from, _to);
	}

	/// <summary>
	/// Toggles precipitation at once and restarts the fade from the current look, picking the
	/// preset by the snow flag. Emission uses the previous multiplier until SetClimate recomputes
	/// it.
	/// </summary>
	public void SwitchRain() {
		this._israining = !this._israining;
		this._rainTransition = Time.time;
		this._activeWeatherData = !this._issnow ? RainData : SnowData;
		this._transitionData.Set(_current);

		ParticleSystem.EmissionModule em = this.Effects[0].emission;
		ParticleSystem.MinMaxCurve emcurve = em.rateOverTime;
		emcurve.constant = this._rateMultiplier * this._effectEmissionRate[0];
		em.rateOverTime = emcurve;
		
		em = this.Effects[1].emission;
		emcurve = em.rateOverTime;
		emcurve.constant = this._rateMultiplier * this._effectEmissionRate[1];
		em.rateOverTime = emcurve;

		if(this._onRainStateChanged != null) {
			// Listeners receive {rain visible, outside}; while snowing, the first value is false.
			this._onRainStateChanged(new object[] { this._israining && !this._issnow, this._isOutside });
		}
	}

	private void PrepareWeather() {
		if(!this.CanRain) {
			return;
		}
		// Stopping is twice as likely as starting. With the default 0.2, a dry spell ends with a
		// 20% chance per roll and rain with a 40% chance.
		bool swtch = UnityEngine.Random.Range(0f, 1f) < (this._israining ? RainProbability * 2 : RainProbability);
		if(swtch) {
			//Switch rain
			if(this._israining) {
				this._israining = false;
			} else {
				this._israining = true;
				if(this._issnow) {
					this._activeWeatherData = SnowData;
				} else {
					this._activeWeatherData = RainData;
				}
			}

			if(this._onRainStateChanged != null) {
				this._onRainStateChanged(new object[] { this._israining && !this._issnow, this._isOutside });
			}

			ParticleSystem.EmissionModule em = this.Effects[0].emission;
			ParticleSystem.MinMaxCurve emcurve = em.rateOverTime;
			emcurve.constant = this._rateMultiplier * this._effectEmissionRate[0];
			em.rateOverTime = emcurve;
			
			em = this.Effects[1].emission;
			emcurve = em.rateOverTime;
			emcurve.constant = this._rateMultiplier * this._effectEmissionRate[1];
			em.rateOverTime = emcurve;


			this._rainTransition = Time.time;
			this._transitionData.Set(_current);
		}
		// The next roll comes 45 to 75 s later after no change, or 60 to 90 s later after a
		// change.
		this._rainTimer = vp_Timer.In((!swtch ? 45f : 60f) + UnityEngine.Random.Range(0f, 30f), this.PrepareWeather, 1, 0);
	}
	
	/// <summary>
	/// Expects object[] {int effect number, bool active}. Effect 2 means snow and any other number
	/// means rain. active is stored as being outside and shows or hides both particle objects.
	/// </summary>
	public void OnEffectChanged(object arg) {
		object[] args = arg as object[];
		int effectNumber = (int)args[0];
		bool active = (bool)args[1];
		this._isOutside = active;
		IWEffectManager.Instance.Effects[1].SetActive(_isOutside);
		IWEffectManager.Instance.Effects[0].SetActive(_isOutside);
		
		bool snow = effectNumber == 2;
		
		if(snow != this._issnow) {
			// While precipitating, a fresh fade starts from the current look toward the other
			// preset.
			if(_israining) {
				this._rainTransition = Time.time;
				this._transitionData.Set(_current);
			}
			// SetClimate drives only the current weather's particles, so the old ones stop here.
			this.Effects[this._issnow ? 0 : 1].Stop();
			this._issnow = snow;
			this._activeWeatherData = this._issnow ? this.SnowData : this.RainData;
			this.SetSnowWeather(this._issnow);
		}
		if(this._onRainStateChanged != null) {
			this._onRainStateChanged(new object[] { this._israining && !this._issnow, this._isOutside });
		}
	}

	private void OnDestroy() {
		if(this._rainTimer != null) {
			this._rainTimer.Cancel();
			this._rainTimer = null;
		}
		if(this._timeTimer != null) {
			this._timeTimer.Cancel();
			this._timeTimer = null;
		}
		if(this._night) {
			this.UpdateNightMaterials(false);
		}
		if(this._issnow) {
			this.SetSnowWeather(false);
		}
		if(_sky) {
			_sky.SetColor("_Color", Color.white);
		}
	}

	private void OnApplicationQuit() {
		if(this._sky != null) {
			this._sky.SetColor("_Color", Color.white);
		}
	}

	/// <summary>
	/// Copies the shader and properties of each map's Active material (night) or Inactive material
	/// onto its Target, so every renderer sharing that target changes together.
	/// </summary>
	private void UpdateNightMaterials(bool night) {
		if(NightMatMaps == null || NightMatMaps.Length == 0) {
			return;
		}
		foreach(MaterialMap mm in NightMatMaps) {
			Material m = mm.Target;
			Material src = night ? mm.Active : mm.Inactive;
			m.shader = src.shader;
			m.CopyPropertiesFromMaterial(src);
		}
	}
	private void SetSnowWeather(bool snow) {
		if(SnowMatMaps == null || SnowMatMaps.Length == 0) {
			return;
		}
		foreach(MaterialMap mm in this.SnowMatMaps) {
			Material m = mm.Target;
			Material src = snow ? mm.Active : mm.Inactive;
			m.shader = src.shader;
			m.CopyPropertiesFromMaterial(src);
		}
	}
	
	/// <summary>
	/// Sets the snow and outside flags directly, with no fade, callback or particle change; only
	/// the snow materials are updated.
	/// </summary>
	public void SetState(bool snow, bool outside) {
		this._isOutside = outside;
		this._issnow = snow;
		this.SetSnowWeather(this._issnow);
	}
	
	/// <summary>
	/// For each map whose Target matches a swap's Base, the first matching Override becomes the
	/// Inactive material used when night or snow is off.
	/// </summary>
	public void UpdateMaterials(IWMaterialSwap[] Swap) {
		if(NightMatMaps != null && NightMatMaps.Length != 0) {
			foreach(MaterialMap mm in NightMatMaps) {
				foreach(IWMaterialSwap sw in Swap) {
					if(mm.Target == sw.Base) {
						mm.Inactive = sw.Override;
						break;
					}
				}
			}
		}
		if(SnowMatMaps != null && SnowMatMaps.Length != 0) {
			foreach(MaterialMap mm in SnowMatMaps) {
				foreach(IWMaterialSwap sw in Swap) {
					if(mm.Target == sw.Base) {
						mm.Inactive = sw.Override;
						break;
					}
				}
			}
		}
		// The level's swap has just been copied over the targets, so the night and snow looks go
		// back on.
		if(this._night) {
			this.UpdateNightMaterials(true);
		}
		if(this._issnow) {
			this.SetSnowWeather(this._issnow);
		}
	}
	
	/// <summary>
	/// Cancels the tick timer, so the clock and climate stop updating until Resume.
	/// </summary>
	public void Pause() {
		if(this._timeTimer != null) {
			this._timeTimer.Cancel();
			this._timeTimer = null;
		}
	}
	
	public void Resume() {
		// Calls OnTime at once, which steps the clock, applies the climate and schedules the next
		// tick. A second call while running does nothing because the timer is already set.
		if(this._timeTimer == null) {
			OnTime();
		}
	}
}
