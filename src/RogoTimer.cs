/*
 * Runs the logo scene. It resets the stage, clears the four player flags in Game_Main and plays
 * the logo music, then fades in on frame 1, fades out on frame 200 and loads the intro scene on
 * frame 240.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Enum;

public class RogoTimer : MonoBehaviour
{
	private int rogocnt;
	
	public Sprite[] Chr;

	// Start is called before the first frame update
	void Start()
	{
		Game_Main.stage = 0;	
		for (int i=0;i<4;i++){
			Game_Main.plcom[i] = false;
		}
		
		if (PlayerPrefs.HasKey("Stage")){
			// Only when a saved Stage key exists is one of the first 12 logo sprites picked at
			// random, since Random.Range excludes 12.
			GameObject.Find("rogo").GetComponent<SpriteRenderer>().sprite = Chr[Random.Range(0,12)];
		}

		// The saved volume defaults to 10, which gives 0.5.
		GameObject.Find("SoundManager").GetComponent<SoundManager>().bgmPlay(0,Enum.BGM.O_TJ_001951,0.05f*PlayerPrefs.GetInt("BGMVolume",10));

		rogocnt = 0;
	}

	// Update is called once per frame
	void Update()
	{
		// Counts frames, so the timing follows the frame rate.
		rogocnt++;
		if (rogocnt == 1){
			FadeChange.isFadeIn = true;
		}
		else if (rogocnt == 200){
			FadeChange.isFadeOut = true;
		}
		else if (rogocnt == 240){
			SceneManager.LoadScene("intro");
		}
    }
}
