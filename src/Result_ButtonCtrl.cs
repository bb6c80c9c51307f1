/*
 * Runs the results screen for four players. It fills a text table from Game_Main's result arrays,
 * shows each rank's character sprite, animates the top three ranks, and returns to the title scene
 * after any key. Slot k of myTR and mySR is the figure for rank k, found as objects named Pl_0 to
 * Pl_3. myChr holds six frames per player, so player i's frames start at i*6.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Result_ButtonCtrl : MonoBehaviour
{

	/// <summary>
	/// Per-rank animation counters, starting at -1 so the first Update advances them to 0.
	/// </summary>
	private int[] anit = new int[4];
	private Transform[] myTR = new Transform[4];
	private SpriteRenderer[] mySR = new SpriteRenderer[4];
	
	/// <summary>
	/// -1 until a key is pressed, then 0.
	/// </summary>
	private int pushbtnnum;
	private int pushbtncnt;

	public Sprite[] myChr;

	private SoundManager soundM;

	void Start () {
		for (int i=0;i<4;i++){
			myTR[i] = GameObject.Find("Pl_"+i).transform;
			mySR[i] = myTR[i].GetComponent<SpriteRenderer>();
		}
		soundM = GameObject.Find("SoundManager").GetComponent<SoundManager>();

		soundM.bgmPlay(0,Enum.BGM.O_Result,0.05f*Title_ButtonCtrl.bgmvol);
		soundM.bgmStop(1);
	
		pushbtnnum = -1;
		// The first decrement brings this to 45, which is the frame the fade out starts.
		pushbtncnt=46;
		
		// Six labelled rows with one column per player, each value padded to four full-width
		// characters. Ranks are stored from 0 and shown from 1.
		GameObject.Find("T_Result").GetComponent<Text>().text
			= "最終順位　　　　　│"+ChangeCounter((Game_Main.rsrank[0]+1),4,false)+"│"+ChangeCounter((Game_Main.rsrank[1]+1),4,false)+"│"+ChangeCounter((Game_Main.rsrank[2]+1),4,false)+"│"+ChangeCounter((Game_Main.rsrank[3]+1),4,false)
			+"\nかかったターン数　│"+ChangeCounter(Game_Main.rsspendturn[0],4,false)+"│"+ChangeCounter(Game_Main.rsspendturn[1],4,false)+"│"+ChangeCounter(Game_Main.rsspendturn[2],4,false)+"│"+ChangeCounter(Game_Main.rsspendturn[3],4,false)
			+"\n使ったアイテム数　│"+ChangeCounter(Game_Main.rsuseitem[0],4,false)+"│"+ChangeCounter(Game_Main.rsuseitem[1],4,false)+"│"+ChangeCounter(Game_Main.rsuseitem[2],4,false)+"│"+ChangeCounter(Game_Main.rsuseitem[3],4,false)
			+"\n追い抜いた回数　　│"+ChangeCounter(Game_Main.rslead[0],4,false)+"│"+ChangeCounter(Game_Main.rslead[1],4,false)+"│"+ChangeCounter(Game_Main.rslead[2],4,false)+"│"+ChangeCounter(Game_Main.rslead[3],4,false)
			+"\n追い抜かれた回数　│"+ChangeCounter(Game_Main.rsdislead[0],4,false)+"│"+ChangeCounter(Game_Main.rsdislead[1],4,false)+"│"+ChangeCounter(Game_Main.rsdislead[2],4,false)+"│"+ChangeCounter(Game_Main.rsdislead[3],4,false)
			+"\n１位でいたターン数│"+ChangeCounter(Game_Main.rstopturn[0],4,false)+"│"+ChangeCounter(Game_Main.rstopturn[1],4,false)+"│"+ChangeCounter(Game_Main.rstopturn[2],4,false)+"│"+ChangeCounter(Game_Main.rstopturn[3],4,false);

		for (int i=0;i<4;i++){
			anit[i]=-1;
		}
		
		// Ranks 0 and 1 start on frame 0, rank 2 on frame 3 and rank 3 on frame 5. Rank 3 keeps
		// that frame, since Update does not animate it.
		for (int i=0;i<4;i++){
			switch(Game_Main.rsrank[i]){
				case 0:
					mySR[0].sprite = myChr[i*6];
					break;
				case 1:
					mySR[1].sprite = myChr[i*6];
					break;
				case 2:
					mySR[2].sprite = myChr[i*6+3];
					break;
				case 3:
					mySR[3].sprite = myChr[i*6+5];
					break;
			}
		}	

		FadeChange.isFadeIn = true;
	}

	void Update () {

			for (int i=0;i<4;i++){
				if (Game_Main.rsrank[i]==0){
					// 48-frame cycle. For 16 frames y is held at 0.2 on frame 0. For the next 32
					// frames, on frame 1, y gains (32 - anit) * 0.0025 per frame, rising while
					// that term is positive and falling once it turns negative.
					anit[0]=(anit[0]+1)%48;
					if (anit[0] < 16){
						myTR[0].position = new Vector3(myTR[0].position.x,0.2f,0);
					}
					else{
						myTR[0].position = new Vector3(myTR[0].position.x,myTR[0].position.y+((16-(anit[0]-16))*0.0025f),0);
					}
					mySR[0].sprite = myChr[i*6+Mathf.Min(anit[0]/16,1)];
				}
				else if (Game_Main.rsrank[i]==1){
					// 32-frame cycle that switches between frames 0 and 2 every 16 frames.
					anit[1]=(anit[1]+1)%32;
					mySR[1].sprite = myChr[i*6+(anit[1]/16)*2];
				}
				else if (Game_Main.rsrank[i]==2){
					anit[2]=(anit[2]+1)%96;
					// 96-frame cycle: frame 3 for 32 frames, then frame 4 for 64.
					mySR[2].sprite = myChr[i*6+Mathf.Min(anit[2]/32,1)+3];
				}
			}
			
		if (pushbtnnum == -1) {
			if (Input.anyKey){	
				soundM.sePlay(Enum.SE.Sy_Cancel,0.075f*Title_ButtonCtrl.sevol);
				pushbtnnum = 0;
			}
		}
		else {
			pushbtncnt--;
			// The fade out starts on the frame after the key press, and the title scene loads 45
			// frames later.
			if (pushbtncnt == 45) {
				FadeChange.isFadeOut = true;
			}
			else if (pushbtncnt <= 0) {
				// Keeps the sound manager alive through the load of the title scene.
				DontDestroyOnLoad(GameObject.Find("SoundManager"));

				soundM.bgmStop(0);
				soundM.bgmStop(1);

				SceneManager.LoadScene("title");
			}
		}
	}

	/// <summary>
	/// Formats val as a right-aligned string of digit full-width digits, working from the lowest
	/// digit up and prepending each one. Leading zeros become full-width spaces unless topzero is
	/// set, and the units digit always shows. Example: 305 with 4 digits gives a space then ３０５.
	/// Values longer than digit keep only their lowest digits, so 12345 gives ２３４５.
	/// </summary>
	public static string ChangeCounter(int val,int digit,bool topzero){
		string b="";
		for (var i=0;i<digit;i++){
			switch(Mathf.FloorToInt(val/Mathf.Pow(10,i))%10){
				case 0: 
					// A zero is printed if padding is asked for, if it is the units digit, or if a
					// nonzero digit remains above it.
					if (topzero || i==0 || Mathf.FloorToInt(val/Mathf.Pow(10,i+1)) > 0){ b="０"+b; }
					else {b="　"+b;}
					break;
				case 1: b="１"+b; break;
				case 2: b="２"+b; break;
				case 3: b="３"+b; break;
				case 4: b="４"+b; break;
				case 5: b="５"+b; break;
				case 6: b="６"+b; break;
				case 7: b="７"+b; break;
				case 8: b="８"+b; break;
				case 9: b="９"+b; break;
			}
		}
		return b;
	}
	
}
