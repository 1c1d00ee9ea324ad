/*
 * Trails the player: each frame it moves 20% of the way toward the player's position shifted one
 * unit in z and by offsetX in x, so it lags and then settles.
 */
using UnityEngine;

public class cameraTarget : MonoBehaviour
{
    private GameObject player;
    private Vector3 toPosition;
    public float offsetX = -0.5f;

	
	void  Start (){
       player = GameObject.Find("playerController");
    }
	void  Update (){
        toPosition = player.transform.position;
        toPosition.z++;
        toPosition.x += offsetX;
        transform.position += (toPosition - this.transform.position)*0.2f;
	}

    public void initPosition()
    {
        toPosition = player.transform.localPosition;
        toPosition.z++;
        toPosition.x -= 0.5f;
        transform.position=toPosition;

        Debug.Log(transform.position.x + "    " + transform.position.y);
    }
}
