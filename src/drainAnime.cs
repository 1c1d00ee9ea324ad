/*
 * Animates a collect effect in the UI. setPosition places the element over a world object's screen
 * position, initialize flies it along a two-point iTween path toward a fixed spot chosen by kind
 * and GM.Landscape, and endAnime2 destroys it when the tween ends. setPosition must come before
 * initialize, because the tween starts from the current position and kind 3 reads the delay stored
 * there.
 */
using UnityEngine;
using UnityEngine.UI;

public class drainAnime : MonoBehaviour {

	private Transform targetTrans;
    private RectTransform parentRectTrans;
    private Camera uiCamera;
    private Vector2 localPos;
    private float delay;
    private float yoff;
	// Use this for initialization
	void Start () {
        // Forces unit scale, whatever scale the element was spawned with.
        transform.localScale = new Vector3(1, 1, 1);
    }
	
    /// <summary>
    /// yoff and delay persist in fields; the shorter overloads keep earlier values, 0 by default.
    /// </summary>
    public void setPosition(Transform trans,float yoff,float delay)
    {
        this.yoff = yoff;
        this.delay = delay;
        setPosition(trans);
    }
    public void setPosition(Transform trans,float yoff)
    {
        this.yoff = yoff;
        setPosition(trans);
    }
    public void setPosition(Transform trans)
    {
        // Expects a Canvas three parents up; its worldCamera is passed so the conversion matches
        // that canvas.
        parentRectTrans = (RectTransform)GetComponent<RectTransform>().parent.parent.parent;
        uiCamera = parentRectTrans.GetComponent<Canvas>().worldCamera;
        Vector3 screenPos = Camera.main.WorldToScreenPoint(trans.position);

        localPos = Vector2.zero;
        // The world point goes to screen space via the main camera, then into the canvas
        // rectangle's local coordinates, and from there back to the world position the element takes.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTrans, screenPos, uiCamera, out localPos);
        
        this.transform.position = parentRectTrans.TransformPoint(new Vector3(localPos.x, localPos.y+yoff, 1));
    }


    public void initialize(int kind)
    {
        
        // Index 0 is a random waypoint and index 1 the fixed end point, measured from
        // ScreenHeight/2 or ScreenWidth/2; for example, ScreenHeight 1334 puts kind 1's portrait
        // end at y = -104 + 667 = 563.
        Vector3[] pathPosition = new Vector3[2];
        // Any kind other than 1 to 3 starts no tween, so endAnime2 never runs and the object
        // stays.
        switch (kind)
        {
            case 1:
                if (GM.Landscape == 0)
                {
                    pathPosition[0] = new Vector3(Random.Range(-350.0f, -100.0f), Random.Range(GM.ScreenHeight / 4.0f - 200, GM.ScreenHeight / 4.0f - 100), 0);
                    pathPosition[1] = new Vector3(-420.0f, -104.0f+GM.ScreenHeight/2, 0);
                }else {
                    // The integer arguments select the int overload, so y is a whole number from
                    // 150 to 249.
                    pathPosition[0] = new Vector3(Random.Range(-400.0f, -300.0f), Random.Range(150, 250), 0);
                    pathPosition[1] = new Vector3(GM.ScreenWidth / 2.0f*-1+50, GM.ScreenHeight / 2 - 50, 0);
                }
                // When the tween finishes, iTween calls endAnime2, which destroys the object.
                iTween.MoveTo(gameObject, iTween.Hash("path", pathPosition
                                               , "easeType", "easeInQuad"
                                               , "islocal", true
                                               , "time", Random.Range(0.8f,1.0f)
                                               , "oncomplete", "endAnime2"
                                               , "oncompleteparams", "Complete")
                                             );
                break;
            case 2:
                if (GM.Landscape == 0)
                {
                    pathPosition[0] = new Vector3(Random.Range(-100.0f, 300.0f), Random.Range(GM.ScreenHeight / 4.0f - 200, GM.ScreenHeight / 4.0f - 100), 0);
                    pathPosition[1] = new Vector3(-200.0f, -75 + GM.ScreenHeight / 2, 0);
                }else {
                    pathPosition[0] = new Vector3(Random.Range(-150.0f, 300.0f), Random.Range(100, 250), 0);
                    pathPosition[1] = new Vector3(-152, -38+GM.ScreenHeight/2, 0);
                }
                iTween.MoveTo(gameObject,iTween.Hash("path",pathPosition
                                                ,"easeType","easeOutCubic"
                                                ,"islocal",true
                                                ,"time",Random.Range(0.7f,0.9f)
                                                ,"oncomplete","endAnime2"
                                                ,"oncompleteparams","Complete")
                                                );
                break;
            case 3:
                if (GM.Landscape == 0)
                {
                    pathPosition[0] = new Vector3(Random.Range(-100.0f, 150.0f), Random.Range(GM.ScreenHeight / 4.0f - 50, GM.ScreenHeight / 4.0f + 150), 0);
                    pathPosition[1] = new Vector3(395, -188+GM.ScreenHeight/2, 0);
                }else {
                    pathPosition[0] = new Vector3(Random.Range(GM.ScreenWidth*0.2f, GM.ScreenWidth / 2.0f*0.35f), Random.Range(GM.ScreenHeight / 4.0f - 50, GM.ScreenHeight / 4.0f + 200), 0);
                    pathPosition[1] = new Vector3(GM.ScreenWidth / 2 - 100, -188 + GM.ScreenHeight / 2, 0);
                }
                iTween.MoveTo(gameObject, iTween.Hash("path", pathPosition
                                               , "easeType", "easeInOutCubic"
                                               , "islocal", true
                                               , "time", 1.0f+delay
                                               , "oncomplete", "endAnime2"
                                               , "oncompleteparams", "Complete")
                                             );
                break;
        }
        
	}
	// Update is called once per frame
	void Update () {
	
	}
	void endAnime2(){
		GameObject.Destroy(this.gameObject);
	}
}
