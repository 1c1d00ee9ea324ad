/*
 * Shows a text that rises 80 units over 3 s with ease-in-out. It fades in over 1 s, holds, fades
 * out from 2 s to 3 s, then destroys itself. The start position depends on orientation: −250 when
 * GM.Landscape is 1, and −350 otherwise.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class dyingMessage : MonoBehaviour {
		private Vector2  localPos;
		// Use this for initialization
		void Start () {
		this.transform.localScale=new Vector3(1,1,1);

		}
		public void setPosition(string tx)
		{
			this.GetComponent<Text>().text=tx;
			if(GM.Landscape==1)  
			{
			gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(0,  -250);
			LeanTween.move(gameObject.GetComponent<RectTransform>(), new Vector3(0, -170f,0.0f),3.0f).setEase(LeanTweenType.easeInOutQuad);
			}else{
			gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(0,  -350);
			LeanTween.move(gameObject.GetComponent<RectTransform>(), new Vector3(0, -270f,0.0f),3.0f).setEase(LeanTweenType.easeInOutQuad);
			}
			// Both alpha tweens drive valuanime. The second is delayed 2 s so the fades don't
			// overlap, and its completion destroys the object.
			LeanTween.value(gameObject,0,1,1.0f).setOnUpdate( (float val)=>{ valuanime(val); } );
			LeanTween.value(gameObject,1,0,1.0f).setOnUpdate( (float val)=>{ valuanime(val); } ).setDelay(2.0f).setOnComplete( () =>{ endAnime( ); });
		}
		void valuanime(float value)
		{

			gameObject.GetComponent<Text>().color=new Color(1.0f,1.0f,1.0f,value);

		}
		void endAnime()
		{
			Destroy( gameObject );
			
		}
		IEnumerator LateStart(float time){
			
			yield return new WaitForSeconds(time);
			Destroy(gameObject);
		}
}
