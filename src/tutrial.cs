/*
 * The tutorial panel (prefab tutrials/tutrialView) that map action 107 opens: it shows picture id
 * (tutrials/tutrial<id>) and its text, holds the game while it is open, and closes on a tap (Fire1),
 * Fire2 or its button (close).
 */
using UnityEngine;
using UnityEngine.UI;

public class tutrial : MonoBehaviour {

	private gameController GC;
	private bool nowPlayingTmp;
	private bool closed;

	public void view (int id, string message) {
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		nowPlayingTmp = GC.nowPlaying;
		GC.nowPlaying = false;
		closed = false;
		transform.FindChild("waku/comment").GetComponent<Text>().text = message;
		transform.FindChild("waku/image").GetComponent<Image>().sprite = Resources.Load("tutrials/tutrial" + id, typeof(Sprite)) as Sprite;
	}

	void Update () {
		if (Input.GetButtonUp("Fire1") || Input.GetButtonUp("Fire2")) {
			close();
		}
	}

	public void close () {
		if (closed) {
			return;
		}
		closed = true;
		GC.playSE(1);
		GC.nowPlaying = nowPlayingTmp;
		Destroy(gameObject);
	}
}
