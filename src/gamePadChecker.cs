/*
 * Polls the joystick list once per second and flips connected only when the state changes. While a
 * pad is attached the screen is kept awake; when none remain, the system sleep timeout is
 * restored.
 */
using UnityEngine;
using System.Collections;

public class gamePadChecker : MonoBehaviour
{

	[SerializeField]
	private GameObject[] onlyTouchObj;

	public bool connected { get; private set; }

	void Start ()
	{
		StartCoroutine (CheckForControllers ());
	}

	private IEnumerator CheckForControllers ()
	{
		// Loops for as long as the coroutine runs on this component.
		while (true) {
			string[] controllers = Input.GetJoystickNames ();
			if (!connected && controllers.Length > 0) {
				Debug.Log ("Connected");
				connected = true;
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
			} else if (connected && controllers.Length == 0) {
				Debug.Log ("Disconnected");
				connected = false;
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
			}
			yield return new WaitForSeconds (1f);
		}
	}

}
