// Stands in for the SocialConnector native share plug-in: writes what would be shared to the log.
using UnityEngine;

public static class SocialConnector
{
	public static void Share (string text, string url)
	{
		Debug.Log("SocialConnector.Share: " + text + " " + url);
	}

	public static void Share (string text, string url, string imagePath)
	{
		Debug.Log("SocialConnector.Share: " + text + " " + url + " image " + imagePath);
	}
}
