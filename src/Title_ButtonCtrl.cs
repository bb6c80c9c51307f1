/*
 * Runs the title screen's nested menus as a small state machine. Each frame Update reads the
 * action reported by the current MenuCtrl and, depending on which menu is open, plays a sound
 * effect, changes shared settings or calls SetMenu_Root to swap in another menu. SetMenu_Root
 * saves the outgoing menu's cursor, destroys that menu, builds the new one from the Menu_Parent
 * prefab and restores the cursor remembered for it; SetVerMenu builds the plain vertical button
 * lists. Choices are written to static fields such as Game_Main.stage, Game_Main.plcom and the
 * volumes here. Once a start or back-out is chosen, pushbtnnum leaves -1, menu input stops and a
 * frame countdown fades out and loads the next scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Title_ButtonCtrl : MonoBehaviour {

    /// <summary>
    /// Prefab loaded in Start; every menu is a fresh instance of it with its own MenuCtrl.
    /// </summary>
    private GameObject b_Pre_MP;

    /// <summary>
    /// Remembered cursor per menu, indexed by the TitleMenus value cast to int, so every such value
    /// must stay below 20. It is written when a menu is torn down and read back when that menu is
    /// rebuilt.
    /// </summary>
    private int[] coursorstack = new int[20];

    /// <summary>
    /// Created with new rather than fetched as a component; used here for FileLoad, FileDelete and
    /// VolumeSave.
    /// </summary>
    private SaveDataCtrl SDC = new SaveDataCtrl();

    /// <summary>
    /// Stage names indexed by Game_Main.stage; kept parallel to b_steps, both with 8 entries to
    /// match the modulus of 8 used when cycling stages.
    /// </summary>
    private string[] b_stage = new string[]{
        "マターリ高原",
        "快晴ビーチ",
        "ジエン庭園",
        "フサフサ山脈",
        "ヒキだるま雪原",
        "熱血火山",
        "魔王の大農園",
        "バイナリ空間",
    };

    /// <summary>
    /// Step count per stage, shown by the stage menu counter; entry i pairs with b_stage[i].
    /// </summary>
    private int[] b_steps = new int[]{
        60,
        80,
        100,
        140,
        180,
        240,
        300,
        400,
    };

    /// <summary>
    /// Volume levels 0 to 15, static so they outlive this object. Music plays at 0.05 times the
    /// level (15 gives 0.75) and effects at 0.075 times it (15 gives 1.125).
    /// </summary>
    public static int bgmvol;
    public static int sevol;
    /// <summary>
    /// -1 while menus take input; 0 loads the save and goes to the "game" scene, 1 goes to the
    /// "intro" scene.
    /// </summary>
    private int pushbtnnum;
    /// <summary>
    /// Frame countdown that runs only after pushbtnnum is set; see the else branch of Update.
    /// </summary>
    private int pushbtncnt;

    /// <summary>
    /// Menu currently open; it selects the branch in Update and the slot in coursorstack.
    /// </summary>
    private Enum.TitleMenus menunum0;
    private int menunum1;
    private int menunum2;

    /// <summary>
    /// Sound test picks: stbgm runs 0 to 11, where 0 means silence and n plays BGM value n-1; stse
    /// runs 0 to 24 and is cast straight to an SE value.
    /// </summary>
    private int stbgm;
    private int stse;

    /// <summary>
    /// Four character sprites, indexed 0 to 3 in the same order as Game_Main.plcom.
    /// </summary>
    public Sprite[] myChr;
    /// <summary>
    /// Indexed by BoolToInt of a plcom flag; the PlCom legend pairs sprite 0 with the player label
    /// and sprite 1 with the computer label.
    /// </summary>
    public Sprite[] plcomChr;
    /// <summary>
    /// Text or sprite objects that Update rewrites when a value changes. Each menu that uses it
    /// reallocates it with 2 or 4 slots, so what a slot holds depends on menunum0.
    /// </summary>
    private GameObject[] guageGO;

    /// <summary>
    /// Menu now on screen; null only before the first SetMenu_Root call.
    /// </summary>
    private MenuCtrl menuMC;

    private SoundManager soundM;

	/// <summary>
	/// soundM and b_Pre_MP must be set before SetMenu_Root builds the first menu, since building
	/// uses the prefab.
	/// </summary>
	private void Start () {
        soundM = GameObject.Find("SoundManager").GetComponent<SoundManager>();
        b_Pre_MP = Resources.Load("Prefabs/Menu_Parent") as GameObject;

        // New arrays are already zero-filled; this resets every remembered cursor to the first
        // entry.
        for(int i=0; i<20; i++) coursorstack[i] = 0;

        pushbtnnum = -1;
        // Starts at 46 so the first decrement lands on 45, the value that triggers the fade out.
        pushbtncnt = 46;
        SetMenu_Root(Enum.TitleMenus.NewCont, 0, 0);
        stbgm = 0;
        stse = 0;
        // Title music on channel 0 starts only when bgmCheck(0) returns false, so playback already
        // reported there is not restarted; channel 1 is stopped either way.
        if(!soundM.bgmCheck(0)) soundM.bgmPlay(0, Enum.BGM.O_Title, 0.05f*bgmvol);
        soundM.bgmStop(1);
        FadeChange.isFadeIn = true;
	}

    private void Update() {
		// Menu input is read only while no scene change is pending.
		if(pushbtnnum == -1) {
			switch (menunum0) {

    		case Enum.TitleMenus.NewCont:

            	switch (menuMC.GetAction()) {
					case Enum.MenuActions.Decision:
    		    		soundM.sePlay(Enum.SE.Sy_Decision_A, 0.075f*sevol);
                        // The Stage key in PlayerPrefs marks an existing save. It decides both the
                        // list built in SetMenu_Root and how cursor indexes map here: with a save,
                        // 0 is new game through the delete prompt, 1 continue, 2 options; without
                        // one, 0 is stage select and 1 options.
                        if(PlayerPrefs.HasKey("Stage")) {
                            switch(menuMC.GetCursor()) {
			                    case 0:
			                        SetMenu_Root(Enum.TitleMenus.FileDeleteReally, 0, 0);
			                        break;
			                    case 1:
			                        SetMenu_Root(Enum.TitleMenus.FileLoad, 0, 0);
			                        break;
			                    case 2:
			                        SetMenu_Root(Enum.TitleMenus.Option, 0, 0);
			                        break;
				            }
                        } else {
                            switch(menuMC.GetCursor()) {
			                    case 0:
			                        SetMenu_Root(Enum.TitleMenus.Stage, 0, 0);
			                        break;
			                    case 1:
			                        SetMenu_Root(Enum.TitleMenus.Option, 0, 0);
			                        break;
			                }
                        }
						break;
    		    	case Enum.MenuActions.Back:
    		    		soundM.sePlay(Enum.SE.Sy_Cancel, 0.075f*sevol);
    		    		// Backing out of the root menu schedules a return to the intro scene.
    		    		pushbtnnum = 1;
    		    		break;
            	}

                break;

            case Enum.TitleMenus.FileLoad:

            	switch (menuMC.GetAction()) {
					case Enum.MenuActions.Decision:
    		    		soundM.sePlay(Enum.SE.Sy_Decision_B, 0.075f*sevol);
    		    		// Start button of the saved-data summary; the countdown then loads the
    		    		// save and enters the game.
    		    		pushbtnnum = 0;
						break;
    		    	case Enum.MenuActions.Back:
    		    		soundM.sePlay(Enum.SE.Sy_Cancel, 0.075f*sevol);
    		    		SetMenu_Root(Enum.TitleMenus.NewCont, 0, 0);
    		    		break;
            	}

                break;

            case Enum.TitleMenus.FileDeleteReally:

            	switch (menuMC.GetAction()) {
					case Enum.MenuActions.Decision:
    		    		// Cursor 0 is the red delete button and 1 the keep button; this switch
    		    		// picks the sound and the next one the effect.
    		    		switch (menuMC.GetCursor()) {
                    		case 0:
		                        soundM.sePlay(Enum.SE.Pl_Sleep, 0.075f*sevol);
				            	break;
				            case 1:
		                        soundM.sePlay(Enum.SE.Sy_Decision_A, 0.075f*sevol);
				            	break;
			            }

                        switch (menuMC.GetCursor()) {
                    		case 0:
    		    				// After the save is deleted, flow goes straight to stage selection
    		    				// for a new game.
    		    				SDC.FileDelete();
                        		SetMenu_Root(Enum.TitleMenus.Stage, 0, 0);
				            	break;
				            case 1:
				                SetMenu_Root(Enum.TitleMenus.NewCont, 0, 0);
				            	break;
			            }
						break;
    		    	case Enum.MenuActions.Back:
    		    		soundM.sePlay(Enum.SE.Sy_Cancel, 0.075f*sevol);
    		    		SetMenu_Root(Enum.TitleMenus.NewCont, 0, 0);
    		    		break;
            	}

                break;

            case Enum.TitleMenus.Stage:

                switch (menuMC.GetAction()) {
                    case Enum.MenuActions.Decision:
                        soundM.sePlay(Enum.SE.Sy_Decision_A, 0.075f*sevol);
                        // Cursor 0 is the stage selector row, which reacts only to Left and Right;
                        // cursor 1 is the confirm button.
                        switch(menuMC.GetCursor()) {
                            case 1:
                                SetMenu_Root(Enum.TitleMenus.PlCom, 0, 0);
                                break;
                        }
                        break;
                    case Enum.MenuActions.Left:
                        switch(menuMC.GetCursor()) {
                            case 0:
                                // Adding 8 before subtracting keeps the result non-negative, so
                                // stage 0 wraps to 7.
                                Game_Main.stage = (Game_Main.stage+8-1)%8;
                                // Names exactly 7 characters long are wrapped in a rich-text size
                                // tag of 14 so they fit the row.
                                if(b_stage[Game_Main.stage].Length == 7) {
                                    guageGO[0].GetComponent<Text>().text = "<size=14>"+b_stage[Game_Main.stage]+"</size>";
                                } else {
                                    guageGO[0].GetComponent<Text>().text = b_stage[Game_Main.stage];
                                }
                                // Refreshes the step count shown for the newly selected stage.
                                menuMC.SetCounter(guageGO[1], b_steps[Game_Main.stage], 7);
                                break;
                        }
                        break;
                    case Enum.MenuActions.Right:
                        switch(menuMC.GetCursor()) {
                            case 0:
                                Game_Main.stage = (Game_Main.stage+1)%8;
                                if(b_stage[Game_Main.stage].Length == 7) {
                                    guageGO[0].GetComponent<Text>().text = "<size=14>"+b_stage[Game_Main.stage]+"</size>";
                                } else {
                                    guageGO[0].GetComponent<Text>().text = b_stage[Game_Main.stage];
                                }
                                menuMC.SetCounter(guageGO[1], b_steps[Game_Main.stage], 7);
                                break;
                        }
                        break;
                    case Enum.MenuActions.Back:
                        soundM.sePlay(Enum.SE.Sy_Cancel, 0.075f*sevol);
                        SetMenu_Root(Enum.TitleMenus.NewCont, 0, 0);
                        break;
                }

                break;

            case Enum.TitleMenus.PlCom:

                switch (menuMC.GetAction()) {
                    case Enum.MenuActions.Decision:
			        	// Cursors 0 to 3 are the four characters; 4 is the start button, which
			        	// gets a different sound.
			        	if(menuMC.GetCursor()!=4) {
		                    soundM.sePlay(Enum.SE.Sy_Decision_A, 0.075f*sevol);
			        	} else {
		                    soundM.sePlay(Enum.SE.Sy_Decision_B, 0.075f*sevol);
			        	}
                        switch(menuMC.GetCursor()) {
                        	case 4:
                        		pushbtnnum = 0;
                        		break;
                        	default:
                        		// Toggles player or computer for the chosen character and swaps
                        		// its marker sprite to match.
                        		Game_Main.plcom[menuMC.GetCursor()] = !Game_Main.plcom[menuMC.GetCursor()];
                        		guageGO[menuMC.GetCursor()].GetComponent<SpriteRenderer>().sprite = plcomChr[BoolToInt(Game_Main.plcom[menuMC.GetCursor()])];
                        		break;
                        }
                        break;
                    case Enum.MenuActions.Back:
                        soundM.sePlay(Enum.SE.Sy_Cancel, 0.075f*sevol);
                        SetMenu_Root(Enum.TitleMenus.Stage, 0, 0);
                        break;
                }

                break;

    		case Enum.TitleMenus.Option:

            	switch (menuMC.GetAction()) {
					case Enum.MenuActions.Decision:
                        soundM.sePlay(Enum.SE.Sy_Decision_A, 0.075f*sevol);
                        switch(menuMC.GetCursor()) {
                            case 0:
                                SetMenu_Root(Enum.TitleMenus.Volume, 0, 0);
    		    				break;
    		    			case 1:
    		    				// Title music is stopped before the sound test so tracks can be
    		    				// previewed on channel 0.
    		    				soundM.bgmStop(0);
                                SetMenu_Root(Enum.TitleMenus.Sound, 0, 0);
    		    				break;
    		    			case 2:
                                SetMenu_Root(Enum.TitleMenus.Staff, 0, 0);
    		    				break;
                        }
						break;
					case Enum.MenuActions.Back:
                        soundM.sePlay(Enum.SE.Sy_Cancel, 0.075f*sevol);
                        SetMenu_Root(Enum.TitleMenus.NewCont, 0, 0);
						break;
            	}

                break;

            case Enum.TitleMenus.Volume:

            	switch (menuMC.GetAction()) {
    		    	case Enum.MenuActions.Left:
    		    		switch (menuMC.GetCursor()) {
                    		case 0:
                                // Adding 15 and taking mod 16 steps down by one with wrap, so 0
                                // goes to 15.
                                bgmvol = (15+bgmvol)%16;
                                // Music volume is applied live; for effects a sample sound is
                                // played at the new level instead.
                                soundM.bgmVolC(0, 0.05f*bgmvol);
    		    				menuMC.SetCounter(guageGO[0], bgmvol, 2);
				            	break;
				            case 1:
                                sevol = (15+sevol)%16;
				                soundM.sePlay(Enum.SE.Sy_Select, 0.075f*sevol);
    		    				menuMC.SetCounter(guageGO[1], sevol, 2);
				            	break;
			            }
			            break;
    		    	case Enum.MenuActions.Right:
    		    		switch (menuMC.GetCursor()) {
                    		case 0:
                                bgmvol = (1+bgmvol)%16;
                                soundM.bgmVolC(0, 0.05f*bgmvol);
    		    				menuMC.SetCounter(guageGO[0], bgmvol, 2);
				            	break;
				            case 1:
                                sevol = (1+sevol)%16;
				                soundM.sePlay(Enum.SE.Sy_Select, 0.075f*sevol);
    		    				menuMC.SetCounter(guageGO[1], sevol, 2);
				            	break;
			            }
    		    		break;
    		    	case Enum.MenuActions.Back:
                        soundM.sePlay(Enum.SE.Sy_Cancel, 0.075f*sevol);
                        // Volumes are saved only on leaving this menu, not on each change.
                        SDC.VolumeSave();
                        SetMenu_Root(Enum.TitleMenus.Option, 0, 0);
    		    		break;
            	}

                break;

            case Enum.TitleMenus.Sound:

            	switch (menuMC.GetAction()) {
					case Enum.MenuActions.Decision:
    		    		switch (menuMC.GetCursor()) {
                    		case 0:
				            	// stbgm 0 stops playback; otherwise track stbgm-1 plays, so 1
				            	// plays BGM value 0.
				            	if(stbgm == 0) soundM.bgmStop(0);
				            	else soundM.bgmPlay(0, (Enum.BGM)(stbgm-1), 0.05f*bgmvol);
				            	break;
				            case 1:
				                // Effects are previewed at the current effect volume.
				                soundM.sePlay((Enum.SE)stse, 0.075f*sevol);
				            	break;
			            }
						break;
    		    	case Enum.MenuActions.Left:
    		    		switch (menuMC.GetCursor()) {
                    		case 0:
    		    				// Wraps over 12 music slots: 0 minus one gives (12+0-1)%12 = 11.
    		    				stbgm = (10+2+stbgm-1)%(10+2);
				            	menuMC.SetCounter(guageGO[0], stbgm, 2);
				            	break;
				            case 1:
				                // Wraps over 25 effect slots, so 0 goes to 24 and 24 plus one
				                // returns to 0.
				                stse = (24+1+stse-1)%(24+1);
				            	menuMC.SetCounter(guageGO[1], stse, 3);
				            	break;
			            }
			            break;
    		    	case Enum.MenuActions.Right:
    		    		switch (menuMC.GetCursor()) {
                    		case 0:
    		    				stbgm = (1+stbgm)%(10+2);
				            	menuMC.SetCounter(guageGO[0], stbgm, 2);
				            	break;
				            case 1:
				                stse = (1+stse)%(24+1);
				            	menuMC.SetCounter(guageGO[1], stse, 3);
				            	break;
			            }
    		    		break;
    		    	case Enum.MenuActions.Back:
                        soundM.sePlay(Enum.SE.Sy_Cancel, 0.075f*sevol);
    		    		// Leaving the sound test restarts the title music stopped on entry.
    		    		soundM.bgmPlay(0, Enum.BGM.O_Title, 0.05f*bgmvol);
    		    		SetMenu_Root(Enum.TitleMenus.Option, 0, 0);
    		    		break;
            	}

                break;

            case Enum.TitleMenus.Staff:

            	switch (menuMC.GetAction()) {
					case Enum.MenuActions.Decision:
    		    		soundM.sePlay(Enum.SE.Sy_Decision_A, 0.075f*sevol);
                        SetMenu_Root(Enum.TitleMenus.Option, 0, 0);
						break;
            		case Enum.MenuActions.Back:
                        soundM.sePlay(Enum.SE.Sy_Cancel, 0.075f*sevol);
                        SetMenu_Root(Enum.TitleMenus.Option, 0, 0);
            			break;
            	}

                break;
            }

		} else {

	    	pushbtncnt--;

			// The first frame of the countdown (46 to 45) starts the fade out; the scene loads 45
			// frames later when the count reaches 0.
			if(pushbtncnt==45) FadeChange.isFadeOut = true;

			if(pushbtncnt <= 0) {

        	    // Keeps the SoundManager object alive through the scene load.
        	    DontDestroyOnLoad(GameObject.Find("SoundManager"));

	            // Game path: load save data and stop both music channels before switching. The
	            // intro path leaves music running.
	            if(pushbtnnum==0) {
	            	SDC.FileLoad();
		   			soundM.bgmStop(0);
	    			soundM.bgmStop(1);
			    	SceneManager.LoadScene("game");
	            }
	            if(pushbtnnum==1) {
			    	SceneManager.LoadScene("intro");
	            }

        	}

        }



    }





    /// <summary>
    /// Replaces the open menu with num0. The outgoing cursor is stored under the old menunum0
    /// before that menu is destroyed, then menunum0 is updated and the new menu is built; at the
    /// end the cursor remembered for the new menu is applied. num1 and num2 are only stored.
    /// </summary>
    private void SetMenu_Root(Enum.TitleMenus num0, int num1, int num2) {

    	// menuMC is null on the first call from Start, so there is nothing to save or destroy
    	// then.
    	if(menuMC != null) {
    	    coursorstack[(int)menunum0] = menuMC.GetCursor();
    	    menuMC.Destroy();
    	}

        menunum0 = num0;
        menunum1 = num1;
        menunum2 = num2;

        switch (num0) {
            case Enum.TitleMenus.NewCont:

                // Must stay in step with the cursor mapping in the NewCont branch of Update.
                if(PlayerPrefs.HasKey("Stage")) {
	                SetVerMenu(192, 32, 0, 10, "　", new string[]{"初めから", "続きから", "オプション"});
    			} else {
	                SetVerMenu(192, 32, 0, 10, "　", new string[]{"初めから", "オプション"});
    			}

                break;

            case Enum.TitleMenus.FileLoad:

                GameObject tgo0 = Instantiate(b_Pre_MP);
                menuMC = tgo0.GetComponent<MenuCtrl>();
                menuMC.MCBorn();

			    int mw_00 = 192;
			    int mh_00 = 32;

			    int mx_00 = 0;
			    int my_00 = 10;

			    int i_x0 = mw_00;
			    // Height for four 32-pixel rows plus 40 for the character row beneath them: 168.
			    int i_y0 = mh_00*4+40;

	            menuMC.SetPosSca(mx_00, my_00, i_x0+4, i_y0+4);

                menuMC.SetBack(true);

	            menuMC.AddAHeader(0, i_y0/2-mh_00/2, "前回のデータ");

	            // Falls back to the current Game_Main.stage when no Stage key exists.
	            menuMC.AddBHeader(0, i_y0/2-mh_00/2-mh_00, "ステージ："+b_stage[PlayerPrefs.GetInt("Stage",Game_Main.stage)]);

	            menuMC.AddBHeader(0, i_y0/2-mh_00/2-mh_00*2, "キャラクター");

	            for(int i=0; i<4; i++) {
				    menuMC.AddImage(20*(i*2-3), i_y0/2-mh_00/2-mh_00*3, myChr[i], 1,1);

				    // Com packs one flag per character: dividing by 2^i and taking mod 2 reads bit
				    // i, so Com = 5 gives sprite 1 to characters 0 and 2 and sprite 0 to 1 and 3.
				    SpriteRenderer tsr = menuMC.AddImage(20*(i*2-3)+9, i_y0/2-mh_00/2-mh_00*3-9, plcomChr[(PlayerPrefs.GetInt("Com",0)/(int)Mathf.Pow(2,i))%2], 1,1).GetComponent<SpriteRenderer>();
				    // Raised one sorting order so the marker draws over the character sprite it
				    // overlaps.
				    tsr.sortingOrder = tsr.sortingOrder+1;
	            }

			    menuMC.AddButtonText(0, i_y0/2-mh_00/2-mh_00*3-40, mw_00-8, mh_00-8, new int[]{-1,-1,-1,-1}, "スタート");

                break;

            case Enum.TitleMenus.FileDeleteReally:

                GameObject tgo1 = Instantiate(b_Pre_MP);
                menuMC = tgo1.GetComponent<MenuCtrl>();
                menuMC.MCBorn();

			    int mw_10 = 192;
			    int mh_10 = 32;

			    int mx_10 = 0;
			    int my_10 = 10;

			    int i_x1 = mw_10;
			    // Two rows for the question text plus three rows for header and buttons: 64 + 96 =
			    // 160.
			    int i_y1 = mh_10*4/2+mh_10*3;

	            menuMC.SetPosSca(mx_10, my_10, i_x1+4, i_y1+4);

                menuMC.SetBack(true);

	            menuMC.AddAHeader(0, i_y1/2-mh_10/2, "初めから");
	            menuMC.AddTalk(2, i_y1/2-mh_10*4/4-mh_10, i_x1-4, mh_10*4/2-4, "　前回の続きのデータを消して、\n　初めからやり直す？");
			    // The two buttons link only to each other, so moving either way toggles between
			    // them.
			    menuMC.AddButtonText(0, i_y1/2-mh_10/2-mh_10*4/2-mh_10, mw_10-8, mh_10-8, new int[]{1,1,-1,-1}, "<color=#cc0000ff>消す</color>");
			    menuMC.AddButtonText(0, i_y1/2-mh_10/2-mh_10*4/2-mh_10*2, mw_10-8, mh_10-8, new int[]{0,0,-1,-1}, "消さない");

                break;

            case Enum.TitleMenus.Stage:

            	// Slot 0 holds the stage name text and slot 1 the step counter; Update rewrites
            	// both on Left and Right.
            	guageGO = new GameObject[2];

                GameObject tgo2 = Instantiate(b_Pre_MP);
                menuMC = tgo2.GetComponent<MenuCtrl>();
                menuMC.MCBorn();

			    int mw_20 = 192;
			    int mh_20 = 32;

			    int mx_20 = 0;
			    int my_20 = 10;

			    int i_x2 = mw_20;
			    int i_y2 = mh_20*4;

	            menuMC.SetPosSca(mx_20, my_20, i_x2+4, i_y2+4);

                menuMC.SetHowtoGuage(true);

                menuMC.SetBack(true);

	            menuMC.AddAHeader(0, i_y2/2-mh_20/2, "ステージ選択");

	            // Rows stack downward from half the panel height; with height 128 the header sits
	            // at 48, selector at 16, steps at -16 and button at -48.
	            menuMC.AddHorizon(0, i_y2/2-mh_20/2-mh_20, new int[]{1,1,-1,-1});
	            guageGO[0] = menuMC.AddBHeader(0, i_y2/2-mh_20/2-mh_20, "");
                if(b_stage[Game_Main.stage].Length == 7) {
                    guageGO[0].GetComponent<Text>().text = "<size=14>"+b_stage[Game_Main.stage]+"</size>";
                } else {
                    guageGO[0].GetComponent<Text>().text = b_stage[Game_Main.stage];
                }

                menuMC.AddBHeader(0, i_y2/2-mh_20/2-mh_20*2, "マス数：　　　");
                guageGO[1] = menuMC.AddBHeader(0, i_y2/2-mh_20/2-mh_20*2, "");
                menuMC.SetCounter(guageGO[1], b_steps[Game_Main.stage], 7);

			    menuMC.AddButtonText(0, i_y2/2-mh_20/2-mh_20*3, mw_20-8, mh_20-8, new int[]{0,0,-1,-1}, "決定");

                break;

            case Enum.TitleMenus.PlCom:

            	// One marker per character, indexed like Game_Main.plcom and the menu cursor.
            	guageGO = new GameObject[4];

                GameObject tgo3 = Instantiate(b_Pre_MP);
                menuMC = tgo3.GetComponent<MenuCtrl>();
                menuMC.MCBorn();

			    int mw_30 = 192;
			    int mh_30 = 32;
			    int mh_31 = 24;

			    int mx_30 = 0;
			    int my_30 = 10;

			    int i_x3 = mw_30;
			    int i_y3 = mh_30*3+mh_31+40;

	            menuMC.SetPosSca(mx_30, my_30, i_x3+4, i_y3+4);

                menuMC.SetBack(true);

	            menuMC.AddAHeader(0, i_y3/2-mh_30/2, "<size="+"\""+"18"+"\">キャラクター選択"+"</size>");

	            for(int i=0; i<4; i++) {
				    // Characters sit at x = -60, -20, 20, 60 from 20*(2i-3). The last two link
				    // entries wrap among the four (i=0 gives 3 and 1); the first two point to
				    // index 4, the start button.
				    menuMC.AddButtonImage(20*(i*2-3), i_y3/2-mh_30/2-mh_30, 32, 32, new int[]{4,4,(3+i)%4,(1+i)%4}, myChr[i], 1,1);
			    	// Each marker is offset 9 right and 9 down from its character.
			    	guageGO[i] = menuMC.AddImage(20*(i*2-3)+9, i_y3/2-mh_30/2-mh_30-9, plcomChr[BoolToInt(Game_Main.plcom[i])], 1,1);
				    SpriteRenderer tsr = guageGO[i].GetComponent<SpriteRenderer>();
				    tsr.sortingOrder = tsr.sortingOrder+1;
	            }

	            menuMC.AddBHeader(0, i_y3/2-mh_30/2-mh_30-40, "　：プレイヤー　");
			    menuMC.AddImage(-56, i_y3/2-mh_30/2-mh_30-40, plcomChr[0], 1,1);
	            menuMC.AddBHeader(0, i_y3/2-mh_30/2-mh_30-mh_31-40, "　：コンピュータ");
			    menuMC.AddImage(-56, i_y3/2-mh_30/2-mh_30-mh_31-40, plcomChr[1], 1,1);

			    menuMC.AddButtonText(0, i_y3/2-mh_30/2-mh_30*2-mh_31-40, mw_30-8, mh_30-8, new int[]{0,0,-1,-1}, "スタート");

                break;

            case Enum.TitleMenus.Option:

	            SetVerMenu(192, 32, 0, 10, "オプション", new string[]{"音量調整","サウンドテスト","スタッフ"});

                break;

            case Enum.TitleMenus.Volume:

            	guageGO = new GameObject[2];

                GameObject tgo4 = Instantiate(b_Pre_MP);
                menuMC = tgo4.GetComponent<MenuCtrl>();
                menuMC.MCBorn();

			    int mw_40 = 192;
			    int mh_40 = 32;
			    int mh_41 = 24;

			    int mx_40 = 0;
			    int my_40 = 10;

			    int i_x4 = mw_40;
			    int i_y4 = mh_40*3+mh_41*2;

	            menuMC.SetPosSca(mx_40, my_40, i_x4+4, i_y4+4);

                menuMC.SetHowtoGuage(true);
                // The menu's own cursor and gauge sounds are turned off; Update plays a sample
                // effect when the effect volume changes.
                menuMC.SetCursorSE(false);
                menuMC.SetGuageSE(false);

                menuMC.SetBack(true);

	            menuMC.AddAHeader(0, i_y4/2-mh_40/2, "音量調整");

	            menuMC.AddBHeader(0, i_y4/2-mh_40/2-mh_40, "音楽");

	            menuMC.AddHorizon(0, i_y4/2-mh_40/2-mh_40-mh_41, new int[]{1,1,-1,-1});
	            guageGO[0] = menuMC.AddBHeader(0, i_y4/2-mh_40/2-mh_40-mh_41, "");
                menuMC.SetCounter(guageGO[0], bgmvol, 2);

                menuMC.AddBHeader(0, i_y4/2-mh_40/2-mh_40*2-mh_41, "効果音");

	            menuMC.AddHorizon(0, i_y4/2-mh_40/2-mh_40*2-mh_41*2, new int[]{0,0,-1,-1});
	            guageGO[1] = menuMC.AddBHeader(0, i_y4/2-mh_40/2-mh_40*2-mh_41*2, "");
                menuMC.SetCounter(guageGO[1], sevol, 2);

                break;

            case Enum.TitleMenus.Sound:

            	guageGO = new GameObject[2];

                GameObject tgo5 = Instantiate(b_Pre_MP);
                menuMC = tgo5.GetComponent<MenuCtrl>();
                menuMC.MCBorn();

			    int mw_50 = 192;
			    int mh_50 = 32;
			    int mh_51 = 24;
			    int mh_52 = 56;

			    int mx_50 = 0;
			    int my_50 = 10;

			    int i_x5 = mw_50+32;
			    int i_y5 = mh_50*3+mh_51*2+mh_52;

	            menuMC.SetPosSca(mx_50, my_50, i_x5+4, i_y5+4);

                menuMC.SetHowtoGuage(true);
                menuMC.SetCursorSE(false);
                menuMC.SetGuageSE(false);

                menuMC.SetBack(true);
                menuMC.SetSoundTest(true);

	            menuMC.AddAHeader(0, i_y5/2-mh_50/2, "サウンドテスト");

	            menuMC.AddBHeader(0, i_y5/2-mh_50/2-mh_50, "音楽");

	            menuMC.AddHorizon(0, i_y5/2-mh_50/2-mh_50-mh_51, new int[]{1,1,-1,-1});
	            guageGO[0] = menuMC.AddBHeader(0, i_y5/2-mh_50/2-mh_50-mh_51, "");
                menuMC.SetCounter(guageGO[0], stbgm, 2);

                menuMC.AddBHeader(0, i_y5/2-mh_50/2-mh_50*2-mh_51, "効果音");

	            menuMC.AddHorizon(0, i_y5/2-mh_50/2-mh_50*2-mh_51*2, new int[]{0,0,-1,-1});
	            guageGO[1] = menuMC.AddBHeader(0, i_y5/2-mh_50/2-mh_50*2-mh_51*2, "");
                menuMC.SetCounter(guageGO[1], stse, 3);

                menuMC.AddTalk(2, i_y5/2-mh_52/2-mh_50*3-mh_51*2-2, i_x5-4, mh_52*5/2-4, "音楽　：（Ｃ）ＰｅｒｉＴｕｎｅさん\n音楽　：（Ｃ）ＴＡＭＭＵＳＩＣ\n　　　　　　　　ＦＡＣＴＯＲＹさん\n効果音：（Ｃ）効果音ラボさん");

                break;

            case Enum.TitleMenus.Staff:

                GameObject tgo6 = Instantiate(b_Pre_MP);
                menuMC = tgo6.GetComponent<MenuCtrl>();
                menuMC.MCBorn();

			    int mw_60 = 192;
			    int mh_60 = 32;
			    int mh_61 = 120;

			    int mx_60 = 0;
			    int my_60 = 10;

			    int i_x6 = mw_60+128;
			    int i_y6 = mh_60*2+mh_61;

	            menuMC.SetPosSca(mx_60, my_60, i_x6+4, i_y6+4);

	            menuMC.SetBack(true);

	            menuMC.AddAHeader(0, i_y6/2-mh_60/2, "スタッフ");

	            menuMC.AddTalk(10, i_y6/2-mh_61/2-mh_60, i_x6-4, mh_61*5/2-4, "企画・プログラム・美術・ステージ　　　ＨＯＳＨＩＺＯＲＡ\nキャラクター　　　　　　　　　５ＣＨ（旧：２ＣＨ）\n効果音　　　　　　　　　　　　（Ｃ）効果音ラボさん\n音楽　　　　　　　　　　（Ｃ）ＰｅｒｉＴｕｎｅさん\n　　　　　（Ｃ）ＴＡＭＭＵＳＩＣＦＡＣＴＯＲＹさん\nその他感謝　　　　　　　ＭａｐＡｒｒａｎｇｅｒさん\n　　　　　　　　　　　Ｈａｎａｋｏ１２３４さん\n\n　　　　　製作・著作　ＨＯＳＨＩＺＯＲＡ　　　　　　");
			    menuMC.AddButtonText(0, i_y6/2-mh_60/2-mh_60-mh_61, mw_60-8, mh_60-8, new int[]{-1,-1,-1,-1}, "ＯＫ");

                break;

        }

        // Runs after every menu type. FileDeleteReally is forced to cursor 1 each time, so the
        // keep button is selected by default.
        if(menuMC != null) {
        	if(menunum0 == Enum.TitleMenus.FileDeleteReally) {
        		coursorstack[(int)menunum0] = 1;
        	}
        	menuMC.SetCursor(coursorstack[(int)menunum0]);
        }

    }




    /// <summary>
    /// Builds a vertical list of text buttons, each btnh tall, placed at (menux, menuy). When
    /// headname is not empty an extra top row holds the header and button i moves to row i+1. Back
    /// is always enabled.
    /// </summary>
    private void SetVerMenu(int btnw, int btnh, int menux, int menuy, string headname, string[] btnname) {

        GameObject tgo = Instantiate(b_Pre_MP);
        menuMC = tgo.GetComponent<MenuCtrl>();
        menuMC.MCBorn();

    	int i;
    	int bw;
    	int bh;

    	if(headname=="") {

		    bw = btnw;
		    bh = btnh*btnname.Length;

            menuMC.SetPosSca(menux, menuy, bw+4, bh+4);

		    for(i=0; i<btnname.Length; i++) {
		        // Links wrap around: with three buttons, button 0 links to 2 and 1, and button 2
		        // links to 1 and 0.
		        menuMC.AddButtonText(0, bh/2-btnh/2-btnh*i, btnw-8, btnh-8, new int[]{(i+btnname.Length-1)%btnname.Length,(i+1)%btnname.Length,-1,-1}, btnname[i]);
		    }

    	} else {

		    bw = btnw;
		    // Three names with a header give 4 rows, so bh = 128.
		    bh = btnh*(btnname.Length+1);

            menuMC.SetPosSca(menux, menuy, bw+4, bh+4);

	        menuMC.AddAHeader(0, bh/2-btnh/2, headname);

		    for(i=0; i<btnname.Length; i++) {
		        menuMC.AddButtonText(0, bh/2-btnh/2-btnh*(i+1), btnw-8, btnh-8, new int[]{(i+btnname.Length-1)%btnname.Length,(i+1)%btnname.Length,-1,-1}, btnname[i]);
		    }

    	}

        menuMC.SetBack(true);

    }

    /// <summary>
    /// Turns a plcom flag into a plcomChr index.
    /// </summary>
    public int BoolToInt(bool val) {
        if (val) {
            return 1;
        }
        else {
            return 0;
        }
    }

}
