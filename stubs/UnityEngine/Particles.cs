// Stand-in for the Unity engine (UnityEngine): particle systems as plain data holders of their settings and play state; no particles are made.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemRenderMode
	{
		Billboard = 0,
		Mesh = 4,
		None = 5
	}

	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	public class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderMode renderMode { get; set; }
	}

	public struct ParticleCollisionEvent
	{
		public Vector3 intersection;
	}

	public class ParticleSystem : Component
	{
		private MinMaxCurve _rateOverTime = new MinMaxCurve(10f);
		private float _startSizeMultiplier = 1f;
		private float _startSpeedMultiplier = 1f;
		private float _startLifetimeMultiplier = 1f;

		public bool isPlaying { get; private set; }
		public float startSpeed { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;

		/// <summary>The constant rate of the emission module.</summary>
		public float emissionRate
		{
			get { return _rateOverTime.constant; }
			set { _rateOverTime.constant = value; }
		}

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return new MainModule(this); } }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			isPlaying = false;
			if(withChildren)
			{
				foreach(ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
					ps.isPlaying = false;
			}
		}

		private GameObject _hitObject;
		private readonly List<ParticleCollisionEvent> _hits = new List<ParticleCollisionEvent>();

		/// <summary>The hits of the last Collide on the given object; none on any other.</summary>
		public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
		{
			collisionEvents.Clear();
			if(go == _hitObject)
				collisionEvents.AddRange(_hits);
			return collisionEvents.Count;
		}

		/// <summary>
		/// The stand-in's own, for the world's part (no particles fly here): particles of this system
		/// hit the object at the given points, and it gets OnParticleCollision as from the physics.
		/// </summary>
		public void Collide(GameObject go, params Vector3[] points)
		{
			_hitObject = go;
			_hits.Clear();
			foreach(Vector3 p in points)
				_hits.Add(new ParticleCollisionEvent { intersection = p });
			go.SendMessage("OnParticleCollision", gameObject, SendMessageOptions.DontRequireReceiver);
		}

		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}
		}

		/// <summary>A view of the system's emission settings; setting through it changes the system.</summary>
		public struct EmissionModule
		{
			private ParticleSystem _ps;

			internal EmissionModule(ParticleSystem ps)
			{
				_ps = ps;
			}

			public MinMaxCurve rateOverTime
			{
				get { return _ps._rateOverTime; }
				set { _ps._rateOverTime = value; }
			}
		}

		/// <summary>A view of the system's main settings; setting through it changes the system.</summary>
		public struct MainModule
		{
			private ParticleSystem _ps;

			internal MainModule(ParticleSystem ps)
			{
				_ps = ps;
			}

			public float startSizeMultiplier
			{
				get { return _ps._startSizeMultiplier; }
				set { _ps._startSizeMultiplier = value; }
			}

			public float startSpeedMultiplier
			{
				get { return _ps._startSpeedMultiplier; }
				set { _ps._startSpeedMultiplier = value; }
			}

			public float startLifetimeMultiplier
			{
				get { return _ps._startLifetimeMultiplier; }
				set { _ps._startLifetimeMultiplier = value; }
			}
		}
	}
}
