/*
 * Plays the closing sequence as a chain of LeanTween animations and timed coroutines. show pauses
 * the controller, dresses the end hero model with setArm and setShield and fades the black overlay
 * in; that completion starts startEnding, which after a second runs the hero jump, the visual
 * fade, the scrolling text and, CHANGEBLACK seconds after the scroll begins, the hero exit and
 * darkening. The scroll's completion leads through endEnding and lastMessage to last, whose
 * confirm dialog calls close. Each timed step checks the shared skip flag, which clickSkip sets
 * before cancelling all tweens and jumping to last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ending : MonoBehaviour
{
	private main mainRef;
	private gameController GC;

	public GameObject heroCam;

	//演出関係の肝
	private float TEXTANIME;  //次のテキストがすきなスピードに現れる変数
	/// <summary>
	/// Seconds after the scroll starts before the hero flies off and the screen darkens.
	/// </summary>
	private float CHANGEBLACK;  //暗転するタイミング
	/// <summary>
	/// The text scrolls from y -75 up to this value.
	/// </summary>
	private float TEXTHEIGHT;  //テキストが流れる高さ

	/// <summary>
	/// Set by clickSkip; each coroutine checks it after its wait so a skipped ending starts nothing
	/// new.
	/// </summary>
	private bool skip;
	// ------------------------------------ 演出をするエンディング画面 ----

	public void show(){
		skip = false;

		// Timings are reset on every show.
		TEXTANIME=190;
		TEXTHEIGHT=12000;
		CHANGEBLACK=45;

		// Keeps the screen awake until close restores the system setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep; //スリープやめ

		GC = GameObject.Find("gameController").GetComponent<gameController>();
		mainRef = GameObject.Find("main").GetComponent<main>();
		transform.FindChild ("Mask/Text").GetComponent<UnityEngine.UI.Text>().text =GM.message[226];

		GC.nowPlaying = false; //こうしんとめちゃう。
		GC.pause = true;
		GC.stopMonster = true;
		//エフェクト
		base.gameObject.SetActive(true);
		// The black image fades from alpha 0 to 1 over 1.5 seconds, then startEnding runs.
		LeanTween.value(base.gameObject, 0, 1, 1.5f).setOnUpdate((float val) =>
			{
				base.transform.FindChild("black").GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, val);
			}).setOnComplete(startEnding);
		GC.playBGM (9, false);

		//プレイヤーすたーと
		setArm();
		setShield();
		heroCam.SetActive(true);
		heroCam.transform.FindChild ("hero").gameObject.SetActive(false);
		heroCam.transform.FindChild ("mon").gameObject.SetActive(false);
		heroCam.transform.FindChild ("endhero").gameObject.SetActive(true);
		heroCam.transform.FindChild ("Camera").transform.localPosition=new Vector3(0,0.82f,-3.7f);
		heroCam.transform.FindChild ("Camera").transform.rotation=Quaternion.Euler(0,0,0);

		transform.FindChild ("Mask/Text").GetComponent<RectTransform>().anchoredPosition =new Vector2(0,-75);		//position reset
		transform.FindChild("visual").GetComponent<CanvasGroup>().alpha=0;
		transform.FindChild("visual").GetComponent<RectTransform>().anchoredPosition=new Vector2(0,0);		//position reset
		transform.FindChild("visual").transform.localScale=new Vector3(1,1,1);		//size reset

		//skipの判定
		if (GM.MyData.getConfig (11, 0) == 1) {
			transform.FindChild("skip").gameObject.SetActive(true);
		}else{
			transform.FindChild("skip").gameObject.SetActive(false);
		}
	}

	//ヒーロー飛び出る
	public void startEnding(){
		StartCoroutine (startHeroJump ());
	}
	private IEnumerator startHeroJump(){
		yield return new WaitForSeconds(1);
		if (!skip) {
			//ジャンプ
			LeanTween.value(base.gameObject, -200, GM.ScreenHeight*0.6f, 1.5f).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val)=> {
				base.transform.FindChild("hero").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,val);
			}).setOnComplete(this.startEnding2);
		}
	}
	//次に文章が
	public void startEnding2(){
		// The visual fades in while startEnding3 waits 5 seconds before the scroll.
		LeanTween.value(base.gameObject, 0, 1, 1.0f).setEase(LeanTweenType.easeInCubic).setOnUpdate((float val) =>
			{
				base.transform.FindChild("visual").GetComponent<CanvasGroup>().alpha = val;
			});
		StartCoroutine (startEnding3());
	}
	private IEnumerator startEnding3(){
		yield return new WaitForSeconds(5);
		if (!skip) {
			LeanTween.value(base.gameObject, -75, TEXTHEIGHT, TEXTANIME).setEase(LeanTweenType.easeInCubic).setOnUpdate((float val)=> {
				base.transform.FindChild("Mask/Text").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,val);
			}).setOnComplete(this.endEnding);
			// Only this shrink ignores the time scale; the other tweens follow it.
			LeanTween.scale(base.transform.FindChild("visual").gameObject, new Vector3(0.2f,0.2f,1), TEXTANIME*0.4f).setEase(LeanTweenType.easeInCubic).setIgnoreTimeScale(true);	//つぎのはあ
			LeanTween.value(base.gameObject, 0, -200, TEXTANIME*0.4f).setEase(LeanTweenType.easeInCubic).setOnUpdate((float val)=> {
				base.transform.FindChild("visual").GetComponent<RectTransform>().anchoredPosition=new Vector2(0,val);		
			});
			StartCoroutine(chengeToStaffRoll());	//文章送りを切り替える
		}
	}
	//スタッフロール中の演出に切り替わる
	private IEnumerator chengeToStaffRoll(){
		yield return new WaitForSeconds(CHANGEBLACK);
		if (!skip) {
			// The hero continues from 60% of the screen height to 200 above the top, then
			// changeBlack runs.
			LeanTween.value(base.gameObject, GM.ScreenHeight*0.6f, GM.ScreenHeight+200, 2.5f).setEase(LeanTweenType.easeInQuad).setOnUpdate((float val)=> {
				base.transform.FindChild("hero").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,val);
			}).setOnComplete(this.changeBlack);
		}
	}
		
	public void changeBlack(){
		LeanTween.value(base.gameObject, 1, 0, 1.5f).setOnUpdate((float val) =>
			{
				// Alpha stays at 1 while the colour goes from 1 to 0, turning the white overlay
				// black.
				base.transform.FindChild("black").GetComponent<UnityEngine.UI.Image>().color = new Color(val, val, val, 1f);
			});
	}

	public void endEnding(){
		// Runs when the text scroll completes.
		GC.fadeOutBGM (3);
		StartCoroutine(lastMessage());
	}
	private IEnumerator lastMessage(){
		yield return new WaitForSeconds(3.5f);
		if (!skip) {
			last ();
		}
	}
	public void last(){
		mainRef.mainDialog.view (new dialog.dialogCallback((bool success) => {//--------- (callback)
			// Only a true result from the dialog calls close.
			if(success){
				Debug.Log("END");
				close();
			}
		}),GM.message[227],string.Empty);
	}

	public void clickSkip(){
		skip = true;
		// Passing false stops the tweens without running their completion callbacks, so endEnding
		// and changeBlack do not fire.
		LeanTween.cancelAll (false);
		GC.stopBGM ();
		last ();
	}

	//閉じる
	public void close(){
		LeanTween.cancelAll (false);
		Screen.sleepTimeout = SleepTimeout.SystemSetting; //スリープふっかあつ

		GM.MyData.setConfig (11, 1);
		mainRef=null;
		GC.playSE(1);
		GC.pause=false;
		GC.stopMonster = false;
		this.gameObject.SetActive(false);

		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		// Called after the ending is hidden and before GC is dropped.
		GC.clearNext ();

		GC = null;
	}

	/**
	 * プレイヤーの装備の生成....
	 */
	public void setArm(){
		int armId=0;
		//装備
		for (int n=0; n<GM.MyData.items.Count; n++) {
			// Takes the first item with equip 1: rank 2 gives armId 3 and loads players/arm3, and
			// no match leaves 0, loading players/arm0.
			if (GM.MyData.items [n].equip == 1) {
				armId = GM.MyData.items [n].rank + 1;
				break;
			}
		}
		//殺す
		if (heroCam.transform.FindChild ("endhero/body/arm")) {
			Destroy (heroCam.transform.FindChild ("endhero/body/arm").gameObject);
		}
		//アーム
		GameObject arm = Instantiate(Resources.Load("players/arm"+armId),new Vector3(0,0,0),Quaternion.identity) as GameObject;
		arm.transform.parent = heroCam.transform.FindChild("endhero/body/").transform;
		arm.name="arm";
		arm.transform.localPosition=new Vector3(0.13f,0.25f,0);
		arm.transform.localRotation=Quaternion.Euler(270,180,180);
	}
	/**
	 * プレイヤーの装備の生成....
	 */
	public void setShield(){
		int shieldId=0;
		//装備
		for (int n=0; n<GM.MyData.items.Count; n++) {
			// Same search as setArm, for equip 2; no match leaves 0.
			if (GM.MyData.items [n].equip == 2) {
				shieldId = GM.MyData.items [n].rank + 1;
				break;
			}
		}
		//盾
		//設定したものを削除
		if (heroCam.transform.FindChild ("endhero/body/shield")) {
			Destroy (heroCam.transform.FindChild ("endhero/body/shield").gameObject);
		}

		//盾
		if (shieldId != 0) {
			//盾生成
			GameObject shield = Instantiate (Resources.Load ("players/shield" + shieldId), new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
			shield.transform.parent = heroCam.transform.FindChild ("endhero/body").transform;
			shield.name = "shield";
			shield.transform.localPosition = new Vector3 (-0.157f, 0.1771653f, 0.1377953f); //fix
			shield.transform.localRotation = Quaternion.Euler(-90,0,0);	//fix
		}

		//腕盾
		//設定したものを削除
		if (heroCam.transform.FindChild ("endhero/body/leftarm")) {
			Destroy (heroCam.transform.FindChild ("endhero/body/leftarm").gameObject);
		}

		// Loads left_arm0 without a shield and left_arm1 with one.
		GameObject leftarm = Instantiate (Resources.Load ("players/left_arm"+(shieldId==0?0:1)), new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
		leftarm.transform.parent = heroCam.transform.FindChild ("endhero/body").transform;
		leftarm.transform.localScale = new Vector3(1,1,1);	//　何故か
		leftarm.transform.localPosition=new Vector3(0,0,0);
		leftarm.transform.localRotation=Quaternion.Euler (0, 0, 0);
		leftarm.name = "leftarm";
	}
}
