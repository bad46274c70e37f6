/*
 * Pairs a level name with its material swaps; the private foldout flag isn't serialized.
 */
using UnityEngine;

[System.Serializable]
public class IWLevelMaterial
{
    public string LevelName;
    public IWMaterialSwap[] Swap;

    private bool _foldout;
    public bool Foldout
    {
        get { return _foldout; }
        set { _foldout = value; }
    }
}
