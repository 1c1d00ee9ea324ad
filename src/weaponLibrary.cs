/*
 * Component holding one weapon's shop data. job defaults to an empty array rather than null.
 */
using UnityEngine;

/// <summary>
/// ショップ武器用
/// 職業データ参照用クラス
/// </summary>
public class weaponLibrary : MonoBehaviour
{
	public int objectID = 0;
	public string name;
	public int minAttack;
	public int maxAttack;
	public int critical;
	public int element;
	public int effect;
	public int[] job = new int[0];
}
