/*
 * A modal dialog that reuses one panel for one-button, two-button and quantity-picking prompts and
 * reports the choice through a stored callback. Each view method sets the labels and buttons,
 * stores the callback and a mode, then calls viewStart, which pauses play and fades the panel in.
 * Input is accepted only after the fade ends, when Time.timeScale is set to 0. clickOK or
 * clickCancel then restores time and play state, hides the panel, and invokes the bool callback
 * for mode 0 or the int callback for mode 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class dialog : MonoBehaviour {

	public delegate void dialogCallback(bool success);
	public delegate void dialogCallbackNumber(int count);
	private dialogCallback savedCallback;
	private dialogCallbackNumber savedCallbackNumber;
	private gameController GC;
	private main mainConttoller;
	private CanvasGroup canvasGroup;
	/// <summary>
	/// endOpen blocks input until the opening animation ends. btnClick makes sure only the first OK
	/// or cancel after each opening is handled.
	/// </summary>
	private bool endOpen = false;
	public bool btnClick = false;
	public bool result = false;
	/// <summary>
	/// nowPlayingTmp holds GC.nowPlaying from before the dialog opened so it can be restored on close.
	/// </summary>
	bool nowPlayingTmp = false;
	int mode = 0;

	private bool callbackSW = false;
	private int callbackNum = 0;
	private int minNum;
	private int maxNum;
	private int price;

	private bool onlyOK = false;

	void Update() {
		if(endOpen) {
			if(Input.GetButtonUp("Fire1")) {
				clickOK();
			}
			if(Input.GetButtonUp("Fire2")) {
				// In a one-button dialog the back button acts as OK, so that callback always
				// receives true.
				if(onlyOK) {
					clickOK();
				} else {
					clickCancel();
				}
			}
		}
	}

	public void view(dialogCallback Callback ,string s,string b1) {
		transform.FindChild("waku/number").gameObject.SetActive(false);
		// An empty b1 falls back to the default OK label, and the single button is centred at x 0.
		if(b1==string.Empty) {
			transform.FindChild("waku/OK/Text").GetComponent<Text>().text      =  GM.message[35];
		} else {
			transform.FindChild("waku/OK/Text").GetComponent<Text>().text      =  b1;
		}
		transform.FindChild("waku/OK").gameObject.SetActive(true);
		transform.FindChild("waku/CANCEL").gameObject.SetActive(false);
		transform.FindChild("waku/OK").GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f,-269.0f);
		savedCallback = Callback;
		mode = 0;
		onlyOK = true;
		viewStart(s);
	}
	public void view(dialogCallback Callback ,string s,string b1,string b2) {
		transform.FindChild("waku/number").gameObject.SetActive(false);
		transform.FindChild("waku/OK/Text").GetComponent<Text>().text      =  b1;
		transform.FindChild("waku/CANCEL/Text").GetComponent<Text>().text  =  b2;
		transform.FindChild("waku/OK").gameObject.SetActive(true);
		transform.FindChild("waku/CANCEL").gameObject.SetActive(true);
		// With two buttons, OK moves left to x -195, computed as -(480 - 285).
		transform.FindChild("waku/OK").GetComponent<RectTransform>().anchoredPosition = new Vector2(-(480.0f-285.0f),-269.0f);
		savedCallback = Callback;
		mode = 0;
		onlyOK = false;
		viewStart(s);
	}
	public void view(dialogCallback Callback ,string s) {
		transform.FindChild("waku/number").gameObject.SetActive(false);
		transform.FindChild("waku/OK/Text").GetComponent<Text>().text      =  GM.message[35];
		transform.FindChild("waku/CANCEL/Text").GetComponent<Text>().text  =  GM.message[36];
		transform.FindChild("waku/OK").gameObject.SetActive(true);
		transform.FindChild("waku/CANCEL").gameObject.SetActive(true);
		transform.FindChild("waku/OK").GetComponent<RectTransform>().anchoredPosition = new Vector2(-(480.0f-285.0f),-269.0f);
		savedCallback = Callback;
		mode = 0;
		onlyOK = false;
		viewStart(s);
	}

	public void viewNumber(dialogCallbackNumber Callback ,string s,string b1,string b2,int minNum,int maxNum,int price) {
		transform.FindChild("waku/number").gameObject.SetActive(true);
		transform.FindChild("waku/number/num").GetComponent<Text>().text = minNum.ToString();
		transform.FindChild("waku/number/numoriginal").GetComponent<Text>().text = "/"+maxNum.ToString();
		// The count starts at minNum. For example, min 1, max 5 and price 200 show 1, /5 and 200G.
		this.minNum = callbackNum = minNum;
		this.maxNum = maxNum;
		this.price = price;
		checkUpDown();
		transform.FindChild("waku/OK/Text").GetComponent<Text>().text      =  b1;
		transform.FindChild("waku/CANCEL/Text").GetComponent<Text>().text  =  b2;
		transform.FindChild("waku/OK").gameObject.SetActive(true);
		transform.FindChild("waku/CANCEL").gameObject.SetActive(true);
		transform.FindChild("waku/OK").GetComponent<RectTransform>().anchoredPosition = new Vector2(-(480.0f-285.0f),-269.0f);
		savedCallbackNumber = Callback;
		mode = 1;
		onlyOK = false;
		viewStart(s);
	}

	public void viewStart(string s) {
		// GC must be fetched here, because the rest of this method and the click handlers use it.
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		endOpen = false;
		this.btnClick = false;
		nowPlayingTmp = GC.nowPlaying;
		GC.nowPlaying = false;
		GC.dialogueON = true;
		this.mainConttoller = GameObject.Find("main").GetComponent<main>();
		transform.FindChild("waku/comment").GetComponent<Text>().text = s;
		openDialog();
	}

	public void clickOK() {
		if(endOpen && !btnClick) {
			btnClick = true;
			GC.playSE(1);
			callbackSW = true;
			closeDialog();
		}
	}

	public void clickCancel() {
		if(endOpen && !btnClick) {
			btnClick = true;
			GC.playSE(1);
			// Cancel reports -1 to a quantity callback and false to a bool callback.
			callbackNum = -1;
			callbackSW = false;
			closeDialog();
		}
	}

	public void clickUp() {
		// The count stays between minNum and maxNum. Each step refreshes the number, the button
		// states and the total.
		if(callbackNum<maxNum) {
			callbackNum++;
			transform.FindChild("waku/number/num").GetComponent<Text>().text = callbackNum.ToString();
			checkUpDown();
		}
	}

	public void clickDown() {
		if(callbackNum>minNum) {
			callbackNum--;
			transform.FindChild("waku/number/num").GetComponent<Text>().text = callbackNum.ToString();
			checkUpDown();
		}
	}

	private void checkUpDown() {
		if(callbackNum==maxNum) {
			transform.FindChild("waku/number/up").GetComponent<Button>().interactable = false;
		} else {
			transform.FindChild("waku/number/up").GetComponent<Button>().interactable = true;
		}
		if(callbackNum==minNum) {
			transform.FindChild("waku/number/down").GetComponent<Button>().interactable = false;
		} else {
			transform.FindChild("waku/number/down").GetComponent<Button>().interactable = true;
		}
		// The total is price times the current count; for example, price 200 at a count of 3 gives
		// 600G.
		transform.FindChild("waku/number/total").GetComponent<Text>().text = (price*callbackNum).ToString()+"G";
	}

	public void openDialog() {
		canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;
		this.gameObject.SetActive(true);
		transform.FindChild("waku").gameObject.transform.localScale = new Vector3(0.3f,0.3f,1.0f);
		// Both tweens ignore time scale, so they still run after an earlier dialog has left it at
		// 0.
		LeanTween.scale(transform.FindChild("waku").gameObject,new Vector3(1.0f,1.0f,1.0f),0.2f).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);
		LeanTween.value(this.gameObject,0.0f,1.0f,0.2f).setIgnoreTimeScale(true).setOnUpdate((float val)=>{
			canvasGroup.alpha = val;
		}).setOnComplete(openFinish);
	}

	public void openFinish() {
		endOpen = true;
		// Freezes scaled time, so gameplay stops while the dialog waits for input.
		Time.timeScale = 0;
	}

	public void closeDialog() {
		// Time is restored before the callback runs, and the panel closes at once with no closing
		// animation.
		Time.timeScale = 1;
		closeDialogueOpenFinish();
	}

	public void closeDialogueOpenFinish() {
		this.gameObject.SetActive(false);
		GC.dialogueEndDelay();
		GC.nowPlaying = this.nowPlayingTmp;
		if(GC.playerScript!=null) {
			GC.playerScript.attack = false;
			GC.playerScript.nowMoving = false;
		}
		// The callback runs last, after the panel is hidden and state is restored, so it may call
		// a view method to open this dialog again.
		switch(mode) {
			case 0:
				savedCallback(callbackSW);
				break;
			case 1:
				savedCallbackNumber(callbackNum);
				break;
		}
	}
	private void UpdateHandler(float value) {
		canvasGroup.alpha = value;
	}
	private void UpdateHandler2(float value) {
	}
}
