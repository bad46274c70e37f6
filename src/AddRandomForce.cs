using UnityEngine;

public class AddRandomForce : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// One impulse at spawn: a fixed 8 upward plus a random 1 to 10 on x and z.
		gameObject.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(1.0f, 10.0f), 8.0f, Random.Range(1.0f, 10.0f)), ForceMode.Impulse);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
