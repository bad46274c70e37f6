// Stand-in for the Unity engine (UnityEngine): a component that can be switched on and off (OnEnable/OnDisable).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
				{
					return;
				}
				_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb == null || _gameObject == null || _destroyed || !_gameObject.activeInHierarchy)
				{
					return;
				}
				if (value)
				{
					Messages.Activate(mb);
				}
				else
				{
					Messages.Deactivate(mb, false);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
		}
	}
}
