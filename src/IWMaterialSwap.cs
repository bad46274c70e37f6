/*
 * Holds a serializable pair of materials, Base and Override, which Unity's inspector can edit.
 */
using System;
using UnityEngine;

[Serializable]
public class IWMaterialSwap
{
    public Material Base;
    public Material Override;
}
