/*
 * Removes its arrow object 3.5 seconds after it first becomes active.
 */
using UnityEngine;

public class tutrialArrow : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Destroy(gameObject,3.5f);
	}
}
