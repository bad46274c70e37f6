/*
 * Startup scene: starts billing and Google Play Games sign-in, then loads the menu through the
 * LevelLoader scene once the services report completion and the intro allows it. If the intro ends
 * first, the EAS tween plays as a wait screen until the services finish.
 */
using UnityEngine;


using GooglePlayGames;

using UnityEngine.SceneManagement;
using GooglePlayGames.BasicApi;

public class IntroManager : MonoBehaviour
{
	public TweenAlpha EasTween;

	protected LocalPlayer 	_local;

	protected bool			_canLoadLevel = false;
	protected bool 			_waiting = false;

	public void Awake()
	{
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;

	}
	public void Start()
	{
		_local = LocalPlayer.Instance ();

		if (!_local.SaveGameLoaded && !Globals.BillerReady) {
			IAPManager.Instance.Initialize (_local);
		}

		PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build());

		PlayGamesPlatform.DebugLogEnabled = Globals.Beta;
		PlayGamesPlatform.Activate();

		Social.localUser.Authenticate((bool success) => {

			_local.Services = success;

			Debug.Log("Authenticate "+ success);

			if (success) {
				
				_local.LoadCloudSaveGame ();

				Debug.Log("Authenticated: " + Social.localUser.authenticated + ", ID: " + Social.localUser.id + ", userName: " + Social.localUser.userName + ", State: " + Social.localUser.state);

			} else {
				// On failure nothing is loaded from the cloud, so startup is marked complete right
				// away.
				_local.ServiceInitializeCompleted = true;

			}
		});



	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}

		if (_local.ServiceInitializeCompleted && _canLoadLevel) {
			// Disabled first so the scene load is requested only once.
			this.enabled = false;
			Globals.NextLevelName = "Menu";
			SceneManager.LoadScene("LevelLoader");
		}

		if (_waiting && _local.ServiceInitializeCompleted && !EasTween.enabled) {
			EasTween.PlayReverse ();
		}


	}

	public void OnIntroFinished()
	{
		if (_local.ServiceInitializeCompleted) {
			_canLoadLevel = true;
		}
		else {
			EasTween.PlayForward ();
		}
	}

	public void OnEASFinished()
	{
		// The first call sets _waiting, so Update reverses the tween once the services complete.
		// The second call clears it and lets the level load.
		if (!_waiting) {
			_waiting = true;
		} else {
			_waiting = false;
			_canLoadLevel = true;
		}
	}
}
