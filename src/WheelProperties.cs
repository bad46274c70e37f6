/*
 * Describes one wheel option. Owned reads and writes ownership through LocalPlayer, fetching it on
 * first use; ID 0 always counts as owned.
 */
using UnityEngine;

public class WheelProperties : MonoBehaviour {
	public string Name;
	public string IAPId;
	public int Price;
	public int ID = -1;

	public Mesh FrontMesh;
	public Mesh RearMesh;

	public Material SecondMaterial;

	private LocalPlayer _local;

	public int UnlockValue {
		get {
			return 0;
		}
	}

	public bool Owned {
		get {
			if (_local == null) {
				_local = LocalPlayer.Instance();
			}

			return ID == 0 || _local.IsItem(ID);
		}
		set {
			if (_local == null) {
				_local = LocalPlayer.Instance();
			}

			// IDs of zero or below are never added or removed.
			if (ID > 0) {
				if (value) {
					_local.AddItem(ID);
				}
				else {
					_local.RemoveItem(ID);
				}
			}
		}
	}
}
