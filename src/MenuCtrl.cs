using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One title menu, on a clone of Prefabs/Menu_Parent: a framed window of text, pictures and
/// selectable items. Positions are pixels from the window's centre, 100 to a unit. Items are
/// numbered in the order they are added, and each holds the item that Up, Down, Left and Right
/// lead to, in the order of Enum.Buttons, -1 for none.
/// </summary>
public class MenuCtrl : MonoBehaviour
{
	private List<GameObject> itemGO;
	private List<int[]> itemlinks;
	private List<bool> itemhorizon;
	private int cursor;
	private int menuw;
	private int menuh;
	private bool backf;
	private bool cursorsef;
	private bool guagesef;
	private GameObject backGO;
	private SoundManager soundM;

	public void MCBorn()
	{
		itemGO = new List<GameObject>();
		itemlinks = new List<int[]>();
		itemhorizon = new List<bool>();
		cursor = 0;
		backf = false;
		cursorsef = true;
		guagesef = true;
		soundM = GameObject.Find("SoundManager").GetComponent<SoundManager>();
		backGO = transform.Find("Back").gameObject;
		backGO.SetActive(false);
	}

	public void SetPosSca(int x, int y, int w, int h)
	{
		menuw = w;
		menuh = h;
		transform.position = new Vector3(x * 0.01f, y * 0.01f, 0f);
		transform.Find("Frame").localScale = new Vector3(w * 0.01f, h * 0.01f, 1f);
		transform.Find("Frame").GetComponent<SpriteRenderer>().sortingOrder = 1000;
	}

	/// <summary>
	/// Removes the menu with everything it added, at the end of the frame.
	/// </summary>
	public void Destroy()
	{
		Destroy(gameObject);
	}

	public GameObject AddAHeader(int x, int y, string text)
	{
		return AddText("AHeader", x, y, text);
	}

	public GameObject AddBHeader(int x, int y, string text)
	{
		return AddText("BHeader", x, y, text);
	}

	public GameObject AddTalk(int x, int y, int w, int h, string text)
	{
		GameObject go = AddText("Talk", x, y, text);
		go.transform.Find("Frame").localScale = new Vector3(w * 0.01f, h * 0.01f, 1f);
		return go;
	}

	public GameObject AddImage(int x, int y, Sprite sprite, float sx, float sy)
	{
		GameObject go = AddChild("Image", x, y);
		go.transform.localScale = new Vector3(sx, sy, 1f);
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		sr.sprite = sprite;
		sr.sortingOrder = 1001;
		return go;
	}

	public void AddButtonText(int x, int y, int w, int h, int[] links, string text)
	{
		AddItem(AddText("Button", x, y, text), w, h, links, false);
	}

	public void AddButtonImage(int x, int y, int w, int h, int[] links, Sprite sprite, float sx, float sy)
	{
		AddItem(AddImage(x, y, sprite, sx, sy), w, h, links, false);
	}

	/// <summary>
	/// A row across the window whose value Left and Right change.
	/// </summary>
	public void AddHorizon(int x, int y, int[] links)
	{
		AddItem(AddChild("Horizon", x, y), menuw - 8, 24, links, true);
	}

	public void SetCursor(int num)
	{
		cursor = num;
		transform.Find("Cursor").localPosition = itemGO[cursor].transform.localPosition;
	}

	public int GetCursor()
	{
		return cursor;
	}

	public void SetBack(bool b)
	{
		backf = b;
		backGO.SetActive(b);
		if (b)
		{
			// The back button sits in the window's top right corner.
			backGO.transform.localPosition = new Vector3((menuw / 2 - 12) * 0.01f, (menuh / 2 - 12) * 0.01f, 0f);
			backGO.GetComponent<Collider2D>().size = new Vector2(0.24f, 0.24f);
			backGO.GetComponent<Text>().text = "戻る";
		}
	}

	public void SetCursorSE(bool b)
	{
		cursorsef = b;
	}

	public void SetGuageSE(bool b)
	{
		guagesef = b;
	}

	public void SetHowtoGuage(bool b)
	{
		SetHint("Howto", 1, b, "←→：変更");
	}

	public void SetSoundTest(bool b)
	{
		SetHint("SoundTest", 2, b, "決定：再生");
	}

	/// <summary>
	/// Writes val right-aligned in digit full-width places, leading zeros as full-width spaces.
	/// </summary>
	public void SetCounter(GameObject obj, int val, int digit)
	{
		obj.GetComponent<Text>().text = Result_ButtonCtrl.ChangeCounter(val, digit, false);
	}

	/// <summary>
	/// Called once a frame. An arrow moves the cursor along the current item's link; Left or Right
	/// where a horizon row has no link that way changes its value; a decision key or a click on an
	/// item decides; Escape, Backspace or the back button go back once SetBack(true) was called.
	/// </summary>
	public Enum.MenuActions GetAction()
	{
		int btn = -1;
		if (Input.GetKeyDown(KeyCode.UpArrow)) btn = (int)Enum.Buttons.Up;
		else if (Input.GetKeyDown(KeyCode.DownArrow)) btn = (int)Enum.Buttons.Down;
		else if (Input.GetKeyDown(KeyCode.LeftArrow)) btn = (int)Enum.Buttons.Left;
		else if (Input.GetKeyDown(KeyCode.RightArrow)) btn = (int)Enum.Buttons.Right;
		if (btn != -1)
		{
			if (itemlinks[cursor][btn] != -1)
			{
				MoveCursor(itemlinks[cursor][btn]);
			}
			else if (itemhorizon[cursor] && btn == (int)Enum.Buttons.Left)
			{
				return Guage(Enum.MenuActions.Left);
			}
			else if (itemhorizon[cursor] && btn == (int)Enum.Buttons.Right)
			{
				return Guage(Enum.MenuActions.Right);
			}
			return Enum.MenuActions.None;
		}
		if (Game_Main.Key_Decision())
		{
			return Enum.MenuActions.Decision;
		}
		if (backf && (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace)))
		{
			return Enum.MenuActions.Back;
		}
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 tp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Collider2D col = Physics2D.OverlapPoint(tp);
			if (col != null && backf && col.gameObject == backGO)
			{
				return Enum.MenuActions.Back;
			}
			int num = col == null ? -1 : itemGO.IndexOf(col.gameObject);
			if (num != -1)
			{
				if (num != cursor)
				{
					MoveCursor(num);
				}
				if (itemhorizon[num])
				{
					// The row's left half lowers the value, its right half raises it.
					return Guage(tp.x < itemGO[num].transform.position.x ? Enum.MenuActions.Left : Enum.MenuActions.Right);
				}
				return Enum.MenuActions.Decision;
			}
		}
		return Enum.MenuActions.None;
	}

	private GameObject AddChild(string kind, int x, int y)
	{
		GameObject go = new GameObject(kind);
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(x * 0.01f, y * 0.01f, 0f);
		return go;
	}

	private GameObject AddText(string kind, int x, int y, string text)
	{
		GameObject go = AddChild(kind, x, y);
		go.GetComponent<Text>().text = text;
		return go;
	}

	/// <summary>
	/// Makes go the next item, clickable over w by h pixels.
	/// </summary>
	private void AddItem(GameObject go, int w, int h, int[] links, bool horizon)
	{
		go.GetComponent<Collider2D>().size = new Vector2(w * 0.01f, h * 0.01f);
		itemGO.Add(go);
		itemlinks.Add(links);
		itemhorizon.Add(horizon);
	}

	private void MoveCursor(int num)
	{
		SetCursor(num);
		if (cursorsef)
		{
			soundM.sePlay(Enum.SE.Sy_Select, 0.075f * Title_ButtonCtrl.sevol);
		}
	}

	private Enum.MenuActions Guage(Enum.MenuActions action)
	{
		if (guagesef)
		{
			soundM.sePlay(Enum.SE.Sy_Select, 0.075f * Title_ButtonCtrl.sevol);
		}
		return action;
	}

	/// <summary>
	/// Shows or hides a hint line under the window, row 1 or 2.
	/// </summary>
	private void SetHint(string hintname, int row, bool b, string text)
	{
		GameObject go = transform.Find(hintname).gameObject;
		go.SetActive(b);
		if (b)
		{
			go.transform.localPosition = new Vector3(0f, (-menuh / 2 - row * 16) * 0.01f, 0f);
			go.GetComponent<Text>().text = text;
		}
	}
}
