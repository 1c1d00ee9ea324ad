/*
 * A lingering fire area that grows to unit scale over 1 s and is destroyed after 3 s. Until then
 * it deals full attack damage to every monster or boss part that enters it.
 */
using UnityEngine;

public class fireframe : MonoBehaviour
{

	private int attackPoint;

	void Start ()
	{
		Destroy (gameObject, 3f);
		Destroy (this, 3.3f);
	}

	public void initialize (int attackPoint)
	{
		this.attackPoint = attackPoint;
		LeanTween.scale (gameObject, new Vector3 (1f, 1f, 1f), 1f).setEase (LeanTweenType.linear);
	}

	void OnTriggerEnter (Collider other)
	{
		// The flame is not destroyed on a hit, so one flame can damage many targets.
		if (other.gameObject.CompareTag ("monster")) {
			other.SendMessage ("attackedFromPlayer", attackPoint);
		} else if (other.gameObject.CompareTag ("boss")) {
			other.transform.root.FindChild ("bs").gameObject.GetComponent<bossController> ().attackedFromPlayer (attackPoint);
		} else if (other.gameObject.CompareTag ("bossOp")) {
			other.gameObject.GetComponent<boss2ball> ().Head.GetComponent<bossController> ().attackedFromPlayer (attackPoint);
		}
	}

}
