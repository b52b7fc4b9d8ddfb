using UnityEngine;

public class BoomImage : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Fires the "Boom" trigger once on start. Needs an Animator on the same object.
		this.GetComponent<Animator>().SetTrigger("Boom");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
