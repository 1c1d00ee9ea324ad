/*
 * The black panel on frontCanvas that fades in between maps and out when a map starts. nowBlack is
 * true once the screen is fully black. A map that finished loading before the screen turned black
 * waits with makeMapStop set (dungeonController.preMakeMap); the end of the fade starts its makeMap.
 * hide(time, delay) ends the map's opening: when the screen is clear the game is unpaused, the
 * monsters start and the hero gets control.
 */
using UnityEngine;
using System.Collections;

public class blackScreen : MonoBehaviour {

	public bool nowBlack;
	private CanvasGroup canvasGroup;

	public void show () {
		LeanTween.cancel(gameObject);
		setAlpha(1f);
		black();
	}

	public void show (float time) {
		nowBlack = false;
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, getCanvasGroup().alpha, 1f, time).setIgnoreTimeScale(true).setOnUpdate((float val)=>{
			setAlpha(val);
		}).setOnComplete(black);
	}

	public void hide () {
		nowBlack = false;
		LeanTween.cancel(gameObject);
		setAlpha(0f);
	}

	public void hide (float time, float delay) {
		nowBlack = false;
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, getCanvasGroup().alpha, 0f, time).setIgnoreTimeScale(true).setDelay(delay).setOnUpdate((float val)=>{
			setAlpha(val);
		}).setOnComplete(()=>{
			gameController GC = GameObject.Find("gameController").GetComponent<gameController>();
			GC.pause = false;
			GC.stopMonster = false;
			GC.playerScript.startPlayer();
		});
	}

	void black () {
		nowBlack = true;
		dungeonController dc = GameObject.Find("gameController").GetComponent<gameController>().newdungeon;
		if (dc != null && dc.makeMapStop) {
			dc.makeMapStop = false;
			dc.StartCoroutine("makeMap");
		}
	}

	void setAlpha (float val) {
		getCanvasGroup().alpha = val;
	}

	CanvasGroup getCanvasGroup () {
		if (canvasGroup == null) {
			canvasGroup = GetComponent<CanvasGroup>();
		}
		return canvasGroup;
	}
}
