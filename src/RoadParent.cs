/*
 * Loads road sprites, spawns chips from the RoadChip prefab on a 0.32 world-unit grid under this
 * object, and shows or hides them by where their centres fall relative to the world origin.
 * ChangeScr fills the sprite list and resets the chip lists, so it must run before SetChip.
 * OfsRoad moves the parent and then culls, while CullingRoad culls at the parent's current
 * position. Both skip the pass while the parent stays within the same 0.32-unit cell. The id
 * overloads of SetChip change an existing chip's sprite and tint, and one of them also moves its
 * Con child.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadParent : MonoBehaviour
{

	public int folder;

	private int roadp = -1;
	
	private List<GameObject> chipGO = new List<GameObject>(128*128);
	/// <summary>
	/// Last visibility set on each chip, parallel to chipGO, so SetActive is called only on a
	/// change.
	/// </summary>
	private List<bool> chipGO_en = new List<bool>(128*128);
	/// <summary>
	/// Grid coordinates of each chip, used to recompute its centre during culling.
	/// </summary>
	private List<Vector2> chipGO_pos = new List<Vector2>(128*128);
	private List<Sprite> Chr = new List<Sprite>(12*16);
	
	private int x_old_div,y_old_div;
	
	public void ChangeScr(int p){
		// Sprites are reloaded only when p changes. Folder 0 loads the same shared sheet for every
		// p, while folder 1 loads a separate sheet per p.
		if (roadp != p) {
			Sprite[] s = null;
			switch(folder){
				case 0:
					s=Resources.LoadAll<Sprite>("Images/groad/road"); 
					
						Chr.Clear ();
						 // Gathers road_0, road_1 and onward until the first missing name, so a
						 // gap drops every later sprite.
						 for (int i = 0;;i++){
							Chr.Add(System.Array.Find (s, (sprite) => sprite.name.Equals("road_"+i.ToString()))); 
							if (Chr[Chr.Count-1] == null){
								Chr.RemoveAt(Chr.Count-1);
								break;
							}
						}
					break;
				case 1:
					s=Resources.LoadAll<Sprite>("Images/mroad/mroad_"+p.ToString("D2")); 
					
						Chr.Clear ();
						 for (int i = 0;;i++){
							Chr.Add(System.Array.Find (s, (sprite) => sprite.name.Equals("mroad_"+p.ToString("D2")+"_"+i.ToString()))); 
							if (Chr[Chr.Count-1] == null){
								Chr.RemoveAt(Chr.Count-1);
								break;
							}
						}
					break;
			}
		}
		ClrRoad();
		
		chipGO.Clear();
		chipGO_en.Clear();
		chipGO_pos.Clear();
		
		roadp = p;
		
		// -257 forces the next cull pass unless the parent's cell equals -257.
		x_old_div = -257;
		y_old_div = -257;
	}
	
	public void SetChip(int x,int y,int num,int conx,int cony,float tr,float tg,float tb){
		int i=chipGO.Count;
		GameObject chip=null;
		GameObject cpGO = Resources.Load ("Prefabs/RoadChip") as GameObject;
		// The 0.5 puts the chip at its cell centre, so cell (2,1) lands at local position (0.8,
		// 0.48).
		Vector3 offset=new Vector3((x+0.5f)*0.01f*32,(y+0.5f)*0.01f*32,0);

		chip = Instantiate (cpGO) as GameObject;
		chip.name = "RoadChip_"+i;
		chip.transform.parent = transform;
		chip.transform.localPosition = offset;
		chip.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		chipGO.Add(chip);
		// Begins with the active state the prefab instance already has.
		chipGO_en.Add(chipGO[i].activeSelf);
		chipGO_pos.Add(new Vector2(x,y));
		var g = chipGO[i].GetComponent<RoadChip>();
		g.SetChip(Chr[num],new Color(tr, tg, tb, 1));
		g.SetCon(conx,cony);

	}

	public void SetChip(int id,int num,int conx,int cony,float tr,float tg,float tb){
		var g = chipGO[id].GetComponent<RoadChip>();
		g.SetChip(Chr[num], new Color(tr, tg, tb, 1));
		g.SetCon(conx,cony);
	}

	public void SetChip(int id,int num,float tr,float tg,float tb){
		chipGO[id].GetComponent<RoadChip>().SetChip(Chr[num], new Color(tr, tg, tb, 1));
	}

	public void ClrRoad(){

		for (int i=0;i<chipGO.Count;i++){
			// SetActive(false) hides the chip at once, because Destroy takes effect only at the
			// end of the frame.
			chipGO[i].SetActive(false);
			Destroy(chipGO[i]);
		}

	}

	public void OfsRoad(Vector3 pos){

		transform.position=pos;

		// Cell steps are 0.32 world units: pos.x 0.30 falls in cell 0 and 0.33 in cell 1.
		if (x_old_div != Mathf.FloorToInt(pos.x*100/32) || y_old_div != Mathf.FloorToInt(pos.y*100/32)){
			for (int i=0;i<chipGO.Count;i++){

				var xp=pos.x+(chipGO_pos[i].x+0.5f)*0.32f;
				var yp=pos.y+(chipGO_pos[i].y+0.5f)*0.32f;
				if (chipGO_en[i]){
					// The window is x in [-2.4, 2.4) and y in [-1.6, 1.6). With the parent at the
					// origin, chip x 6 has its centre at 2.08 and is shown, while chip x 8 at 2.72
					// is hidden.
					if (xp < -2.4f || 2.4f <= xp || yp < -1.6f || 1.6f <= yp){
						chipGO[i].SetActive(false);
						chipGO_en[i] = false;
					}
				}
				else {
					if (-2.4f <= xp && xp < 2.4f && -1.6f <= yp && yp < 1.6f){
						chipGO[i].SetActive(true);
						chipGO_en[i] = true;
					}
				}
			}
		}
		
		// Recorded on every call, even when the pass was skipped.
		x_old_div = Mathf.FloorToInt(pos.x*100/32);
		y_old_div = Mathf.FloorToInt(pos.y*100/32);
		
	}
	
	public void CullingRoad(){

		var pos = transform.position;

		if (x_old_div != Mathf.FloorToInt(pos.x*100/32) || y_old_div != Mathf.FloorToInt(pos.y*100/32)){
			for (int i=0;i<chipGO.Count;i++){
				
				var xp=pos.x+(chipGO_pos[i].x+0.5f)*0.32f;
				var yp=pos.y+(chipGO_pos[i].y+0.5f)*0.32f;
				if (chipGO_en[i]){
					if (xp < -2.4f || 2.4f <= xp || yp < -1.6f || 1.6f <= yp){
						chipGO[i].SetActive(false);
						chipGO_en[i] = false;
					}
				}
				else {
					if (-2.4f <= xp && xp < 2.4f && -1.6f <= yp && yp < 1.6f){
						chipGO[i].SetActive(true);
						chipGO_en[i] = true;
					}
				}
			}
		}
		
		x_old_div = Mathf.FloorToInt(pos.x*100/32);
		y_old_div = Mathf.FloorToInt(pos.y*100/32);
	}

	/// <summary>
	/// Sets the draw order of one chip, chosen by its list index.
	/// </summary>
	public void PrioRoad_Point(int id,int prio){

		chipGO[id].GetComponent<SpriteRenderer>().sortingOrder = prio;
	}
}
