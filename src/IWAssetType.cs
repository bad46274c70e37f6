/// <summary>
/// Group of an IWAsset prefab; IWManager pools prefabs by it for GetRandomCellAsset. The game's
/// code names no group, the prefabs set it.
/// </summary>
public enum IWAssetType
{
}
