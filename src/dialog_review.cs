/*
 * Decides when to ask the player for an app review and runs that dialog, keeping its counters in
 * PlayerPrefs. addPleaseReview counts an event and allows one more showing. pleaseReview shows the
 * dialog at count 10, then at 20 and every 20 counts after, until the player has rated or declined
 * for good. Each of the three buttons fades the dialog out and then opens the store page, waits
 * for a later count, or stops all future prompts.
 */
using UnityEngine;
using UnityEngine.UI;

public class dialog_review : MonoBehaviour {

	private main mainRef;
	private CanvasGroup canvasGroup;
	private gameController GC;
	private string keyCount = "pleaseReviewCount";
	private string keyAnswered = "reviewAnswered";
	private string keyNoAnswer = "reviewNoAnswer";
	private string keyDialogViewed = "reviewDialogViewed";
	private int reviewViewCount = 10;

	// Use this for initialization
	void Start () {
		// GC is cached here, which runs once the object is first active and so before any button
		// click uses it.
		GC = GameObject.Find("gameController").GetComponent<gameController>();
	}

	public void clickOK() {
		GC.playSE(1);
		closeDialog();
		linkReviewPage();
	}

	/// <summary>
	/// Plain cancel sets no flag, so the dialog can appear again at the next qualifying count.
	/// </summary>
	public void clickCancel() {
		GC.playSE(1);
		closeDialog();
	}

	public void clickCancel2() {
		GC.playSE(1);
		closeDialog();
		setNoAnswer();
	}

	public void addPleaseReview(){
		int count = PlayerPrefs.GetInt(keyCount,0);
		count++;
		PlayerPrefs.SetInt(keyCount,count);
		// Clearing the viewed flag lets pleaseReview show the dialog again for this new count.
		PlayerPrefs.SetInt(keyDialogViewed,0);
	}

	public void pleaseReview() {
		int answered    = PlayerPrefs.GetInt(keyAnswered,    0);
		int noanswer    = PlayerPrefs.GetInt(keyNoAnswer,    0);
		int dialogViewd = PlayerPrefs.GetInt(keyDialogViewed,0);
		// Once the player has answered or declined, the count is held at 0 and nothing is shown.
		if (answered == 1 || noanswer == 1) {
			PlayerPrefs.SetInt(keyCount, 0);
			return;
		} else if (dialogViewd == 1) {
			return;
		}
		int count = PlayerPrefs.GetInt(keyCount, 0);
		if (count == 0) {
			return;
		} else if (count == reviewViewCount || count % (reviewViewCount * 2) == 0) {
			PlayerPrefs.SetInt(keyDialogViewed, 1);
			openDialog();
			if (count % (reviewViewCount * 2) == 0) {
				PlayerPrefs.SetInt(keyCount, reviewViewCount * 2);
			}
		}

	}

	public void linkReviewPage() {
		// Marks the prompt as answered before leaving the app, so it is never shown again.
		PlayerPrefs.SetInt(keyAnswered,1);
		Application.OpenURL("market://details?id=com.daldetra.dog");
	}

	public void setNoAnswer() {
		PlayerPrefs.SetInt(keyNoAnswer,1);
	}

	public void openDialog() {
		mainRef = GameObject.Find("main").GetComponent<main>();
		canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;
		this.gameObject.SetActive(true);
		transform.FindChild("OK/Text").GetComponent<Text>().text      =  GM.message[46];
		transform.FindChild("CANCEL/Text").GetComponent<Text>().text  =  GM.message[47];
		transform.FindChild("CANCEL2/Text").GetComponent<Text>().text =  GM.message[48];
		transform.FindChild("waku/comment").GetComponent<Text>().text =  GM.message[34];
		// iTween calls UpdateHandler by name on every step, so renaming that method stops the
		// fade.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from" , 0.0f,
			"to" , 1.0f,
			"time" , 0.2f,
			"onupdate" , "UpdateHandler"
		));
	}

	public void closeDialog() {
		iTween.ValueTo(gameObject, iTween.Hash(
			"from" , 1.0f,
			"to" , 0.0f,
			"time" , 0.2f,
			"onupdate" , "UpdateHandler",
			"oncomplete" , "closeDialogueOpenFinish",
			"oncompletetarget" , gameObject
		));
	}
	/// <summary>
	/// iTween calls this by name when the fade-out ends.
	/// </summary>
	private void closeDialogueOpenFinish() {
		this.gameObject.SetActive(false);
	}
	private void UpdateHandler(float value){ 
		canvasGroup.alpha = value;
	}
}
