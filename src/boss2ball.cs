using UnityEngine;

/// <summary>
/// On a boss's extra body parts (colliders tagged "bossOp"): Head is the boss object whose bossController takes the hits.
/// </summary>
public class boss2ball : MonoBehaviour {
	public GameObject Head;
}
