using UnityEngine;

/// <summary>
/// Base of the props a map cell places (patients, hospital, fuel station, signs...). IWManager pools
/// them by PrefabId, places them from IWAssetData, hands them their saved custom data and shows
/// them; IWCell shows and hides Medium and Near ones by distance to the player. It declares no
/// Unity message, so subclasses keep their own Awake, Start, Update and OnEnable.
/// </summary>
public class IWAsset : MonoBehaviour
{
	public int PrefabId;
	public IWAssetType Type;
	public IWDrawDistance DrawDistance = IWDrawDistance.Always;

	private int _idx;
	private Transform _transf;

	/// <summary>
	/// Index of this asset within its cell (IWAssetData.idx), by which destinations find it.
	/// </summary>
	public int Idx
	{
		get { return _idx; }
		set { _idx = value; }
	}

	/// <summary>
	/// Cached transform, valid from the first call on (also inside a subclass's Awake).
	/// </summary>
	public Transform Transf
	{
		get
		{
			if (_transf == null)
			{
				_transf = transform;
			}
			return _transf;
		}
	}

	/// <summary>
	/// Shows or hides the whole asset; assets hidden by IWCell.AddAsset come back only through here.
	/// </summary>
	public virtual void Show(bool visible)
	{
		gameObject.SetActive(visible);
	}

	/// <summary>
	/// The asset's own data for the map file (IWAssetData.custom); null when it has none.
	/// </summary>
	public virtual object SerializeCustom()
	{
		return null;
	}

	/// <summary>
	/// Takes back what SerializeCustom wrote (null when the map holds nothing for this asset). The
	/// base asset keeps no custom data.
	/// </summary>
	public virtual void DeSerializeCustom(object custom)
	{
	}
}
