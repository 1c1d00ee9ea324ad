/*
 * Plain data record for a droppable item, with no behaviour.
 */
using UnityEngine;

public class dropItem {
	public int id;
	public string name;
	public int price;
	public int imageNumber;

	public dropItem(){
	}
} 
