/*
 * Plays background music on indexed AudioSource channels and sound effects through one shared
 * AudioSource. sePlay does not play an effect at once; it queues the requested volume under the
 * effect's index. Each frame, Update plays the oldest queued request for every effect index, so
 * repeated requests for the same effect are spread over frames.
 */
using System.Collections.Generic;
using UnityEngine;

//サウンドマネージャーのクラス
public class SoundManager : MonoBehaviour {
	public AudioSource[] bgmSource = new AudioSource[2]; //BGM再生用のテーブル
	public AudioClip[] bgmtrack; //BGMの曲データ
	public AudioClip[] setrack; //SEの音データ
	public bool[] bgmloopf; //BGMのループフラグ
	public AudioSource seSource; //SEの再生用

	//SE再生命令スタック
	private List<float>[] seplaystack_vol = new List<float>[200];

	//再生命令スタックを用意
	private void Awake() {
		for(int i = 0; i < seplaystack_vol.Length; i++) {
			// Each of the 200 effect indices gets its own queue. Awake must run before sePlay, and
			// every effect enum value must be below 200.
			seplaystack_vol[i] = new List<float>(16);
		}
	}

	//SEの再生は１フレームに１音ずつ行うように設定
	//再生命令がスタックされている物から再生
	private void Update() {
		for(int i = 0; i < seplaystack_vol.Length; i++) {
			if(seplaystack_vol[i].Count > 0) {
				// setrack[i] must exist for every index that receives a request.
				seSource.PlayOneShot(setrack[i], seplaystack_vol[i][0]);
				seplaystack_vol[i].RemoveAt(0);
			}
		}
	}

	//BGM再生命令
	public void bgmPlay(int channel, Enum.BGM track, float vol) {
		// Passing Enum.BGM.None stops the channel instead of playing a track.
		if(track == Enum.BGM.None) {
			bgmStop(channel);
			return;
		}
		//引用、音量、ループ情報をセット
		bgmSource[channel].clip = bgmtrack[(int)track];
		bgmSource[channel].volume = vol;
		// bgmtrack and bgmloopf are both indexed by the track value, so their entries must line
		// up.
		bgmSource[channel].loop = bgmloopf[(int)track];
		//再生開始
		bgmSource[channel].Play();
	}

	//再生中の曲の音量を変化
	public void bgmVolC(int channel, float vol) {
		bgmSource[channel].volume = vol;
	}

	//停止命令
	public void bgmStop(int channel) {
		bgmSource[channel].Stop();
	}

	//再生中かの判定
	public bool bgmCheck(int channel) {
		return bgmSource[channel].isPlaying;
	}

	//SE再生命令
	public void sePlay(Enum.SE track, float vol) {
		if(track == Enum.SE.None) {
			return;
		}

		seplaystack_vol[(int)track].Add(vol);
	}

}
