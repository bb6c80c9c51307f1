/*
 * Applies a sprite and tint, or a tint alone, to this object's SpriteRenderer for one background
 * cell.
 */
using UnityEngine;

public class BGChip : MonoBehaviour
{
    public void SetChip(Sprite chr, Color clr)
    {
        GetComponent<SpriteRenderer>().sprite = chr;
        GetComponent<SpriteRenderer>().color = clr;
    }
    public void SetChip(Color clr)
    {
        GetComponent<SpriteRenderer>().color = clr;
    }
}
