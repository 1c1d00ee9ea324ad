/*
 * Turns a horizontal drag on a settings knob into a stored setting. The knob follows the pointer's
 * x and is clamped to anchored x −276…276. That position becomes BGM volume, SE volume or touch
 * distance, depending on barKind. While dragging, only the BGM volume is applied live. On release,
 * each kind is stored in GM and the knob snaps to the position computed back from the stored
 * value; for SE a sound also plays at the new volume. OnBeginDrag must run first, because
 * changePos reuses the y it saves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// コンフィグバー
public class config_bar : 
	MonoBehaviour ,IBeginDragHandler,IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Screen-space y captured when a drag starts, so the knob moves only horizontally.
	/// </summary>
	public float original_Y;
	/// <summary>
	/// 0 is touch distance, 1 is BGM and 2 is SE; it picks the branch in both OnDrag and OnEndDrag.
	/// </summary>
	public int barKind;
	private float MAX_DISTANCE = 60.0f;
	private gameController GC;
	private float x;
	void Awake()
	{
		// Needs an object named gameController in the scene; GC supplies the audio sources the
		// volumes are written to.
		GC=GameObject.Find ("gameController").GetComponent<gameController> ();
	}

	public void OnBeginDrag(PointerEventData ped)
	{
		original_Y = GetComponent<RectTransform> ().position.y;
	}
	public void OnDrag(PointerEventData ped)
	{
		changePos ();
		switch (barKind) {
		case 0://タッチ距離
			
			break;
		case 1:
			//BGM
			GM.bgmVolume = (gameObject.GetComponent<RectTransform>().anchoredPosition.x + 276.0f) / 552.0f;
			GC.audioSourceBGM.volume = GM.bgmVolume;
			break;
		case 2:
			//SE;

			break;
		}
	}
	public void OnEndDrag(PointerEventData ped)
	{
		changePos ();
		switch (barKind) {
		case 0://タッチ距離
			setTouchDistance ();
			setPositionFromTouchDistance ();
			break;
		case 1:
			//BGM
			GM.bgmVolume = (gameObject.GetComponent<RectTransform>().anchoredPosition.x + 276.0f) / 552.0f;
			setPositionFromData (GM.bgmVolume);
			GC.audioSourceBGM.volume = GM.bgmVolume;
			break;
		case 2:
			//SE
			GM.seVolume = (gameObject.GetComponent<RectTransform>().anchoredPosition.x + 276.0f) / 552.0f;
			setPositionFromData (GM.seVolume);
			GC.audioSource.volume = GM.seVolume;
			GC.playSE (1);
			break;
		}
	}

	void changePos()
	{
		// Puts the knob at the pointer x in screen space, then forces anchored y to −63 and clamps
		// anchored x to ±276, the 552-unit track the volume formulas assume.
		GetComponent<RectTransform> ().position = new Vector3 (Input.mousePosition.x ,original_Y, 0.0f);
		gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 ( gameObject.GetComponent<RectTransform> ().anchoredPosition.x,-63.0f);
		if (gameObject.GetComponent<RectTransform> ().anchoredPosition.x >= 276)
		{
			gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector3 (276, gameObject.GetComponent<RectTransform> ().anchoredPosition.y, 0.0f);
		}
		else if (gameObject.GetComponent<RectTransform> ().anchoredPosition.x <= -276)
		{
			gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector3 (-276, gameObject.GetComponent<RectTransform> ().anchoredPosition.y, 0.0f);
		}
	}
		
	public void setTouchDistance()
	{
		
	
		Debug.Log( (gameObject.GetComponent<RectTransform> ().localPosition.x - 276.0f) / -552.0f * MAX_DISTANCE);
		// The mapping is inverted: local x 276 gives 0 and −276 gives MAX_DISTANCE (60); for
		// example x = 0 gives (0 − 276) / −552 · 60 = 30. It reads localPosition, where the volume
		// formulas read anchoredPosition.
		GM.touchDistance =  (gameObject.GetComponent<RectTransform> ().localPosition.x - 276.0f) / -552.0f * MAX_DISTANCE;

	
	}

	//タッチディスタンスから位置
	public void setPositionFromTouchDistance()
	{
		Debug.Log ("touch Dis " + GM.touchDistance);
		Debug.Log (GM.touchDistance / 31.0f * -552.0f + 276.0f);
	
		// Inverse of setTouchDistance: a distance of 30 gives 30 / 60 · −552 + 276 = 0.
		gameObject.GetComponent<RectTransform> ().localPosition = new Vector3 (GM.touchDistance / MAX_DISTANCE * - 552.0f + 276.0f, gameObject.GetComponent<RectTransform> ().localPosition.y, 0.0f);

	}
	//データから位置
	public void setPositionFromData(float data)
	{

		// Inverse of the volume formula: 0.25 gives 0.25 · 552 − 276 = −138, with y fixed at −63
		// as in changePos.
		gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (data * 552.0f - 276.0f,  -63.0f);
		
	}


}
