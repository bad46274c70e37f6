/*
 * Serializable holder pairing a target material with its active and inactive materials.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialMap
{
    public Material Target;

    public Material Active;

    public Material Inactive;
}
