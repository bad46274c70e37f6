/*
 * Options menu sheet that loads the stored settings into sliders and toggles, then writes changes
 * back to the _local settings object inherited from MenuSheet. Music and effect volumes apply at
 * once. Input mode, quality, gearbox and traffic changes show a notification taken from the
 * toggle's Tag or a fixed text. Leaving the sheet through OnPrevButton applies a changed quality
 * level, records the music volume on the menu audio tween and saves the settings. It also turns
 * the camera after a delay.
 */
using UnityEngine;
using System.Collections;

public class OptionsSheet : MenuSheet
{
	public Camera cam;
	public UISlider Music;
	public UISlider SoundFx;
	public UIToggle[] PlayerInput;
	public UIToggle[] Quality;
	public UIToggle[] Gearbox;
	public UIToggle Traffic;
	public GameObject Development;
	public Color SelectedColor;
	public Color DeSelectedColor;
	public DepotConfigurator DepConf;

	bool _changed;
	AudioSource _menuAudio;
	Quality _quality;

	protected override void Start ()
	{
		base.Start ();
		Development.SetActive(Globals.Beta);
	}

	protected override void Update ()
	{
		base.Update();
	}

	public override void ActivateSheet ()
	{
		base.ActivateSheet ();
		Music.value = _local.MusicVolume;
		SoundFx.value = _local.SoundFxVolume;
		// Toggle arrays are indexed by the enums' integer values. Checking one toggle raises the
		// change handlers below, which also recolour it.
		PlayerInput[(int)_local.InputMode].value = true;
		Quality[(int)_local.GameQuality].value = true;
		if(_local.Gearbox == GearboxType.eNone)
		{
			// eNone has no toggle of its own and is shown on the first gearbox toggle.
			Gearbox[0].value = true;
		}
		else
		{
			Gearbox[(int)_local.Gearbox].value = true;
		}
		
		_quality = _local.GameQuality;
		// The toggle is inverted: checked means traffic is off.
		Traffic.value = !_local.Traffic;
	}

	public override void OnPrevButton ()
	{
		base.OnPrevButton();


        StartCoroutine(SetCameraRotationAfterDelay());


		if(_changed)
		{
			if(_quality != _local.GameQuality)
			{
				// Quality.eLow maps to quality level 0 and every other quality to level 1. It is
				// applied only when the value differs from the one read when the sheet opened.
				int quality = (_local.GameQuality == global::Quality.eLow) ? 0 : 1;
				QualitySettings.SetQualityLevel(quality, true);
			}

			TweenVolume mus = GetMenuAudio().GetComponent<TweenVolume>();
			if(mus)
			{
				// Updating the tween's start volume keeps a later volume tween from going back to
				// the old level.
				mus.from = _local.MusicVolume;
			}
			_local.Save(_data);
		}
	}

	public void OnMusicVolumeChanged()
	{
		// Events raised while the sheet is not visible are ignored and mark nothing as changed.
		if(_sheetVisible)
		{
			_changed = true;
			_local.MusicVolume = UIProgressBar.current.value;
			GetMenuAudio().volume = _local.MusicVolume;
		}
	}

	public void OnSoundFXVolumeChanged()
	{
		if(_sheetVisible)
		{
			_changed = true;
			_local.SoundFxVolume = UIProgressBar.current.value;
			DepConf.SetSoundVolume(_local.SoundFxVolume);
		}
	}

	public void OnPlayerInputChanged()
	{
		if(_sheetVisible)
		{
			UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = UIToggle.current.value ? 
				SelectedColor :
				DeSelectedColor;
			
			// A radio group also reports the toggle being unchecked; only the checked one updates
			// the setting and shows the notification.
			if(UIToggle.current.value)
			{
				Tag tag = UIToggle.current.GetComponent<Tag>();
				_local.InputMode = (InputMode)tag.IntValue;
				_manager.Notification.Add(tag.StringValue, false);
				_changed = true;
			}
		}
	}

	public void OnGameQualityChanged()
	{
		if(_sheetVisible)
		{
			UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = UIToggle.current.value ? 
				SelectedColor :
				DeSelectedColor;
			
			if(UIToggle.current.value)
			{
				Tag tag = UIToggle.current.GetComponent<Tag>();
				_local.GameQuality = (Quality)tag.IntValue;
				_manager.Notification.Add(tag.StringValue, false);
				_changed = true;
			}
		}
	}

	public void OnGearboxChanged()
	{
		if(_sheetVisible)
		{
			UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = UIToggle.current.value ? 
				SelectedColor :
				DeSelectedColor;
			
			if(UIToggle.current.value)
			{
				Tag tag = UIToggle.current.GetComponent<Tag>();
				_local.Gearbox = (GearboxType)tag.IntValue;
				_manager.Notification.Add(tag.StringValue, false);
				_changed = true;
			}
		}
	}

	AudioSource GetMenuAudio()
	{
		if(_menuAudio == null)
		{
			// Looked up by object name once and cached; later calls reuse the stored AudioSource.
			_menuAudio = GameObject.Find("_GameManager_").GetComponent<AudioSource>();
		}
		return _menuAudio;
	}

	public void OnTrafficChanged()
	{
		if(_sheetVisible)
		{
			UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = UIToggle.current.value ? 
				SelectedColor :
				DeSelectedColor;
			_changed = true;
			_local.Traffic = !UIToggle.current.value;
			
			if(_local.Traffic)
			{
				_manager.Notification.Add("Traffic 'On'", false);
			}
			else
			{
				_manager.Notification.Add("Traffic 'Off'", false);
			}
		}
	}

	public void ResetiOSAchievements()
	{
	}

    private IEnumerator SetCameraRotationAfterDelay()
    {
        // Runs after leaving the sheet and sets the camera to a yaw of -122 degrees after 1.7
        // seconds.
        yield return new WaitForSeconds(1.7f);

         cam.transform.rotation = Quaternion.Euler(new Vector3(0, -122, 0));

         Debug.Log("协程已经执行");
    }
}
