/*
 * A player fireball that flies in one of four grid directions for 1.2 s. It deals 1.5× its attack
 * to the first monster or boss part it touches, and vanishes on that hit or on walls, breakables
 * and events.
 */
using UnityEngine;

public class fireball : MonoBehaviour
{

	private GameObject parentObj;
	private Vector3 moveDir;
	private float timer;
	private int attackPoint;

	void Start ()
	{
	}

	public void initialize (int dir, int attackPoint)
	{
		transform.rotation = Camera.main.transform.rotation;
		timer = 0f;
		this.attackPoint = attackPoint;
		// Directions 0 to 3 move along -z, -x, +z and +x. Any other value leaves the fireball
		// motionless.
		switch (dir) {
		case 0:
			moveDir = new Vector3 (0f, 0f, -0.5f);
			break;
		case 1:
			moveDir = new Vector3 (-0.5f, 0f, 0f);
			break;
		case 2:
			moveDir = new Vector3 (0f, 0f, 0.5f);
			break;
		case 3:
			moveDir = new Vector3 (0.5f, 0f, 0f);
			break;
		}
	}

	void Update ()
	{
		timer += Time.deltaTime;
		if (timer > 1.2f) {
			destroyMe ();
		}
		// The step is applied per frame: at 60 fps, 72 frames × 0.5 gives about 36 units of
		// travel.
		transform.localPosition += moveDir;
	}

	void OnTriggerEnter (Collider other)
	{
		Debug.Log (other);
		if (other.gameObject.CompareTag ("monster")) {
			// The int cast truncates: an attack of 7 deals 10, not 10.5.
			other.SendMessage ("attackedFromPlayer", (int)(attackPoint * 1.5f));
			destroyMe ();
		} else if (other.gameObject.CompareTag ("boss")) {
			other.transform.root.FindChild ("bs").gameObject.GetComponent<bossController> ().attackedFromPlayer ((int)(attackPoint * 1.5f));
			destroyMe ();
		} else if (other.gameObject.CompareTag ("bossOp")) {
			other.gameObject.GetComponent<boss2ball> ().Head.GetComponent<bossController> ().attackedFromPlayer ((int)(attackPoint * 1.5f));
			destroyMe ();
		} else if (other.gameObject.CompareTag ("mapchips") || other.gameObject.CompareTag ("brokable") || other.gameObject.CompareTag ("event")) {
			destroyMe ();
		}
	}

	private void destroyMe ()
	{
		Destroy (gameObject);
		Destroy (this);
	}

}
