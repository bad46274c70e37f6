/*
 * Loading-screen component that loads the scene named in Globals.NextLevelName. It shows the async
 * progress as a percentage and as the intensity of a light. Awake arms a half-second timer in
 * _loadStart. Once that time has passed, Update requests the load, clears the name and zeroes the
 * timer, so the request is made once.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class LevelLoader : MonoBehaviour
{
	public UILabel ProgressLabel;

	public string[] HintTexts;

	public UILabel Hint;

	public GameObject FntCache;

	public Light LoadingLight;

	public IWPatient Emergency;

	private AsyncOperation _an;

	private LocalPlayer _local;

	private float _loadStart;

	private void Awake()
	{
		this._local = LocalPlayer.Instance();
		if (this.LoadingLight)
		{
			this.LoadingLight.intensity = 0f;
		}
		// On low quality with a screen at least 1080 lines tall, the resolution drops to 720 lines
		// at the same aspect ratio; e.g. 1920x1080 becomes 1280x720.
		if (this._local.GameQuality == Quality.eLow && Screen.height >= 1080)
		{
			float aspect = (float)Screen.width / (float)Screen.height;
			Screen.SetResolution(Mathf.RoundToInt(720f * aspect), 720, true);
		}
		this._loadStart = Time.time + 0.5f;
		if (this._local.LoadAdOnLevelLoad)
		{
			this._local.LoadAdOnLevelLoad = false;
		}
		this.Emergency.SetPatientMaterials();
		this.Emergency.CreateVehicleColorData();
	}

	private void Start()
	{
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		if (this._loadStart == 0f)
		{
			this._an = SceneManager.LoadSceneAsync(Globals.NextLevelName);
			Globals.NextLevelName = null;
		}
		// HintTexts must not be empty, because the integer Random.Range excludes its upper bound
		// and needs at least one entry.
		this.Hint.text = this.HintTexts[UnityEngine.Random.Range(0, this.HintTexts.Length)];
	}

	private void Update()
	{
		if (this._an != null)
		{
			this.ProgressLabel.text = "Loading... " + Mathf.RoundToInt(this._an.progress * 100f).ToString() + "%";
			if (this.LoadingLight)
			{
				this.LoadingLight.intensity = this._an.progress;
			}
		}
		else
		{
			this.ProgressLabel.text = "Loading... 0%";
		}
		if (this._loadStart > 0f && this._loadStart < Time.time)
		{
			this._an = SceneManager.LoadSceneAsync(Globals.NextLevelName);
			Globals.NextLevelName = null;
			this._loadStart = 0f;
		}
	}

	private void OnDestroy()
	{
	}
}
