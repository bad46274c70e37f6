// Stand-in for the car physics package (SoundController): the car's sounds, with the alarm (beacons) the game hands it.
using UnityEngine;

public class SoundController : MonoBehaviour
{
	public MonoBehaviour alarm;
}
