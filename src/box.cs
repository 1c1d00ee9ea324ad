using UnityEngine;

public class box : MonoBehaviour {

	public int x;
	public int y;
	public bool nowFall;

	public void initialize (int x, int y, int boxtype, int id, int option) { }
	public bool moveCheck (int x, int y, int direction) { return false; }
	public bool pitaFallCheck () { return false; }
	public void checkSwitch (int xy) { }
	public void reUP () { }
	public void resetPosition () { }
}
