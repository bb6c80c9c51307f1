/*
 * Runs an intro screen that scrolls a background and this object's own transform on separate loops
 * and animates four character sprites. The first Enter key press, joystick button 0 press or click
 * on empty space plays a sound and starts a countdown. The countdown triggers a fade-out and then
 * loads the "title" scene, keeping the sound manager alive.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Intro_ButtonCtrl : MonoBehaviour
{

	private int pushbtnnum;
	private int pushbtncnt;
	private float b_scrollx, d_scrollx;
	public Sprite[] myChr;
	private int[] anit = new int[4];
	private SaveDataCtrl SDC = new SaveDataCtrl();
	private Transform bgTR;
	private SpriteRenderer[] mySR = new SpriteRenderer[4];
	private SoundManager soundM;

	private void Start()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			GameObject.Find("Click").GetComponent<Text>().text = "画面をタップだ！";
		}
		else
		{
			GameObject.Find("Click").GetComponent<Text>().text = "画面をクリックだ！<size=\"12\">\nＥｎｔｅｒでもＯＫ！\n</size> ";
		}
		GameObject.Find("Copyright").GetComponent<Text>().text = "(C) TJ-001951 2026-" + System.DateTime.Now.Year.ToString();
		bgTR = GameObject.Find("BG").transform;
		mySR[0] = GameObject.Find("Giko").GetComponent<SpriteRenderer>();
		mySR[1] = GameObject.Find("Mona").GetComponent<SpriteRenderer>();
		mySR[2] = GameObject.Find("Moraler").GetComponent<SpriteRenderer>();
		mySR[3] = GameObject.Find("Ci").GetComponent<SpriteRenderer>();
		soundM = GameObject.Find("SoundManager").GetComponent<SoundManager>();
		SDC.VolumeLoad();
		soundM.bgmStop(0);
		soundM.bgmStop(1);

		// -1 means no input has been accepted yet; once input is accepted, the countdown runs and
		// further input is ignored.
		pushbtnnum = -1;
		pushbtncnt = 46;
		b_scrollx = 0;
		d_scrollx = 0;
		for(int i=0;i<4;i++)
		{
			// Starting counters are 23, 20, 17 and 14, so the four characters animate out of
			// phase.
			anit[i] = 23 - i * 3;
		}
		bgTR.position = new Vector3(b_scrollx * -0.01f - 2, -1.2f, 0);
		transform.position = new Vector3(d_scrollx * -0.01f - 2, -1.2f, 0);
		for(int i=0;i<4;i++)
		{
			// Each character owns eight consecutive sprites in myChr. anit/3 picks frame 0 to 7;
			// for example, anit 23 selects index i*8+7.
			mySR[i].sprite = myChr[i * 8 + anit[i] / 3];
		}

		FadeChange.isFadeIn = true;
	}

	private void Update()
	{
		// The background steps 2 per frame and wraps after 16 frames. This object steps 1 per
		// frame and wraps after 96 frames.
		b_scrollx = (b_scrollx + 2) % 32;
		bgTR.position = new Vector3(b_scrollx * -0.01f - 2, -1.2f, 0);
		d_scrollx = (d_scrollx + 1) % 96;
		transform.position = new Vector3(d_scrollx * -0.01f - 2, -1.2f, 0);
		for(int i=0;i<4;i++)
		{
			// The counter cycles from 0 to 23, so each sprite frame shows for three updates.
			anit[i] = (anit[i] + 1) % 24;
			mySR[i].sprite = myChr[i * 8 + anit[i] / 3];
		}

		if(pushbtnnum == -1)
		{
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Joystick1Button0) ||
				Input.GetKeyDown(KeyCode.Joystick2Button0) || Input.GetKeyDown(KeyCode.Joystick3Button0))
			{
				soundM.sePlay(Enum.SE.Sy_Decision_B, 0.075f * Title_ButtonCtrl.sevol);
				pushbtnnum = 0;
			}
			else if (Input.GetMouseButtonDown(0) && Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)) == null)
			{
				soundM.sePlay(Enum.SE.Sy_Decision_B, 0.075f * Title_ButtonCtrl.sevol);
				pushbtnnum = 0;
			}
		}
		else
		{
			pushbtncnt--;
			// The counter starts at 46, so the fade-out starts on the first frame after a press
			// and the scene loads 45 frames later.
			if (pushbtncnt == 45)
			{
				FadeChange.isFadeOut = true;
			}
			else if (pushbtncnt <= 0)
			{
				DontDestroyOnLoad(GameObject.Find("SoundManager"));
				SceneManager.LoadScene("title");
			}
		}
	}
}
