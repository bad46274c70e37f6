/*
 * Holds material sets and returns a skin or clothing material by index, where any negative index
 * picks one at random from the whole array.
 */
using UnityEngine;

[CreateAssetMenu]
public class AccidentColorData : ScriptableObject
{
	// Public
	public Material[] VehicleMaterials;
	public Material[] Clothes;
	public Material[] Skins;

	public Material GetSkin(int id)
	{
		if(id < 0) return Skins[Random.Range(0, Skins.Length)];
		return Skins[id];
	}

	public Material GetClothes(int id)
	{
		if(id < 0) return Clothes[Random.Range(0, Clothes.Length)];
		return Clothes[id];
	}
}
