/*
 * Saves, loads and deletes the game state held in static fields of Game_Main, and the volume
 * settings of Title_ButtonCtrl, through PlayerPrefs. The save, load and delete methods must use
 * the same fixed key names. FileSave writes the stage, the turn, 20 bomb slots, the packed COM
 * flags and values for four players, then flushes them to storage. FileLoad reads those keys back
 * and uses a default for any key that is missing. The COM flags round-trip through BoolToInt and
 * IntToBool, which pack up to 15 booleans into each int.
 */
using UnityEngine;

public class SaveDataCtrl : MonoBehaviour {

	public void FileSave() {
		int i;

        //ステージ情報記憶
        PlayerPrefs.SetInt("Stage", Game_Main.stage);
		//ターン数記憶
		PlayerPrefs.SetInt("Turn", Game_Main.turn);
		//爆弾の使用状況記憶
		for(i = 0; i < 20; i++) {
			// Bomb slots use the keys "Bomb_0" to "Bomb_19". FileLoad and FileDelete loop over the
			// same range, so a change to the count must be made in all three methods.
			PlayerPrefs.SetInt("Bomb_" + i, Game_Main.bomb[i]);
		}
		//COMのオンオフ状況記憶
		int[] plcom = new int[0];
		// The four COM flags pack into one int, with bit j set when player j+1 is COM. Only
		// element 0 is therefore stored.
		plcom = BoolToInt(Game_Main.plcom);
		PlayerPrefs.SetInt("Com", plcom[0]);
		//プレイヤー情報記憶
		for(i = 0; i < 4; i++) {
			// Keys start with the 1-based player number, so player index 0 writes "1P_Step".
			PlayerPrefs.SetInt((i + 1) + "P_Step", Game_Main.plstep[i]);
			for(int j = 0; j < 3; j++) {
				// Each item is stored as the integer value of its enum, and FileLoad casts it
				// back.
				PlayerPrefs.SetInt((i + 1) + "P_Item_" + j, (int)Game_Main.plitem[i, j]);
			}
			PlayerPrefs.SetInt((i + 1) + "P_Sleep", Game_Main.plsleep[i]);
			PlayerPrefs.SetInt((i + 1) + "P_Ghost", Game_Main.plghost[i]);
			PlayerPrefs.SetInt((i + 1) + "P_Lock", Game_Main.pllock[i]);
			PlayerPrefs.SetInt((i + 1) + "P_Rs_Rank", Game_Main.rsrank[i]);
			PlayerPrefs.SetInt((i + 1) + "P_Rs_SpendTurn", Game_Main.rsspendturn[i]);
			PlayerPrefs.SetInt((i + 1) + "P_Rs_UseItem", Game_Main.rsuseitem[i]);
			PlayerPrefs.SetInt((i + 1) + "P_Rs_Lead", Game_Main.rslead[i]);
			PlayerPrefs.SetInt((i + 1) + "P_Rs_Dislead", Game_Main.rsdislead[i]);
			PlayerPrefs.SetInt((i + 1) + "P_Rs_TopTurn", Game_Main.rstopturn[i]);
		}
		//各セーブデータを書き込む
		PlayerPrefs.Save();
	}

	public void FileLoad() {
		int i;
		int plcom = 0;

		//各情報Load
		Game_Main.stage = PlayerPrefs.GetInt("Stage", Game_Main.stage);
		// If the "Stage" key is missing, the current stage stays as it is; a missing turn falls
		// back to 0.
		Game_Main.turn = PlayerPrefs.GetInt("Turn", 0);
		for(i = 0; i < 20; i++) {
			// A missing bomb slot loads as -1.
			Game_Main.bomb[i] = PlayerPrefs.GetInt("Bomb_" + i, -1);
		}

		// If "Com" is missing, the default is the packed form of the current flags, so unpacking
		// it leaves Game_Main.plcom unchanged.
		plcom = PlayerPrefs.GetInt("Com", BoolToInt(new bool[] {Game_Main.plcom[0], Game_Main.plcom[1], Game_Main.plcom[2], Game_Main.plcom[3]})[0]);
		Game_Main.plcom = IntToBool(new int[] {plcom}, 4);

		for(i = 0; i < 4; i++) {
			Game_Main.plstep[i] = PlayerPrefs.GetInt((i + 1) + "P_Step", 0);
			for(int j = 0; j < 3; j++) {
				// A missing item slot loads as -1 cast to Enum.Items.
				Game_Main.plitem[i, j] = (Enum.Items)PlayerPrefs.GetInt((i + 1) + "P_Item_" + j, -1);
			}
			Game_Main.plsleep[i] = PlayerPrefs.GetInt((i + 1) + "P_Sleep", 0);
			Game_Main.plghost[i] = PlayerPrefs.GetInt((i + 1) + "P_Ghost", 0);
			Game_Main.pllock[i] = PlayerPrefs.GetInt((i + 1) + "P_Lock", 0);
			// A missing rank defaults to the player index, which gives ranks 0 to 3 in player
			// order.
			Game_Main.rsrank[i] = PlayerPrefs.GetInt((i + 1) + "P_Rs_Rank", i);
			Game_Main.rsspendturn[i] = PlayerPrefs.GetInt((i + 1) + "P_Rs_SpendTurn", 0);
			Game_Main.rsuseitem[i] = PlayerPrefs.GetInt((i + 1) + "P_Rs_UseItem", 0);
			Game_Main.rslead[i] = PlayerPrefs.GetInt((i + 1) + "P_Rs_Lead", 0);
			Game_Main.rsdislead[i] = PlayerPrefs.GetInt((i + 1) + "P_Rs_Dislead", 0);
			Game_Main.rstopturn[i] = PlayerPrefs.GetInt((i + 1) + "P_Rs_TopTurn", 0);
		}

	}

	public void FileDelete() {
		//file delete
		PlayerPrefs.DeleteKey("Stage");
		// Removes the same keys that FileSave writes. The volume keys are left in place;
		// VolumeDelete removes those.
		PlayerPrefs.DeleteKey("Turn");
		for(int i = 0; i < 20; i++) {
			PlayerPrefs.DeleteKey("Bomb_" + i);
		}

		PlayerPrefs.DeleteKey("Com");

		for(int i = 0; i < 4; i++) {
			PlayerPrefs.DeleteKey((i + 1) + "P_Step");
			for(int j = 0; j < 3; j++) {
				PlayerPrefs.DeleteKey((i + 1) + "P_Item_" + j);
			}
			PlayerPrefs.DeleteKey((i + 1) + "P_Sleep");
			PlayerPrefs.DeleteKey((i + 1) + "P_Ghost");
			PlayerPrefs.DeleteKey((i + 1) + "P_Lock");
			PlayerPrefs.DeleteKey((i + 1) + "P_Rs_Rank");
			PlayerPrefs.DeleteKey((i + 1) + "P_Rs_SpendTurn");
			PlayerPrefs.DeleteKey((i + 1) + "P_Rs_UseItem");
			PlayerPrefs.DeleteKey((i + 1) + "P_Rs_Lead");
			PlayerPrefs.DeleteKey((i + 1) + "P_Rs_Dislead");
			PlayerPrefs.DeleteKey((i + 1) + "P_Rs_TopTurn");
		}
	}

	public void VolumeSave() {
		//BGM SEの音量を記録
		PlayerPrefs.SetInt("BGMVolume", Title_ButtonCtrl.bgmvol);
		PlayerPrefs.SetInt("SEVolume", Title_ButtonCtrl.sevol);
		PlayerPrefs.Save();
	}

	public void VolumeLoad() {
		//音楽音量を読み込む
		Title_ButtonCtrl.bgmvol = PlayerPrefs.GetInt("BGMVolume", 10);
		Title_ButtonCtrl.sevol = PlayerPrefs.GetInt("SEVolume", 10);
	}

	public void VolumeDelete() {
		//音楽音量を削除
		PlayerPrefs.DeleteKey("BGMVolume");
		PlayerPrefs.DeleteKey("SEVolume");
	}

	public int[] BoolToInt(bool[] val) {
		//int型に圧縮できるのは上限が32個なので、15個までの配列を1つの配列にまとめる方式
		int i, j;
		int t = 0;
		// Makes one int for every 15 flags, rounded up: 4 flags give CeilToInt(4/15f) = 1 element,
		// and 16 flags give 2.
		int[] plval = new int[Mathf.CeilToInt(val.Length / 15f)];

		for(i = 0; i < plval.Length; i++) {
			t = 0;
			for(j = 0; j < 15 && ((i * 15) + j) < val.Length; j++) {
				if(val[(i * 15) + j]) {
					// Bit j of element i holds flag i*15+j. For example, {true,false,true,true}
					// packs to 1+4+8 = 13.
					t += (int)Mathf.Pow(2, j);
				}
			}
			plval[i] = t;
		}
		return plval;
	}

	public bool[] IntToBool(int[] val, int arrcnt) {
		int i, j;
		int t = 0;
		bool[] plval = new bool[arrcnt];

		// val needs at least CeilToInt(arrcnt/15f) elements. To unpack 13 with arrcnt 4, the code
		// divides by 1, 2, 4 and 8 to get 13, 6, 3 and 1; their parities give
		// {true,false,true,true}.
		for(i = 0; i < Mathf.CeilToInt(plval.Length / 15f); i++) {
			t = val[i];
			for(j = 0; j < 15 && ((i * 15) + j) < plval.Length; j++) {
				plval[(i * 15) + j] = Mathf.FloorToInt(t / (int)Mathf.Pow(2, j)) % 2 == 1;
			}
		}
		return plval;
	}


	/// <summary>
	/// Returns how many entries of val are true.
	/// </summary>
	private int TrueCount(bool[] val) {
	    int i, t = 0;
	    for(i = 0; i < val.Length; i++) {
	        if(val[i]) {
	            t++;
	        }
	    }
	    return t;
	}

}
