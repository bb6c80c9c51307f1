/*
 * Builds a minimap of road chips as children of this object, each an instance of the MmRoadChip
 * prefab tinted with an opaque colour and placed on a grid of 0.06 world units per cell. ChangeScr
 * destroys the current chips and empties the list before a new set is added, and the id overload
 * of SetChip recolours an existing chip by its list index.
 */
using System.Collections.Generic;
using UnityEngine;

public class MmRoadParent : MonoBehaviour
{

	private List<GameObject> chipGO = new List<GameObject>(128*128);

	public void ChangeScr(int p){
		ClrMmRoad();
		chipGO.Clear();
	}
	public void SetChip(int x,int y,float tr,float tg,float tb){
		int i=chipGO.Count;
		GameObject chip=null;
		GameObject cpGO = Resources.Load ("Prefabs/MmRoadChip") as GameObject;
		// Grid cell (3,2) lands at local position (0.18, 0.12).
		Vector3 offset=new Vector3(x*0.01f*6,y*0.01f*6,0);

		chip = Instantiate (cpGO) as GameObject;
		chip.name = "RoadChip_"+i;
		chip.transform.parent = transform;
		chip.transform.localPosition = offset;
		chip.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		chipGO.Add(chip);
		chipGO[i].GetComponent<BGChip>().SetChip(new Color(tr, tg, tb, 1));

	}

	public void SetChip(int id,float tr,float tg,float tb){
		chipGO[id].GetComponent<BGChip>().SetChip(new Color(tr, tg, tb, 1));
	}

	public void ClrMmRoad(){

		 for (int i=0;i<chipGO.Count;i++){
			chipGO[i].SetActive(false);
			Destroy(chipGO[i]);
		}

	}

	public void OfsMmRoad(Vector3 pos){

		transform.position=pos;
	}
}
