/*
 * Sets a road chip's sprite and tint, and places its child named Con at a given local position.
 */
using UnityEngine;

public class RoadChip : MonoBehaviour
{
	public void SetChip(Sprite chr,Color clr){

		GetComponent<SpriteRenderer>().sprite = chr;
		GetComponent<SpriteRenderer>().color = clr;
	}

	public void SetCon(int x,int y){

		transform.Find("Con").localPosition = new Vector3(x,y,0);
	}
}
