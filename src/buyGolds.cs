/*
 * Sets a text message and slides it upward in local space over 1.5 seconds at constant speed, then
 * destroys its own object. The shop version rises from -900 to -200 and the town map version rises
 * from -200 to 200.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class buyGolds : MonoBehaviour
{
    Vector2 localPos;
    void Start ()
    {
    	transform.localScale = new Vector3 (1, 1, 1);
    }

// Update is called once per frame
    void Update ()
    {
    }

    public void setPosition(string tx)
    {
    	GetComponent<Text>().text = tx;
    	transform.localScale = new Vector3 (1, 1, 1);
    	
		GetComponent<RectTransform>().localPosition  = new Vector3(0, -900, 0);

		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0, -200, 0),"easeType", "linear", "islocal", true, "time", 1.5f, "oncomplete", "endAnime", "oncompleteparams", "Complete"));
    }
    public void setPositionTownmap(string tx)
    {
    	GetComponent<Text>().text = tx;
    	transform.localScale = new Vector3 (1, 1, 1);
    	
		GetComponent<RectTransform>().localPosition  = new Vector3(0, -200, 0);

		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0, 200, 0),"easeType", "linear", "islocal", true, "time", 1.5f, "oncomplete", "endAnime", "oncompleteparams", "Complete"));
    }
    /// <summary>
    /// iTween calls this by name through "oncomplete" when the move ends, so renaming it would
    /// leave the message on screen.
    /// </summary>
    void endAnime()
    {
    	Destroy(gameObject);
    }

    IEnumerator LateStart(float time)
    {
    	yield return new WaitForSeconds(time);
    	Destroy(gameObject);
    }
}
