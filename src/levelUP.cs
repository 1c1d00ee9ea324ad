using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Shows a text at tgt that changes colour every frame and moves linearly over 1 s, destroying
/// itself when the move completes.
/// </summary>
public class levelUP : MonoBehaviour {
		private Vector2  localPos;
		// Use this for initialization
		void Start () {
		this.transform.localScale=new Vector3(1,1,1);
		
	
		}
		void Update(){
			// Random.Range(0,2) on ints returns 0 or 1, so each channel is fully off or on, giving
			// eight possible colours.
			this.GetComponent<Text> ().color = new Color( Random.Range(0,2),  Random.Range(0,2),  Random.Range(0,2));
		}
		public void setPosition(Vector3 tgt,string tx,float upto)
		{
			this.GetComponent<Text>().text=tx;
			gameObject.GetComponent<RectTransform>().anchoredPosition=localPos=new Vector2(tgt.x,tgt.y);
			LeanTween.move(gameObject.GetComponent<RectTransform>(), new Vector3(localPos.x, localPos.y+upto,0.0f),1.0f).setEase(LeanTweenType.linear).setOnComplete( () =>{ endAnime( ); }  );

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
