/*
 * Scrolls a mist layer left at xdiff units per second, wrapping by 960 so it loops. The layer is
 * scaled by the screen's long-to-short ratio. initialize must run first, since it sets m and the
 * canvas group; it then holds full alpha for 2 s, fades out over 3 s and deactivates.
 */
using UnityEngine;
using UnityEngine.UI;

public class mist : MonoBehaviour {
	RectTransform m;
	float x;
	public float xdiff;
	CanvasGroup canvasGroup;
	// Use this for initialization
	void Start () {

		
		
	}
	
	// Update is called once per frame
	void Update () {
		this.m.anchoredPosition =new Vector2(x,0);
		this.x -= this.xdiff * Time.deltaTime;
		if (x <= -960.0f) {
			// Adding 960 instead of resetting keeps the remainder: x = −965 becomes −5.
			x = x + 960.0f;
				}

	}
	public void initialize()
	{
		this.canvasGroup = gameObject.GetComponent<CanvasGroup> ();
		canvasGroup.alpha = 1.0f;
		x = Random.Range (0f, -800f);
		float scale = 1.0f;
		if (GM.ScreenWidth > GM.ScreenHeight) {
			// For example, 1920×1080 gives a scale of about 1.78, the same in portrait.
			scale=GM.ScreenWidth/GM.ScreenHeight;
		} else {
			scale=GM.ScreenHeight/GM.ScreenWidth;
		}
		this.transform.localScale =new Vector2 (scale, scale);

		m =this.transform.FindChild ("m").GetComponent<RectTransform>() ;
		gameObject.SetActive (true);

		// A tween from 1 to 1 changes nothing visible; it only provides the 2 s wait before end.
		LeanTween.value(gameObject,1,1,2f).setOnUpdate( (float val)=>{ canvasGroup.alpha=val; } ).setOnComplete( () =>{ this.end (); }  );

	}
	public void end(){
		LeanTween.value(gameObject,1,0,3f).setOnUpdate( (float val)=>{ canvasGroup.alpha=val; } ).setOnComplete( () =>{ this.hide (); }  );
	}
	public void hide()
	{
		gameObject.SetActive (false);
	}

}
