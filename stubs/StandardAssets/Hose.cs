// Stand-in for the Unity Standard Assets water hose effect (UnityStandardAssets.Effects.Hose): the component the fire asset looks up.
using UnityEngine;

namespace UnityStandardAssets.Effects
{
	public class Hose : MonoBehaviour
	{
	}
}
