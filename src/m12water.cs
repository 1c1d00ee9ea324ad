/*
 * Scrolls the main texture sideways at 0.01 units per second, wrapping to 0 past 0.063.
 */
using UnityEngine;

public class m12water : MonoBehaviour
{
    
	private Material material;
	private float x;
	void  Start (){
		x=0;
		material = gameObject.GetComponent<Renderer>().material;
	}
	void  Update (){
		material.SetTextureOffset ("_MainTex", new Vector2(x, 0));
		x+=0.01f*Time.deltaTime;
		if(x>0.063f)x=0;
	}
}
