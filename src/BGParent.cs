/*
 * Builds and drives a tiled background made of one child GameObject per cell. ChangeScr loads the
 * numbered sprites for a background page, destroys the previous grid and creates a new w by h
 * grid. The other methods address cells by the row-major index y*width+x into the shared chipGO
 * list. OfsBG and CullingBG show or hide cells against a fixed rectangle, but only when the
 * position has moved into a new 0.16-unit cell, and keep chipGO_en in step with each change.
 * ChangeScr must run before any other call, because the grid sizes start at zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BGParent : MonoBehaviour
{
    /// <summary>
    /// Page whose sprites are in Chr; it starts at -1 so that a first ChangeScr with any
    /// non-negative page loads sprites.
    /// </summary>
    private int bgp = -1;
    public int folder;

    private List<GameObject> chipGO = new List<GameObject>(16384);
    /// <summary>
    /// Mirrors each chip's active state, so the culling passes can read it without querying the
    /// GameObject.
    /// </summary>
    private List<bool> chipGO_en = new List<bool>(16384);
    private List<Sprite> Chr = new List<Sprite>(192);
    private int bgw;
    private int bgh;
    /// <summary>
    /// Last cell index, floor(pos/0.16), which lets the culling passes skip work while the position
    /// stays within one cell.
    /// </summary>
    private int x_old_div;
    private int y_old_div;
    public void ChangeScr(int w,int h,int p)
    {
        int i,j;
        GameObject chip = null;
        Sprite[] images;
        if (bgp != p)
        {
            // A folder other than 0 or 1 leaves Chr as it was, but bgp still becomes p below.
            switch (folder)
            {
                case 0:
                    images = Resources.LoadAll<Sprite>("Images/gbackg/backg_" + p.ToString("D2"));
                    Chr.Clear();
                    // Collects sprites named backg_NN_0, backg_NN_1 and so on until the first
                    // missing index; for p=3 it looks for backg_03_0 first, and a gap ends the
                    // list there.
                    for (i = 0; true; i++)
                    {
                        Chr.Add(Array.Find(images, sprite => sprite.name.Equals("backg_" + p.ToString("D2") + "_" + (i).ToString())));
                        if (Chr[Chr.Count-1] == null)
                        {
                            Chr.RemoveAt(Chr.Count - 1);
                            break;
                        }
                    }
                    break;
                case 1:
                    images = Resources.LoadAll<Sprite>("Images/mbackg/mbackg_" + p.ToString("D2"));
                    Chr.Clear();
                    for (i = 0; true; i++)
                    {
                        // The same scan, using the mbackg prefix.
                        Chr.Add(Array.Find(images, sprite => sprite.name.Equals("mbackg_" + p.ToString("D2") + "_" + (i).ToString())));
                        if (Chr[Chr.Count - 1] == null)
                        {
                            Chr.RemoveAt(Chr.Count - 1);
                            break;
                        }
                    }
                    break;
            }
        }
        // ClrBG walks the old grid with the old bgw and bgh, so it must run before the lists are
        // cleared and the sizes are replaced.
        ClrBG();
        chipGO.Clear();
        chipGO_en.Clear();
        for (i = 0; i < h; i++)
        {
            for (j = 0; j < w; j++)
            {
                GameObject prefab = Resources.Load("Prefabs/BGChip") as GameObject;
                // Cells are 0.16 units apart in local space (j*0.01*16), which is the same step
                // the culling passes use.
                Vector3 vector = new Vector3((float)(j * 0.01F) * 16, (float)(i * 0.01F) * 16, 0F);
                chip = Instantiate(prefab) as GameObject;
                chip.name = "BGChip_" + i.ToString() + "_" + j.ToString();
                chip.transform.parent = this.transform;
                chip.transform.localPosition = vector;
                chip.transform.localScale = new Vector3(0.01F, 0.01F, 0.01F);
                chipGO.Add(chip);
                // The enabled flag starts from the prefab's own active state.
                chipGO_en.Add(chipGO[i * w + j].activeSelf);
            }
        }
        bgw = w;
        bgh = h;
        bgp = p;
        // Reset so that the next OfsBG or CullingBG runs its pass, unless the position happens to
        // fall in cell -257.
        x_old_div = -257;
        y_old_div = -257;
    }
    public void SetChip(int x,int y,int num,float tr,float tg,float tb)
    {
        // Uses the row-major index; num must be within the sprites loaded for the current page,
        // and alpha is fixed at 1.
        chipGO[y * bgw + x].GetComponent<BGChip>().SetChip(Chr[num], new Color(tr, tg, tb, 1F));
    }
    public void FillChip(int sx,int sy,int ex,int ey,int num,float tr,float tg,float tb)
    {
        // Both ranges are inclusive: sx=0 and ex=2 fill three columns.
        for (int i = sy; i <= ey; i++)
        {
            for (int j = sx; j <= ex; j++)
            {
                SetChip(j, i, num, tr, tg, tb);
            }
        }
    }
    public void ClrBG()
    {
        for (int i = 0; i < bgh; i++)
        {
            for (int j = 0; j < bgw; j++)
            {
                chipGO[i * bgw + j].SetActive(false);
                Destroy(chipGO[i * bgw + j]);
            }
        }
    }
    public void OfsBG(Vector3 pos)
    {
        this.transform.position = pos;
        // The cell index is floor(pos*100/16): x=0.10 gives 0 and x=0.20 gives 1, so moving from
        // 0.10 to 0.20 triggers a pass but moving from 0.10 to 0.15 does not.
        if (x_old_div != Mathf.FloorToInt(pos.x *100/ 16) || y_old_div != Mathf.FloorToInt(pos.y *100/ 16))
        {
            for (int i = 0; i < bgh; i++)
            {
                for (int j = 0; j < bgw; j++)
                {
                    // Gives the cell's position in world units, from the parent position and the
                    // 0.16 spacing.
                    float x=pos.x+j*0.16F;
                    float y=pos.y+i*0.16F;
                    if(chipGO_en[i * bgw + j])
                    {
                        // An active cell outside x in [-2.3200002, 135/62.5) and y in [-95/62.5,
                        // 85/62.5) is hidden; the else branch shows an inactive cell that lies
                        // inside that range.
                        if (x < -2.3200002F || 135F / 62.5F <= x || y < -95F / 62.5F || 85F / 62.5F <= y)
                        {
                            chipGO[i * bgw + j].SetActive(false);
                            chipGO_en[i * bgw + j] = false;
                        }
                    } 
                    else
                    {
                        if (-2.3200002F <= x && x < 135F / 62.5F && -95F / 62.5F <= y && y < 85F / 62.5F)
                        {
                            chipGO[i * bgw + j].SetActive(true);
                            chipGO_en[i * bgw + j] = true;
                        }
                    }
                }
            }
        }
        // Stored on every call, whether or not a pass ran.
        x_old_div = Mathf.FloorToInt(pos.x * 100 / 16);
        y_old_div = Mathf.FloorToInt(pos.y * 100 / 16);
    }
    public void CullingBG()
    {
        // Runs the same pass as OfsBG, but on the current position and without moving the object.
        Vector3 pos = this.transform.position;
        if (x_old_div != Mathf.FloorToInt(pos.x * 100 / 16) || y_old_div != Mathf.FloorToInt(pos.y * 100 / 16))
        {
            for (int i = 0; i < bgh; i++)
            {
                for (int j = 0; j < bgw; j++)
                {
                    float x = pos.x + j*0.16F;
                    float y = pos.y + i*0.16F;
                    if (chipGO_en[i * bgw + j])
                    {
                        if (x < -2.3200002F || 135F/62.5F <= x || y < -95F / 62.5F || 85F/62.5F <= y)
                        {
                            chipGO[i * bgw + j].SetActive(false);
                            chipGO_en[i * bgw + j] = false;
                        }
                    }
                    else
                    {
                        if (-2.3200002F <= x && x < 135F / 62.5F && -95F / 62.5F <= y && y < 85F / 62.5F)
                        {
                            chipGO[i * bgw + j].SetActive(true);
                            chipGO_en[i * bgw + j] = true;
                        }
                    }
                }
            }
        }
        x_old_div = Mathf.FloorToInt(pos.x * 100 / 16);
        y_old_div = Mathf.FloorToInt(pos.y * 100 / 16);
    }
    public void PrioBG(int prio)
    {
        for (int i = 0; i < bgh; i++)
        {
            for (int j = 0; j < bgw; j++)
            {
                // Applies one sorting order to every cell; PrioBG_Point can then override a single
                // cell.
                chipGO[i * bgw + j].GetComponent<SpriteRenderer>().sortingOrder = prio;
            }
        }
    }
    public void PrioBG_Point(int x,int y,int prio)
    {
        chipGO[y * bgw + x].GetComponent<SpriteRenderer>().sortingOrder = prio;
    }
}
