/*
 * Empty component whose Start and Update methods do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
