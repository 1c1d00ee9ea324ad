/*
 * Shows a one-line message popup that pauses play. view saves and clears GC.nowPlaying, sets the
 * text, and scales and fades the box in. The first click or Fire1/Fire2 release starts the
 * fade-out, and when that finishes the object is hidden, nowPlaying is restored and the player's
 * attack and movement flags are cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class messageView : MonoBehaviour {
	
	CanvasGroup canvasGroup;
	private gameController GC;
	private main mainConttoller;
	
	/// <summary>
	/// Reset in view. It makes only the first click play the sound and start closing, even while
	/// the 0.2-second fade runs.
	/// </summary>
	bool btnClick;
	
	bool nowPlayingTmp;
	
	void Start() {
		GC = GameObject.Find("gameController").GetComponent<gameController>();
	}
	
	public void view (string s) {
		btnClick = false;
		// Start has not run yet if the object was inactive when view is called.
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		
		nowPlayingTmp = GC.nowPlaying;
		GC.nowPlaying = false;
		mainConttoller = GameObject.Find("main").GetComponent<main>();
		
		transform.FindChild("waku/comment").GetComponent<Text>().text = s;
		
		openDialog();
	}
	
	/// <summary>
	/// Update runs only while the dialog is active.
	/// </summary>
	void Update() {
		if (Input.GetButtonUp("Fire1")) {
			clickMe();
		}
		if (Input.GetButtonUp("Fire2")) {
			clickMe();
		}
	}
	
	public void clickMe() {
		if (!btnClick) {
			GC.playSE(1);
			closeDialog();
			btnClick = true;
		}
	}

	#region model
	
	public void openDialog() {
		
		canvasGroup = gameObject.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;
		gameObject.SetActive(true);
		
		
		transform.FindChild("waku").gameObject.transform.localScale = new Vector3(0.3f , 0.3f, 1f);
		
		
		// Ignoring time scale lets the tweens play even when time is stopped.
		LeanTween.scale(transform.FindChild("waku").gameObject, new Vector3(1f , 1f, 1f), 0.2f).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);
		
		LeanTween.value(gameObject, 0f, 1f, 0.2f).setIgnoreTimeScale(true).setOnUpdate((float val)=>{
			canvasGroup.alpha = val;
		});
		
	}
	public void closeDialog() {
		
		LeanTween.scale(transform.FindChild("waku").gameObject, new Vector3(0.3f , 0.3f, 1f), 0.2f).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);
		
		LeanTween.value(gameObject, 1f, 0f, 0.2f).setIgnoreTimeScale(true).setOnUpdate((float val)=>{
			canvasGroup.alpha = val;
		}).setOnComplete(closeDialogueOpenFinish);
		
	}
	
	private void closeDialogueOpenFinish() {
		
		gameObject.SetActive(false);
		GC.nowPlaying = nowPlayingTmp;
		GC.playerScript.attack = false;
		GC.playerScript.nowMoving = false;
	}
	
	void UpdateHandler(float value) {
		canvasGroup.alpha = value;
	}
	#endregion
	
}
