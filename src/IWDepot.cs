/*
 * A depot asset that checks once a second whether the player stands over ground tagged
 * DepotGround, and rebuilds the scene when that or the door state changes. Entering with the door
 * shut hides the neighbouring cells and the cell's other assets, stores the time of day and
 * freezes the climate at midday. Leaving, or opening the door, restores the time and the
 * always-drawn assets. Each update also tells the climate whether the player is outside and sets
 * the depot audio.
 */
using UnityEngine;

public class IWDepot : IWAsset {

	public Animator Door;
	public GameObject[] InternalObjects;
	public GameObject[] OutsideObjects;
	public NumberDisplay AmountDisplay;
	public NumberDisplay FundsDisplay;
	public DepotConfigurator DepConf;
	public LayerMask GroundLayer;
	public AudioSource DoorAudio;

	private float _time;
	private bool _vehicleInside;
	/// <summary>
	/// Values of 1000 or more mean no time of day is stored; 1001 is the empty marker.
	/// </summary>
	private float _prevClimateTime = 1001f;
	private bool _doorOpen;

	public void OperateDoor(bool open) {
		this.Door.SetBool("Open", open);
		this._doorOpen = open;
		this.DoorAudio.volume = LocalPlayer.Instance().SoundFxVolume;
		this.DoorAudio.Play();
		this.UpdateVehicleState();
	}

	protected void Update() {
		if(Time.time > this._time) {
			// Limits the raycast check to once per second.
			this._time = Time.time + 1f;
			
			IWPlayer player = IWPlayer.Instance;

			bool inside = false;
			// Casts straight down from the player and looks only at collider tags, so hits on any
			// other collider change nothing.
			foreach(UnityEngine.RaycastHit h in Physics.RaycastAll(player.Transf.position, Vector3.down)) {
				if(h.collider.tag == "DepotGround") {
					inside = true;
					break;
				}
			}
			
			if(this._vehicleInside != inside) {
				this._vehicleInside = inside;
				UpdateVehicleState();
			}
		}
	}

	public override void DeSerializeCustom(object custom) {
		this._prevClimateTime = 1001f;
		
		this.UpdateVehicleState();
	}
	
	private void UpdateVehicleState() {
		foreach(GameObject o in InternalObjects) {
			// Interior objects show when the vehicle is inside or the door is open, while exterior
			// objects depend only on being inside.
			o.SetActive(this._vehicleInside || this._doorOpen);
		}
		foreach(GameObject o in OutsideObjects) {
			o.SetActive(!this._vehicleInside);
		}
		
		if(this._vehicleInside || this._doorOpen) {
			DepConf.SetProperties((GameManager.Instance() as IWGameManager).GameData.DepotMods);
		}
		
		if(this._vehicleInside && !this._doorOpen) {
			//entering depot
			IWCell cell = this.GetComponentInParent<IWCell>();
			if(cell != null) {
				cell.enabled = false;
				IWManager.Instance.HideDirectionArrows();
				if(cell.West != null) {
					IWManager.Instance.ReleaseCell(cell.West);
				}
				if(cell.East != null) {
					IWManager.Instance.ReleaseCell(cell.East);
				}
				if(cell.North != null) {
					IWManager.Instance.ReleaseCell(cell.North);
				}
				if(cell.South != null) {
					IWManager.Instance.ReleaseCell(cell.South);
				}

				foreach(IWAsset a in cell.Assets) {
					if(a != this) {
						a.Show(false);
					}
				}
			}
			this._prevClimateTime = IWClimate.Instance.TimeOfDay;
			IWClimate.Instance.Pause();
			// 0.5 is midday on the climate clock, so the interior gets the midday climate whatever
			// the outside time is.
			IWClimate.Instance.SetTime(0.5f);
		} else {
			if(this._prevClimateTime < 1000f) {
				IWClimate.Instance.SetTime(this._prevClimateTime);
				IWClimate.Instance.Resume();
				this._prevClimateTime = 1001f;
			}
			IWCell cell = this.GetComponentInParent<IWCell>();
			if(cell != null) {
				cell.enabled = true;
				foreach(IWAsset a in cell.Assets) {
					// Only assets drawn at distance Always are shown again here; the others stay
					// hidden.
					if(a != this && a.DrawDistance == IWDrawDistance.Always) {
						a.Show(true);
					}
				}
			}
		}
		// Effect number 0 is not 2, so this call also switches the climate out of snow mode if it
		// was snowing.
		IWClimate.Instance.OnEffectChanged(new object[] {0, !this._vehicleInside});
		DepConf.PlayAudio(this._vehicleInside);
		
		if(this._vehicleInside) {
			DepConf.SetSoundVolume(LocalPlayer.Instance().SoundFxVolume);
		} else {
			DepConf.SetSoundVolume(0f);
		}
	}
}
