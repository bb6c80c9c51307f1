/*
 * Groups the game's named constants as nested enums: turn-state flags, sound effect and music ids,
 * title menu entries, input directions, debug modes, board square effects, walking directions,
 * items and menu actions.
 */
using UnityEngine;

public class Enum : MonoBehaviour
{
	public enum GameFlags
	{
		Load,
		TurnMove,
		Sleeping,
		ItemBox,
		ItemDemo,
		Dice,
		Walking,
		WalkMessage,
		SleepMessage,
		HitBombDemo,
		Goal,
		GameSet,
		Escape,
	}
	//今回作成したフラグの一覧
	//Load        ：ロード用
	//TurnMove    ：メインフェーズ1の時にON
	//Sleeping    ：ねむった時にON（ターンが終わるまでON）
	//ItemBox     ：アイテムのボックスアクセス用（ターンが終わるまでON）
	//ItemDemo    ：アイテムのデモ用。点滅/映像/入れ替わる（ターンが終わるまでON）
	//Dice        ：ダイスフラグ。サイコロ画像の表示時。
	//Walking     ：歩行中フラグ。歩いてる時にON。
	//WalkMessage ：歩行中に止まったときのメッセージが流れる。
	//SleepMessage：ねむった時のメッセージが流れる。
	//HitBombDemo ：爆弾を受けた場合のデモ用
	//Goal        ：ゴール時のデモ用（ターンが終わるまでON）
	//GameSet     ：決着フラグ
	//Escape      ：ロード用

	public enum SE
	{
		/// <summary>
		/// None is -1, so the first real entry, Sy_Select, is 0; the same holds for BGM and Items.
		/// </summary>
		None = -1,
		Sy_Select,
		Sy_Decision_A,
		Sy_Decision_B,
		Sy_Cancel,
		Sy_DontSel,
		Sy_Pause,
		Pl_Dice_0,
		Pl_Dice_1,
		Pl_Dice_2,
		Pl_Dice_3,
		Pl_Dice_4,
		Pl_Dice_5,
		Pl_SpaceCount,
		Pl_Plus,
		Pl_Minus,
		Pl_Sleep,
		Pl_ItemGet,
		Pl_Goal,
		It_Shield_A,
		It_Shield_B,
		It_Missile, 
		It_Bomb,
		It_Ghost,
		It_Lock,
		It_Box,
	}

	public enum BGM
	{
		None = -1,
		O_Title,
		S_A,
		S_B,
		S_C,
		S_D,
		S_E,
		S_F,
		S_G,
		S_H,
		O_Result,
		O_TJ_001951,
	}

	public enum TitleMenus
	{
		/// <summary>
		/// The values are given explicitly, so reordering the members keeps their numbers.
		/// </summary>
		NewCont = 0,
		FileLoad = 1,
		FileDeleteReally = 2,
		Stage = 3,
		PlCom = 4,
		Option = 5,
		Volume = 6,
		Sound = 7,
		Staff = 8,
		Start = 9,
	}

    public enum Buttons
    {
        Up,
        Down,
        Left,
        Right,
    }
    public enum DebugModes
    {
        Board,
        Result, 
        Title,
    }
    public enum RoadHitTypes
    {
        /// <summary>
        /// Zero means no effect, so a default value of this type is None.
        /// </summary>
        None = 0,
        Plus = 1,
        Minus = 2,
        Sleep = 3,
        Item = 4,
    }
    /// <summary>
    /// Right is 2 and Left is 3 here, the reverse of Buttons, so a cast between the two swaps left
    /// and right.
    /// </summary>
    public enum RoadHokos
    {
        Up,
        Down,
        Right,
        Left,
    }

    public enum Items
    {
        None = -1,
        Dice2,
        Dice3,
        Dice4,
        Star,
        Drink3,
        Drink6,
        Drink9,
        Shield,
        Bomb,
        Missile,
        MissileAll,
        Ghost,
        Lock,
        Box,
        Dice,
        DiceCursed,
    }

    public enum MenuActions
    {
        /// <summary>
        /// None is 0 here, unlike SE, BGM and Items, so a default MenuActions value is None.
        /// </summary>
        None = 0,
        Decision = 1,
        Left = 2,
        Right = 3,
        Back = 4,
    }

}
