/*
 * The enemy version of the ice wall. It has the same growth and 3 s collapse, but it damages only
 * the player, passing attackPoint through SendMessage.
 */
using UnityEngine;
using System.Collections;

public class icewallEnemy : MonoBehaviour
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
		LeanTween.scale (transform.FindChild ("icewall").gameObject, new Vector3 (scale, scale, scale), Random.Range (0.1f, 0.2f)).setEase (LeanTweenType.linear);
	}

	void OnTriggerEnter (Collider other)
	{
		// Every trigger entry hits again, so leaving and re-entering the wall repeats the damage.
		if (other.gameObject.CompareTag ("Player")) {
			other.SendMessage ("attackedFromMonster", attackPoint);
		}
	}

	private IEnumerator colapps ()
	{
		yield return new WaitForSeconds (3f);
		GameObject temp = Instantiate (Resources.Load ("effects/iceboxCollapse") as GameObject, transform.position + new Vector3 (0f, 0f, 0f), Quaternion.identity) as GameObject;
		temp.transform.eulerAngles = new Vector3 (-90f, 0f, 0f);
		Destroy (temp, 2f);
		Destroy (gameObject);
		Destroy (this);
	}

}
