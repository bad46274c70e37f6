// Stand-in for the Unity engine (UnityEngine): data asset base class so the game's scripts run.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new()
		{
			return new T();
		}
	}
}
