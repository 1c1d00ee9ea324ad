/*
 * Bomb blast wrapper: each initializer forwards a damage value, 150 when none is given, to the
 * itemBomCollision on the bom_fbx child. It then schedules both this object and this component for
 * destruction 0.5 s later.
 */
using UnityEngine;

public class itemBom : MonoBehaviour {

	private int bomID;

	// Use this for initialization
	void Start () {
	
	}

	public void initializeMeteo(int damage){
		gameObject.transform.FindChild ("bom_fbx").GetComponent<itemBomCollision> ().initialize (damage);
		destroyeMe ();
	}
	public void initialize( int damage){
		gameObject.transform.FindChild ("bom_fbx").GetComponent<itemBomCollision> ().initialize (damage);
		destroyeMe ();
	}
	
	public void initialize(){
		gameObject.transform.FindChild ("bom_fbx").GetComponent<itemBomCollision> ().initialize (150);
		destroyeMe ();
	}
	public void destroyeMe(){
		Destroy (gameObject,0.5f);
		Destroy (this,0.5f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
