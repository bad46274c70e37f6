// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.EventSystems): the scripts import these namespaces but use none of their types; one type each keeps the namespace.
namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour
	{
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
	}
}
