/*
 * Eases the camera between a resting view and a raised overview while GC.nowPlaying is true,
 * always aiming at the object named cameraTarget. The change-view methods set a start height stY,
 * a goal height toY and a goal zoom toOrtho, and zero elapsedTime; Update then blends height and
 * zoom toward those goals each frame.
 */
using UnityEngine;

public class camera : MonoBehaviour
{
	private GameObject target;
	private Transform nowTarget;
	private gameController GC;
	private bool viewModeActive;
	public float originalY = 20.0f;
	public float cx = 10;
	public float OrthographicSize;
	public float toOrtho;
	public float toY;
	public float ty;
	public float stY;
	private float elapsedTime;
	public float OrthographicSizeOrigin;
	private float R;
	private float t;
    private float rate;
	
	void  Start (){
		target = GameObject.Find ("cameraTarget");
		GM.viewMode = false;
		GC = GameObject.Find ("gameController").GetComponent<gameController> ();
	}
	
    public void initialize()
    {
        setViewmode();
		viewModeActive = false;
        Camera.main.orthographic = true;
        setOrth();
        transform.localPosition = new Vector3(10, 22, -26);
        // Starting above 1 skips the height easing in Update, so the camera keeps the position
        // just set.
        elapsedTime = 1.1f;

    }
    
    public void setViewmode() {
        setParam();
        Camera.main.orthographicSize = OrthographicSize;
    }

    private void setParam() {
        toY=ty=originalY = GM.viewRotMode ? 20 : 40;
        setOrth();
    }

    public void setOrth()
    {
        // Zoom comes from GM.viewRotMode and GM.Landscape; for example, with viewRotMode false and
        // Landscape 1 the size is 10 - 4 = 6.
        OrthographicSize = toOrtho  = OrthographicSizeOrigin = GM.viewRotMode ? GM.OrthographicSize - GM.Landscape * 3:10-GM.Landscape*4;
    }
	
	void  Update (){

        if (GC.nowPlaying)
        {
            transform.LookAt(target.transform);
            transform.localPosition = new Vector3(cx, ty, -26);
            if (elapsedTime <= 1f)
            {
                ty = transform.localPosition.y;
                elapsedTime += Time.deltaTime; 
                // Smoothstep over 0.5 s: at elapsedTime 0.25, t and rate are both 0.5, so ty sits
                // midway between stY and toY; from 0.5 to 1 s it holds at toY.
                t = elapsedTime / 0.5f; 
                if (t > 1) { t = 1; }
                rate = t * t * (3f - 2f * t);
                ty = stY * (1f - rate) + toY * rate;

                transform.localPosition=new Vector3(transform.localPosition.x,ty,transform.localPosition.z);
            }
            // Closes 15% of the remaining zoom gap per frame, so the speed depends on frame rate.
            gameObject.GetComponent<Camera>().orthographicSize += (toOrtho - gameObject.GetComponent<Camera>().orthographicSize) * 0.15f;
        }
	}

	public void changeViewOn(){
		// Ignored while already in overview or while the player is moving or attacking.
		if (!GM.viewMode && !GC.playerScript.nowMoving && !GC.playerScript.attack)
        {
			viewModeActive = true;
            toOrtho = 20 - GM.Landscape * 4;
			toY=60;
			stY = transform.localPosition.y;
			elapsedTime = 0;
			GM.viewMode = true;
		}
	}

	public void changeViewOff(){
		stY = transform.localPosition.y;
		elapsedTime=0;
		GM.viewMode = false;
		setParam();
	}
	public void changeViewRotOn(){
		GM.viewMode = true;

	}

	public void changeViewRotOff(){
        GM.viewMode = false;
		GM.viewRotMode = !GM.viewRotMode;
		// Stored as 1 or 0 under the key viewRotMode.
		PlayerPrefs.SetInt("viewRotMode", GM.viewRotMode?1:0);
        setViewmode();
		GC.playerScript.viewModeChange ();
	}
    
	private void  endView (){
        viewModeActive = false;
	}
	
	private void  UpdateHandler ( float  value  ){
		gameObject.GetComponent<Camera>().orthographicSize = value;
	}
}
