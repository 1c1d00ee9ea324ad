/*
 * Shows a boss's remaining HP fraction by scaling hpBar along X: initialize sets it instantly and
 * shows the object, while scaleTo tweens over 0.1 s.
 */
using UnityEngine;

public class bossHpBar : MonoBehaviour {
	public GameObject hpBar;
	// Use this for initialization
	void Start () {
	}

	public void initialize(float per){
		hpBar.transform.localScale = new Vector3(per,1,1);
		gameObject.SetActive (true);
	}
	public void scaleTo(float per){

		LeanTween.scale (hpBar, new Vector3 (per,1,0), 0.1f).setEase(LeanTweenType.easeOutQuad);
	}
	/// <summary>
	/// Takes a percentage; 75 becomes 0.75.
	/// </summary>
	public void scaleTo(int per){		
		LeanTween.scale (hpBar, new Vector3 (per/100f,1,0), 0.1f).setEase(LeanTweenType.easeOutQuad);
	}
	// Update is called once per frame
	void Update () {
	}
}
