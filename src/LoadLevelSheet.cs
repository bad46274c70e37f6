/*
 * When the fade-in starts, the menu music fades out over one second and the depot sound is muted;
 * when it completes, the Levelloader scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLevelSheet : MenuSheet
{
	public TweenVolume MenuVolume;

	public DepotConfigurator DepConf;

	public override void OnFadeInCompleted()
	{
		base.OnFadeInCompleted();
		SceneManager.LoadScene("Levelloader");
	}

	public override void OnFadeInStarted()
	{
		base.OnFadeInStarted();
		this.MenuVolume.duration = 1f;
		this.MenuVolume.PlayReverse();
		this.DepConf.SetSoundVolume(0f);
	}
}
