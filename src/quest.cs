/*
 * Plain record of one quest's kind, achievement target and reward, without logic.
 */
using UnityEngine;

public class quest  {
	public int id;
	public string message;
	public int kind;
	public int param;
	public int achieveKind;
	public int achieveParam;
	public int achieveNumber;	
	public int rewardKind;
	public int rewardParam;


	public quest() {
	}
}
