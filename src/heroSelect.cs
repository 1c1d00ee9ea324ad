/*
 * Spins a selection model while it is both selected and active, and sets it to face y 180 when
 * deselected.
 */
using UnityEngine;

public class heroSelect : MonoBehaviour
{
    public bool selected;
    public bool activesw;
    void Start()
    {

    }

    void Update()
    {

    }


    public void setCurrentHero(bool sw)
    {
        selected = sw;

        if (!sw)
        {
            iTween.Stop(gameObject);
            gameObject.transform.localRotation = Quaternion.Euler(0, 180f, 0);
        }
    }
    public void changeCurrentHero(bool sw)
    {
        selected = sw;
        checkRotate();
    }
    private void checkRotate()
    {
        if (activesw)
        {
            if (selected)
            {
                // Each 360 degree turn calls checkRotate again on completion, so spinning repeats
                // until selected or activesw turns false.
                iTween.RotateAdd(gameObject
                               , iTween.Hash("y", 360, "easeType", "linear", "time", 3.0f, "islocal", true, "oncomplete", "checkRotate", "oncompletetarget", gameObject));
            }
        }
        
    }
    public void setActiveSW(bool sw)
    {
        activesw = sw;
    }
}
