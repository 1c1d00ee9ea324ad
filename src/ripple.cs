/*
 * An enemy shockwave that moves speed units per frame in one of four directions for 1.5 s. It
 * deals a fixed 10 damage to the player and vanishes on that hit.
 */
using UnityEngine;

public class ripple : MonoBehaviour
{

	private Vector3 moveDir;
	private float timer;

	void Start ()
	{
	}

	public void initialize (int dir, float speed)
	{
		// Directions map as 0 to -z, 1 to -x, 2 to +z and 3 to +x. Any other value leaves it
		// still.
		switch (dir) {
		case 0:
			moveDir = new Vector3 (0f, 0f, speed * -1f);
			break;
		case 1:
			moveDir = new Vector3 (speed * -1f, 0f, 0f);
			break;
		case 2:
			moveDir = new Vector3 (0f, 0f, speed);
			break;
		case 3:
			moveDir = new Vector3 (speed, 0f, 0f);
			break;
		}
	}

	void Update ()
	{
		timer += Time.deltaTime;
		if (timer > 1.5f) {
			destroyMe ();
		}
		transform.localPosition += moveDir;
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.CompareTag ("Player")) {
			other.SendMessage ("attackedFromMonster", 10);
			destroyMe ();
		}
	}

	private void destroyMe ()
	{
		Destroy (gameObject);
		Destroy (this);
	}

}
