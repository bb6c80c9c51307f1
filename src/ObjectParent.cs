/*
 * Loads a numbered sprite set for object chips, spawns chips from the BGChip prefab on a grid of
 * 0.16 world units, and shows or hides them by where they fall relative to the world origin.
 * ChangeScr must run before SetChip, since it fills the sprite list that SetChip indexes and
 * resets the chip lists. OfsObject moves the parent and then culls, while CullingObject culls at
 * wherever the parent already is. Both skip the pass while the parent stays in the same 0.16-unit
 * cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectParent : MonoBehaviour
{
	
	public int folder;
	
	private int obp = -1;
	
	private List<GameObject> chipGO = new List<GameObject>(128*128);
	/// <summary>
	/// Parallel to chipGO: the visibility each chip was last given, so culling calls SetActive only
	/// on a change.
	/// </summary>
	private List<bool> chipGO_en = new List<bool>(128*128);
	/// <summary>
	/// Grid coordinates of each chip, used to recompute its world position during culling.
	/// </summary>
	private List<Vector2> chipGO_pos = new List<Vector2>(128*128);
	private List<Sprite> Chr = new List<Sprite>(12*16);
	
	/// <summary>
	/// Cell of the parent's position at the last cull, in steps of 16 pixels.
	/// </summary>
	private int x_old_div,y_old_div;
	
	public void ChangeScr(int p){
		// Sprites are reloaded only when the set number changes, but the chips are rebuilt on
		// every call.
		if (obp != p) {
			Sprite[] s = null;
			switch(folder){
				case 0:
					s=Resources.LoadAll<Sprite>("Images/gobject/ob_"+p.ToString("D2")); 
					
						Chr.Clear ();
						 // Collects sprites named prefix_0, prefix_1 and so on, stopping at the
						 // first missing number, so a gap cuts off every later sprite.
						 for (int i = 0;;i++){
							Chr.Add(System.Array.Find (s, (sprite) => sprite.name.Equals("ob_"+p.ToString("D2")+"_"+i.ToString()))); 
							if (Chr[Chr.Count-1] == null){
								Chr.RemoveAt(Chr.Count-1);
								break;
							}
						}
					break;
				case 1:
					s=Resources.LoadAll<Sprite>("Images/mobject/mob_"+p.ToString("D2")); 
					
						Chr.Clear ();
						 for (int i = 0;;i++){
							Chr.Add(System.Array.Find (s, (sprite) => sprite.name.Equals("mob_"+p.ToString("D2")+"_"+i.ToString()))); 
							if (Chr[Chr.Count-1] == null){
								Chr.RemoveAt(Chr.Count-1);
								break;
							}
						}
					break;
			}
		}
		ClrObject();
		
		chipGO.Clear();
		chipGO_en.Clear();
		chipGO_pos.Clear();
		
		obp = p;
		
		// -257 makes the next cull run unless the parent's cell happens to equal -257.
		x_old_div = -257;
		y_old_div = -257;
	}
	
	public void SetChip(int num,int x,int y,float tr,float tg,float tb){
		int i=chipGO.Count;
		GameObject chip=null;
		GameObject cpGO = Resources.Load ("Prefabs/BGChip") as GameObject;

		Vector3 offset=new Vector3(x*0.01f*16,y*0.01f*16,0);

		chip = Instantiate (cpGO) as GameObject;
		chip.name = "ObjectChip_"+i;
		chip.transform.parent = transform;
		chip.transform.localPosition = offset;
		chip.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		chipGO.Add(chip);
		// Starts from the active state the prefab instance already has.
		chipGO_en.Add(chipGO[i].activeSelf);
		chipGO_pos.Add(new Vector2(x,y));
		chipGO[i].GetComponent<BGChip>().SetChip(Chr[num],new Color(tr, tg, tb, 1));

	}

	public void SetChip(int id,int num,float tr,float tg,float tb){
		chipGO[id].GetComponent<BGChip>().SetChip(Chr[num],new Color(tr, tg, tb, 1));
	}

	public void ClrObject(){
		
		for (int i=0;i<chipGO.Count;i++){
			// SetActive(false) hides the chip at once, because Destroy takes effect only at the
			// end of the frame.
			chipGO[i].SetActive(false);
			Destroy(chipGO[i]);
		}
		
	}

	public void OfsObject(Vector3 pos){
		
		transform.position=pos;
		
		// Example: a move from pos.x 0.10 to 0.15 stays in cell 0 and skips the pass, while 0.17
		// reaches cell 1 and runs it.
		if (x_old_div != Mathf.FloorToInt(pos.x*100/16) || y_old_div != Mathf.FloorToInt(pos.y*100/16)){
			for (int i=0;i<chipGO.Count;i++){
				
				var xp=pos.x+chipGO_pos[i].x*0.16f;
				var yp=pos.y+chipGO_pos[i].y*0.16f;
				if (chipGO_en[i]){
					// The window spans x from -2.64 to 2.32 and y from -1.84 to 1.36, with the
					// lower bounds inclusive. With the parent at (-1, 0), chip (10,0) sits at x
					// 0.6 and is shown.
					if (xp < -2.64f || 2.3200002f <= xp || yp < -1.8399999f || 1.36f <= yp){
						chipGO[i].SetActive(false);
						chipGO_en[i] = false;
					}
				}
				else {
					if (-2.64f <= xp && xp < 2.3200002f && -1.8399999f <= yp && yp < 1.36f){
						chipGO[i].SetActive(true);
						chipGO_en[i] = true;
					}
				}
			}
		}
		
		// Recorded on every call, even when the pass was skipped.
		x_old_div = Mathf.FloorToInt(pos.x*100/16);
		y_old_div = Mathf.FloorToInt(pos.y*100/16);
		
	}
	
	public void CullingObject(){
		
		var pos = transform.position;
		
		if (x_old_div != Mathf.FloorToInt(pos.x*100/16) || y_old_div != Mathf.FloorToInt(pos.y*100/16)){
			for (int i=0;i<chipGO.Count;i++){
				
				var xp=pos.x+chipGO_pos[i].x*0.16f;
				var yp=pos.y+chipGO_pos[i].y*0.16f;
				if (chipGO_en[i]){
					if (xp < -2.64f || 2.3200002f <= xp || yp < -1.8399999f || 1.36f <= yp){
						chipGO[i].SetActive(false);
						chipGO_en[i] = false;
					}
				}
				else {
					if (-2.64f <= xp && xp < 2.3200002f && -1.8399999f <= yp && yp < 1.36f){
						chipGO[i].SetActive(true);
						chipGO_en[i] = true;
					}
				}
			}
		}
		
		x_old_div = Mathf.FloorToInt(pos.x*100/16);
		y_old_div = Mathf.FloorToInt(pos.y*100/16);
	}

	public void PrioObject_Point(int id,int prio){

		chipGO[id].GetComponent<SpriteRenderer>().sortingOrder = prio;
	}
	/// <summary>
	/// Targets the most recently added chip, so it is meant to be called right after SetChip.
	/// </summary>
	public void PrioObject_Point(int prio){

		chipGO[chipGO.Count-1].GetComponent<SpriteRenderer>().sortingOrder = prio;
	}
}
