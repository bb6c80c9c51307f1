/*
 * Sets up a chosen game state for debugging and then jumps straight into a chosen scene. Values
 * typed into the inspector are copied once, in Start, into static fields of Game_Main and
 * Title_ButtonCtrl. These cover the board stage, turn, bombs, four player slots and the two volume
 * levels. Data moves one way only: inspector fields, then the statics, then the loaded scene.
 * Every static is written before the scene load is requested, so the values are in place when the
 * next scene starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each of the four player regions has the same layout and fills one fixed index of the Game_Main
/// arrays: giko is 0, mona is 1, moraler is 2 and ci is 3. The Range attributes only limit the
/// inspector sliders, and Start copies values across without clamping them.
/// </summary>
public class _Debug_Status : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value after the scene change that Start triggers. It is false until
    /// some instance's Start runs, and this class only ever sets it to true.
    /// </summary>
    public static bool debugflag;                                                   //デバッグフラグ

    /// <summary>
    /// Picks which scene Start loads after copying values. Only Board, Result and Title lead to a
    /// load; any other value writes the statics and leaves the current scene running.
    /// </summary>
    public Enum.DebugModes debugSelect;                                             //デバッグ選択

    /// <summary>
    /// 共通設定
    /// </summary>
    [Range(0,7)]
    [Space(24)]
    public int boardStage;                                                          //ボードステージ
    /// <summary>
    /// The turn index runs from 0 to 3, matching the four player slots.
    /// </summary>
    [Space(24)]
    [Range(0,3)]
    public int nowTurn;                                                             //ターン
    /// <summary>
    /// On an array, Range applies to each element in the inspector. Elements may be -1 or 0 to 400,
    /// which is the step range plus -1. The 20-element size is only the default, and the inspector
    /// can change it.
    /// </summary>
    [Range(-1,400)]
    public int[] setBomb = new int [20];                                            //置かれている爆弾

    /// <summary>
    /// ぎこちゃん
    /// </summary>
    #region ぎこちゃん
    [Space(24)]
    public bool gikoCom;                                                            //CPU設定
    /// <summary>
    /// Position on the board, from 0 to 400. The same field exists for every player.
    /// </summary>
    [Range(0,400)]
    public int gikoStep;                                                            //現在位置
    /// <summary>
    /// Must keep at least three elements, because Start reads indices 0 to 2 into
    /// Game_Main.plitem[0, i].
    /// </summary>
    public Enum.Items[] gikoItem = new Enum.Items[3];                               //持っているアイテム
    /// <summary>
    /// Sleep, ghost and lock are counters from 0 to 5, not plain booleans, and are copied as they
    /// are.
    /// </summary>
    [Range(0,5)]
    public int gikoSleep;                                                           //眠っているか
    [Range(0,5)]
    public int gikoGhost;                                                           //おばけフラグ
    [Range(0,5)]
    public int gikoLock;                                                            //移動ロック
    /// <summary>
    /// Result rank, from 0 to 3, one per player slot. It goes to Game_Main.rsrank, so it can be
    /// preset to debug the result screen.
    /// </summary>
    [Range(0,3)]
    public int gikoRank;                                                            //結果順位
    /// <summary>
    /// The statistics from here to gikoTopTurn feed the Game_Main.rs* arrays. They let the Result
    /// debug mode show chosen numbers.
    /// </summary>
    [Range(0,999)]
    public int gikoSpendTurn;                                                       //消費ターン数
    [Range(0,999)]
    public int gikoUseItem;                                                         //アイテム使用個数
    [Range(0,999)]
    public int gikoLead;                                                            //最高順位数
    [Range(0,999)]
    public int gikoDislead;                                                         //最低順位数
    [Range(0,999)]
    public int gikoTopTurn;                                                         //最高順位の間ターン数
    #endregion
    /// <summary>
    /// もなー
    /// </summary>
    #region もなー
    [Space(24)]
    public bool monaCom;                                                            //CPU設定
    /// <summary>
    /// Same layout as giko. Every field here goes to index 1 of the Game_Main arrays.
    /// </summary>
    [Range(0, 400)]
    public int monaStep;                                                            //現在位置
    /// <summary>
    /// Needs at least three elements for the copy loop in Start.
    /// </summary>
    public Enum.Items[] monaItem = new Enum.Items[3];                               //持っているアイテム
    [Range(0, 5)]
    public int monaSleep;                                                           //眠っているか
    [Range(0, 5)]
    public int monaGhost;                                                           //おばけフラグ
    [Range(0, 5)]
    public int monaLock;                                                            //移動ロック
    [Range(0, 3)]
    public int monaRank;                                                            //結果順位
    [Range(0, 999)]
    public int monaSpendTurn;                                                       //消費ターン数
    [Range(0, 999)]
    public int monaUseItem;                                                         //アイテム使用個数
    [Range(0, 999)]
    public int monaLead;                                                            //最高順位数
    [Range(0, 999)]
    public int monaDislead;                                                         //最低順位数
    [Range(0, 999)]
    public int monaTopTurn;                                                         //最高順位の間ターン数
    #endregion
    /// <summary>
    /// もらら
    /// </summary>
    #region もらら
    [Space(24)]
    public bool moralerCom;                                                         //CPU設定
    /// <summary>
    /// Same layout as giko. Every field here goes to index 2 of the Game_Main arrays.
    /// </summary>
    [Range(0, 400)]
    public int moralerStep;                                                         //現在位置
    /// <summary>
    /// Needs at least three elements for the copy loop in Start.
    /// </summary>
    public Enum.Items[] moralerItem = new Enum.Items[3];                            //持っているアイテム
    [Range(0, 5)]
    public int moralerSleep;                                                        //眠っているか
    [Range(0, 5)]
    public int moralerGhost;                                                        //おばけフラグ
    [Range(0, 5)]
    public int moralerLock;                                                         //移動ロック
    [Range(0, 3)]
    public int moralerRank;                                                         //結果順位
    [Range(0, 999)]
    public int moralerSpendTurn;                                                    //消費ターン数
    [Range(0, 999)]
    public int moralerUseItem;                                                      //アイテム使用個数
    [Range(0, 999)]
    public int moralerLead;                                                         //最高順位数
    [Range(0, 999)]
    public int moralerDislead;                                                      //最低順位数
    [Range(0, 999)]
    public int moralerTopTurn;                                                      //最高順位の間ターン数
    #endregion
    /// <summary>
    /// ちー
    /// </summary>
    #region ちー
    [Space(24)]
    public bool ciCom;                                                              //CPU設定
    /// <summary>
    /// Same layout as giko. Every field here goes to index 3 of the Game_Main arrays.
    /// </summary>
    [Range(0, 400)]
    public int ciStep;                                                              //現在位置
    /// <summary>
    /// Needs at least three elements for the copy loop in Start.
    /// </summary>
    public Enum.Items[] ciItem = new Enum.Items[3];                                 //持っているアイテム
    [Range(0, 5)]
    public int ciSleep;                                                             //眠っているか
    [Range(0, 5)]
    public int ciGhost;                                                             //おばけフラグ
    [Range(0, 5)]
    public int ciLock;                                                              //移動ロック
    [Range(0, 3)]
    public int ciRank;                                                              //結果順位
    [Range(0, 999)]
    public int ciSpendTurn;                                                         //消費ターン数
    [Range(0, 999)]
    public int ciUseItem;                                                           //アイテム使用個数
    [Range(0, 999)]
    public int ciLead;                                                              //最高順位数
    [Range(0, 999)]
    public int ciDislead;                                                           //最低順位数
    [Range(0, 999)]
    public int ciTopTurn;                                                           //最高順位の間ターン数
    #endregion
    /// <summary>
    /// ボリューム設定
    /// </summary>
    [Space(24)]
    [Range(0, 15)]
    public int bgmVolume;                                                           // bgm音量
    /// <summary>
    /// Both volumes run from 0 to 15. Start copies them to Title_ButtonCtrl.bgmvol and
    /// Title_ButtonCtrl.sevol.
    /// </summary>
    [Range(0, 15)]
    public int seVolume;                                                            // se音量

    SaveDataCtrl SDC = new SaveDataCtrl();
    // Start is called before the first frame update
    void Start()
    {
        // Set first, before any game state is written or any scene is loaded.
        debugflag = true;                                                           //デバッグフラグをオン

        /// <summary>
        /// 共通設定
        /// </summary>
        Game_Main.stage = boardStage;                                               //ボード設定
        // Copied as a plain int, so later changes to nowTurn in the inspector have no effect.
        Game_Main.turn = nowTurn;
        // Assigns the array reference, not a copy. Game_Main.bomb and setBomb become the same
        // array, and it stays reachable through Game_Main after this object is destroyed by the
        // scene change.
        Game_Main.bomb = setBomb;

        /// <summary>
        /// ぎこちゃん
        /// </summary>
        #region ぎこちゃん
        Game_Main.plcom[0] = gikoCom;                                               //CPU設定
        // Slot 0 holds giko. The four blocks below differ only in this index and in the source
        // fields.
        Game_Main.plstep[0] = gikoStep;                                             //現在位置
        //アイテム設定
        for (int i = 0; i < 3; i++)
        {
            // Game_Main.plitem is a two-dimensional array indexed [player, slot]. This loop fills
            // row 0 with slots 0 to 2.
            Game_Main.plitem[0, i] = gikoItem[i];
        }
        Game_Main.plsleep[0] = gikoSleep;                                           //睡眠フラグ
        Game_Main.plghost[0] = gikoGhost;                                           //おばけフラグ
        Game_Main.pllock[0] = gikoLock;                                             //移動ロック
        // The rs* fields are result statistics, not live board state. Presetting them lets the
        // result scene be checked directly.
        Game_Main.rsrank[0] = gikoRank;                                             //順位
        Game_Main.rsspendturn[0] = gikoSpendTurn;                                   //消費ターン数
        Game_Main.rsuseitem[0] = gikoUseItem;                                       //アイテム使用個数
        Game_Main.rslead[0] = gikoLead;                                             //最高順位数
        Game_Main.rsdislead[0] = gikoDislead;                                       //最低順位数
        Game_Main.rstopturn[0] = gikoTopTurn;                                       //最高順位の間ターン数
        #endregion
        /// <summary>
        /// もなー
        /// </summary>
        #region もなー
        Game_Main.plcom[1] = monaCom;                                               //CPU設定
        // Slot 1 holds mona.
        Game_Main.plstep[1] = monaStep;                                             //現在位置
        //アイテム設定
        for (int i = 0; i < 3; i++)
        {
            // Fills row 1 of the item array.
            Game_Main.plitem[1, i] = monaItem[i];
        }
        Game_Main.plsleep[1] = monaSleep;                                           //睡眠フラグ
        Game_Main.plghost[1] = monaGhost;                                           //おばけフラグ
        Game_Main.pllock[1] = monaLock;                                             //移動ロック
        Game_Main.rsrank[1] = monaRank;                                             //順位
        Game_Main.rsspendturn[1] = monaSpendTurn;                                   //消費ターン数
        Game_Main.rsuseitem[1] = monaUseItem;                                       //アイテム使用個数
        Game_Main.rslead[1] = monaLead;                                             //最高順位数
        Game_Main.rsdislead[1] = monaDislead;                                       //最低順位数
        Game_Main.rstopturn[1] = monaTopTurn;                                       //最高順位の間ターン数
        #endregion
        /// <summary>
        /// もらら
        /// </summary>
        #region もらら
        Game_Main.plcom[2] = moralerCom;                                            //CPU設定
        // Slot 2 holds moraler.
        Game_Main.plstep[2] = moralerStep;                                          //現在位置
        //アイテム設定
        for (int i = 0; i < 3; i++)
        {
            // Fills row 2 of the item array.
            Game_Main.plitem[2, i] = moralerItem[i];
        }
        Game_Main.plsleep[2] = moralerSleep;                                        //睡眠フラグ
        Game_Main.plghost[2] = moralerGhost;                                        //おばけフラグ
        Game_Main.pllock[2] = moralerLock;                                          //移動ロック
        Game_Main.rsrank[2] = moralerRank;                                          //順位
        Game_Main.rsspendturn[2] = moralerSpendTurn;                                //消費ターン数
        Game_Main.rsuseitem[2] = moralerUseItem;                                    //アイテム使用個数
        Game_Main.rslead[2] = moralerLead;                                          //最高順位数
        Game_Main.rsdislead[2] = moralerDislead;                                    //最低順位数
        Game_Main.rstopturn[2] = moralerTopTurn;                                    //最高順位の間ターン数
        #endregion
        /// <summary>
        /// ちー
        /// </summary>
        #region ちー
        Game_Main.plcom[3] = ciCom;                                                 //CPU設定
        // Slot 3 holds ci, the last of the four player slots.
        Game_Main.plstep[3] = ciStep;                                               //現在位置
        //アイテム設定
        for (int i = 0; i < 3; i++)
        {
            // Fills row 3 of the item array.
            Game_Main.plitem[3, i] = ciItem[i];
        }
        Game_Main.plsleep[3] = ciSleep;                                             //睡眠フラグ
        Game_Main.plghost[3] = ciGhost;                                             //おばけフラグ
        Game_Main.pllock[3] = ciLock;                                               //移動ロック
        Game_Main.rsrank[3] = ciRank;                                               //順位
        Game_Main.rsspendturn[3] = ciSpendTurn;                                     //消費ターン数
        Game_Main.rsuseitem[3] = ciUseItem;                                         //アイテム使用個数
        Game_Main.rslead[3] = ciLead;                                               //最高順位数
        Game_Main.rsdislead[3] = ciDislead;                                         //最低順位数
        Game_Main.rstopturn[3] = ciTopTurn;                                         //最高順位の間ターン数
        #endregion
        // Volumes are written to Title_ButtonCtrl statics, not to Game_Main, so even the Title
        // mode starts with these levels.
        Title_ButtonCtrl.bgmvol = bgmVolume;
        Title_ButtonCtrl.sevol = seVolume;


        // Runs last, after every static has been written. That is why the loaded scene sees the
        // debug values and not the defaults.
        switch (debugSelect)
        {
            case Enum.DebugModes.Board:                                             //ボード画面
                // LoadScene here is the single-scene form. It replaces the current scene, this
                // object included, so Start runs once per play of the debug scene. The name must
                // match a scene in the build settings.
                SceneManager.LoadScene("game");
                break;
            case Enum.DebugModes.Result:                                            //リザルト画面
                // The result scene starts from the rank and statistic values copied above.
                SceneManager.LoadScene("result");
                break;
            case Enum.DebugModes.Title:                                             //タイトル画面
                // The Title mode loads the scene named "intro".
                SceneManager.LoadScene("intro");
                break;
        }
    }
}
