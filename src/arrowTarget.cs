using UnityEngine;

public class arrowTarget : MonoBehaviour {
	//自分を参照させる用
	private gameController GC;
	private eventAction ea;
	// Use this for initialization
	void Start () {
		GC = GameObject.Find("gameController").GetComponent<gameController>();
	}
	
	public void initialize(eventAction ea){
		this.ea = ea;
	}
	/// <summary>
	/// 参照を渡すメソッド用
	/// </summary>
	public void hitArrow(){
		GC.actionEvent(ea);
	}

	
	// Update is called once per frame
	void Update () {
	
	}
}
