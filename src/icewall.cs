/*
 * A player ice wall that grows to a random size, damages monsters and boss parts that enter it,
 * and collapses into a short-lived effect after 3 s.
 */
using UnityEngine;
using System.Collections;

public class icewall : MonoBehaviour
{

	private int attackPoint;
	private int bomID;

	void Start ()
	{
		StartCoroutine (colapps ());
	}

	public void initialize (int attackPoint)
	{
		this.attackPoint = attackPoint;
		float scale = Random.Range (3f, 5.5f);
		// Reaches a uniform scale between 3 and 5.5 in 0.1 to 0.2 s.
		LeanTween.scale (transform.FindChild ("icewall").gameObject, new Vector3 (scale, scale, scale), Random.Range (0.1f, 0.2f)).setEase (LeanTweenType.linear);
	}

	void OnTriggerEnter (Collider other)
	{
		Debug.Log ("hit");
		// Picks an id from 1 to 99998 on the first hit and keeps it, so every boss hit from this
		// wall carries the same bomID.
		if (bomID == 0) {
			bomID = Random.Range (1, 99999);
		}
		if (other.gameObject.CompareTag ("monster")) {
			other.SendMessage ("attackedFromPlayer", attackPoint);
		} else if (other.gameObject.CompareTag ("boss")) {
			other.transform.root.FindChild ("bs").gameObject.GetComponent<bossController> ().attackedFromBom (attackPoint, bomID);
		} else if (other.gameObject.CompareTag ("bossOp")) {
			other.gameObject.GetComponent<boss2ball> ().Head.GetComponent<bossController> ().attackedFromBom (attackPoint, bomID);
		}
	}

	private IEnumerator colapps ()
	{
		yield return new WaitForSeconds (3f);
		GameObject temp = Instantiate (Resources.Load ("effects/iceboxCollapse") as GameObject, transform.position + new Vector3 (0f, 0f, 0f), Quaternion.identity) as GameObject;
		temp.transform.eulerAngles = new Vector3 (-90f, 0f, 0f);
		// The collapse effect outlives the wall by 2 s.
		Destroy (temp, 2f);
		Destroy (gameObject);
		Destroy (this);
	}

}
