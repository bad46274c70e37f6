/*
 * One climate keyframe: lighting, fog, sky and far-clip values for a time of day, serialized for
 * the inspector. IWClimate links keyframes into a ring through Next and Prev and blends between
 * them. Set copies every value except those links.
 */
using System;
using UnityEngine;

[Serializable]
public class IWClimateData {
	public string name;
	/// <summary>
	/// Fraction of a day, from 0 to 1, at which these values apply in full.
	/// </summary>
	public float time;
	public float SunIntensity;
	public Color SunColor;
	public Color FogColor;
	public float FogStart;
	public float FogEnd;
	public Color AmbientColor;
	public Color SkyColor;
	public float CameraFarClip;
	/// <summary>
	/// Private fields without SerializeField are not serialized by Unity, so these links exist only
	/// after IWClimate.Awake sets them.
	/// </summary>
	private IWClimateData _next;
	private IWClimateData _prev;
	public IWClimateData Next { get { return this._next; } set { this._next = value; } }
	public IWClimateData Prev { get { return this._prev; } set { this._prev = value; } }

	public Vector3 SunAngle = new Vector3(50,-30,0);

	public override string ToString() {
		return "[IWClimateData: " + this.name + "]";
	}

	public void Set(IWClimateData cd) {
		this.name = cd.name;
		this.time = cd.time;
		this.SunIntensity = cd.SunIntensity;
		this.SunColor = cd.SunColor;
		this.SunAngle = cd.SunAngle;
		this.FogColor = cd.FogColor;
		this.FogStart = cd.FogStart;
		this.FogEnd = cd.FogEnd;
		this.AmbientColor = cd.AmbientColor;
		this.SkyColor = cd.SkyColor;
		this.CameraFarClip = cd.CameraFarClip;
	}
}
