/*
 * Settings sheet for steering sensitivity, day/night, rain, shadow and mirror modes, and for
 * deleting the cloud save. Opening the sheet loads the values from _local into the controls. Each
 * mode button cycles its value, updates its icon, posts a notification and marks the sheet
 * changed. Leaving the sheet applies the shadow mode to MainLight and saves _local only when
 * something changed. Deleting asks for confirmation, opens the cloud file to get its metadata,
 * deletes it and the local "save" preference, then moves to the exit sheet.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using static SSTools;

public class AdvOptionsSheet : MenuSheet
{
    public UISlider SteeringSensitivity;
    public UILabel SensitivityLbl;
    public UIButton DayNightBtn;
	public UIButton RainBtn;
    public UIButton ShadowsBtn;
    public UIButton MirrorsBtn;
    public Light MainLight;
    public ExitGameSheet ExitGame;
    public GameObject DeleteCloudSave;

    /// <summary>
    /// Set by any edit and checked in OnPrevButton, so closing the sheet without edits skips the
    /// save.
    /// </summary>
    private bool _changed;

    public override void OnFadeInStarted()
    {
        base.OnFadeInStarted();
        // Sensitivity is stored at twice the slider position; for example, SSensitivity 1.5 puts
        // the slider at 0.75 and the label shows 150 percent.
        SteeringSensitivity.value = _local.SSensitivity / 2.0f;
        SensitivityLbl.text = (_local.SSensitivity * 100.0f).ToString("N") + "%";
        SetDayNightIcon(_local.DayNightType);
        SetRainIcon(_local.RainMode);
        SetShadowIcon(_local.ShadowMode);
        SetMirrorIcon(_local.MirrorMode);
        // The delete button is visible only when _local.Services is set, and the confirmed delete
        // action checks the same flag again.
        DeleteCloudSave.SetActive(_local.Services);
        _changed = false;
    }
        
    public void OnSensitivityChanged()
    {
        float value = UIProgressBar.current.value;
        // Multiplying the slider by 200 gives the same figure as SSensitivity times 100, because
        // SSensitivity is the slider value times 2.
        SensitivityLbl.text = (value * 200.0f).ToString("N") + "%";
        _local.SSensitivity = value * 2.0f;
        _changed = true;
    }

    public override void OnPrevButton()
    {
        // Shadows are applied to the light only here, so a shadow change takes effect when the
        // sheet is left.
        if (_changed)
        {
            MainLight.shadows = _local.IsShadows() ? LightShadows.Soft : LightShadows.None;
            _local.Save(_data);
        }

        base.OnPrevButton();
    }

    // Changes day/night time type
    public void OnDayNightButton()
    {
        _changed = true;
        _local.DayNightType++;
        // The value cycles 0, 1, 2, 0, matching the three icons and the three notifications below.
        _local.DayNightType %= 3;
        SetDayNightIcon(_local.DayNightType);

        if (_local.DayNightType == 0)
            _manager.Notification.Add("Dynamic day/night cycle", true);
        else if (_local.DayNightType == 1)
            _manager.Notification.Add("Always day", true);
        else if (_local.DayNightType == 2)
            _manager.Notification.Add("Always night", true);
    }

	// Changes rain mode
	public void OnRainButton()
	{
		_changed = true;
		_local.RainMode++;
		// Rain has only two modes, so each press toggles between 0 and 1.
		_local.RainMode %= 2;
		SetRainIcon(_local.RainMode);

		if (_local.RainMode == 0)
			_manager.Notification.Add("Dynamic rain & snow", true);
        else if (_local.RainMode == 1)
            _manager.Notification.Add("No rain & no snow", true);
    }


    private void SetDayNightIcon(int type)
    {
        // A value outside 0 to 2 matches no case and leaves the current sprite in place; the other
        // icon setters behave the same way.
        switch (type)
        {
            case 0:
                DayNightBtn.normalSprite = "Time_Auto";
                break;

            case 1:
                DayNightBtn.normalSprite = "Time_Day";
                break;

            case 2:
                DayNightBtn.normalSprite = "Time_Night";
                break;
        }
    }

	private void SetRainIcon(int type)
	{
		switch (type)
		{
		    case 0:
			    RainBtn.normalSprite = "Rain_Button";
			    break;

            case 1:
                RainBtn.normalSprite = "Clouds_Button";
                break;
        }
	}

    private void SetShadowIcon(int type)
    {
        switch (type)
        {
            case 0:
                ShadowsBtn.normalSprite = "Default_Shadows";
                break;

            case 1:
                ShadowsBtn.normalSprite = "Shadows_On";
                break;

            case 2:
                ShadowsBtn.normalSprite = "Shadows_Off";
                break;
        }
    }

    private void SetMirrorIcon(int type)
    {
        switch (type)
        {
            case 0:
                MirrorsBtn.normalSprite = "Default_Mirrors";
                break;

            case 1:
                MirrorsBtn.normalSprite = "Mirrors_On";
                break;

            case 2:
                MirrorsBtn.normalSprite = "Mirrors_Off";
                break;
        }
    }

    public void OnShadowButton()
    {
        _changed = true;
        _local.ShadowMode++;
        _local.ShadowMode %= 3;
        SetShadowIcon(_local.ShadowMode);

        if (_local.ShadowMode == 0)
            _manager.Notification.Add("Default Shadows", false);
        else if (_local.ShadowMode == 1)
            _manager.Notification.Add("Force Shadows On", false);
        else if (_local.ShadowMode == 2)
            _manager.Notification.Add("Force Shadows Off", false);
    }

    public void OnMirrorsButton()
    {
        _changed = true;
        _local.MirrorMode++;
        _local.MirrorMode %= 3;
        SetMirrorIcon(_local.MirrorMode);

        if (_local.MirrorMode == 0)
            _manager.Notification.Add("Default Mirrors", false);
        else if (_local.MirrorMode == 1)
            _manager.Notification.Add("Force Mirrors On", false);
        else if (_local.MirrorMode == 2)
            _manager.Notification.Add("Force Mirrors Off", false);
    }

    // Delete save game
    public void OnDeleteCloudButton()
    {
        // The delete runs only after the player confirms the message.
        MessageManager.Instance.AddMessage("Delete your local and cloud save game?", "Warning", () =>
        {
            if (_local.Services)
                DeleteGameData("EAS.save");
        }, "Delete & Exit game");
    }

    private void DeleteGameData(string filename)
    {
        // Open the file to get the metadata.
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(filename,
            DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
            DeleteSavedGame);
    }

    // Callback for delete save game
    public void DeleteSavedGame(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            PlayGamesPlatform.Instance.SavedGame.Delete(game);
            PlayerPrefs.DeleteKey("save");
            _manager.Notification.Add("Cloud save deleted successfully!", true);
            // Clearing _changed stops a later OnPrevButton on this sheet from saving the settings
            // again.
            _changed = false;
            _manager.ActivateSheet(ExitGame, false, 0f);
        }
        else
        {
            // On failure nothing is deleted, including the local "save" preference.
            _manager.Notification.Add("Unable to delete cloud save!", true);
        }
    }
}
