/*
 * Shows a floor banner on a CanvasGroup. It waits 0.8 s, fades in over 0.8 s, starts
 * gameController.makeObjectPool, holds 2.2 s, fades out over 1.4 s and destroys itself. The int
 * overload shows "B" plus the floor and fetches that floor's death count from a web endpoint,
 * fading the red count in when it arrives. The string overload shows a large name and an opaque
 * second line, with no fetch. Both overloads set GC and c before starting the coroutines, which
 * depend on them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class floorTX : MonoBehaviour {
	private Vector2  localPos;
	private CanvasGroup c;
	private  gameController GC; 

	// Use this for initialization
	void Start () {
		this.transform.localScale=new Vector3(1,1,1);
		
	}
	public void setPosition(int floor)
	{	
		GC= GameObject.Find("gameController").GetComponent<gameController> ();
		c=gameObject.GetComponent<CanvasGroup>();
		c.alpha=0;
		transform.FindChild ("Text").GetComponent<Text> ().text = "B" + floor;
		// The count text starts fully transparent, so it appears only once setDeathNum runs.
		transform.FindChild ("deathText").GetComponent<Text> ().color = new Color(1f,0, 0, 0f);
		setPos ();

		// Both coroutines start together, so the count may arrive before or after the banner has
		// faded in.
		StartCoroutine ( "loadData");
		StartCoroutine ( "startWait");
	}
	void setPos()
	{
		if(GM.Landscape==1)
		{
			GetComponent<RectTransform>().anchoredPosition=new Vector2(0,193);
		}else{
			GetComponent<RectTransform>().anchoredPosition=new Vector2(0,359);
		}

	}
	public void setDeathNum(int deathnum){
		transform.FindChild ("deathText").GetComponent<Text> ().text = GM.message[18]+" "+deathnum;
		// Fades only the count text to opaque red over 0.4 s, independently of the CanvasGroup
		// alpha.
		LeanTween.value(gameObject,0,1,0.4f).setOnUpdate( (float val)=>{ transform.FindChild ("deathText").GetComponent<Text> ().color=new Color(1f,0,0,val);} );

	}
	IEnumerator startWait(){//フェード開始フレーム待ち
		yield return new WaitForSeconds(0.8f);
		LeanTween.value(gameObject,0,1,0.8f).setOnUpdate( (float val)=>{ c.alpha=val; } ).setOnComplete( () =>{ startText(); }  );
	

	}
	void startText(){//敵作成
		// Object-pool creation waits until the banner is fully visible.
		GC.makeObjectPool();
		StartCoroutine ( "LateStart");
	
	}


	public void setPosition(string name,string text2)
	{	
		
		GC= GameObject.Find("gameController").GetComponent<gameController> ();
		c=gameObject.GetComponent<CanvasGroup>();
		c.alpha=0;
		transform.FindChild ("deathText").GetComponent<Text> ().color = new Color(1f,0, 0, 1f);
		transform.FindChild ("Text").GetComponent<Text> ().text ="<size=70>"+ name+"</size>";
		transform.FindChild ("deathText").GetComponent<Text> ().text = text2;
		setPos ();

		StartCoroutine ( "startWait");
	}
	IEnumerator LateStart()
	{
		yield return new WaitForSeconds(2.2f);
		LeanTween.value(gameObject,1,0,1.4f).setOnUpdate( (float val)=>{ c.alpha=val; } ).setOnComplete( () =>{ endAnime( ); }); 

	}
	void fadeAnime(float value)
	{
		c.alpha=value;
	}
	void endAnime()
	{
		Destroy( gameObject );
		
	}

	//floorTXは deathもロードする
		IEnumerator loadData(){
		Debug.Log ("DID" + GC.dungeonID );
		// The URL is GM.DEATH_COUNT + dungeonID + "/" + shown floor; floorLevel 0 requests floor
		// 1.
		WWW www = new WWW (GM.DEATH_COUNT  + GC.dungeonID+"/"+ (GC.floorLevel+1) );
		yield return www;
		if (www.error == null) {
			Debug.Log ("DEATH COUNT = " + www.text);
			// int.Parse throws on a body that isn't a plain integer. On a network error the count
			// simply stays hidden.
			setDeathNum( int.Parse( www.text ) );
		} else {
			Debug.Log ("Failed: DEATH COUNT load ");
		}
	}
}
