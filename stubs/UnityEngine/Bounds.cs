// Stand-in for the Unity engine (UnityEngine): axis-aligned box with real math so the game's scripts run.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		private Vector3 _center;
		private Vector3 _extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			_center = center;
			_extents = size * 0.5f;
		}

		public Vector3 center { get { return _center; } }
		public Vector3 size { get { return _extents * 2f; } }
		private Vector3 min { get { return _center - _extents; } }
		private Vector3 max { get { return _center + _extents; } }

		/// <summary>Grows the box to hold the other box too.</summary>
		public void Encapsulate(Bounds bounds)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			Vector3 blo = bounds.min;
			Vector3 bhi = bounds.max;
			lo = new Vector3(Math.Min(lo.x, blo.x), Math.Min(lo.y, blo.y), Math.Min(lo.z, blo.z));
			hi = new Vector3(Math.Max(hi.x, bhi.x), Math.Max(hi.y, bhi.y), Math.Max(hi.z, bhi.z));
			_center = (lo + hi) * 0.5f;
			_extents = (hi - lo) * 0.5f;
		}
	}
}
