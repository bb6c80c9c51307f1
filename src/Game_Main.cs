/*
 * Sets up and runs one board race for four seats in a Unity scene. Start reads the stage's CSV
 * files for tiles, road path and special squares, builds a tile grid at twice the CSV resolution
 * and a list of road squares, then places each player from the static match state and draws the
 * HUD. Update drives the pause fade and pause menu, then calls Loop once or twice per frame. Loop
 * is a state machine on gameflag, with gametime as each state's frame counter. The static fields
 * carry turn, positions, items, status counters and result statistics that other scenes read, and
 * Loop calls SDC.FileSave at each turn start after the first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

public class Game_Main : MonoBehaviour
{
	/// <summary>
	/// Current state of Loop's state machine. Each state sets the next one and resets gametime when
	/// it hands over.
	/// </summary>
	private Enum.GameFlags gameflag;

	/// <summary>
	/// Per-state frame counter. A state is entered with 100000000 (200000000 straight after
	/// loading), reads any value at or above 100000000 as its first frame, and replaces it with a
	/// countdown. In item demos, -100 marks a finished demo that is waiting for the camera pan
	/// back.
	/// </summary>
	private int gametime;

	private bool pauseflag;

	/// <summary>
	/// Runs from -25 (fully unpaused) to 25 (pause screen fully shown). Fade alpha is 1 -
	/// |pausecnt|/25, so the screen is black at 0 in either direction.
	/// </summary>
	private int pausecnt;

	/// <summary>
	/// True while the decision input is held on empty space, so that Update runs Loop a second time
	/// in the same frame.
	/// </summary>
	private bool fastloop;

	/// <summary>
	/// Frames left in a camera pan from center[1] to center[0]. While it is above zero, Loop only
	/// pans and nudges sprites.
	/// </summary>
	private int centermovetime;

	/// <summary>
	/// center[0] is the seat the camera settles on and center[1] is the seat it pans from.
	/// ScrollMove blends the two over 32 frames.
	/// </summary>
	private int[] center = new int[2];

	/// <summary>
	/// Item box selection: 0 is the plain dice, and 1 to 3 select plitem[turn, cursor - 1]. The
	/// Dice state reuses it as the index of the next die to stop.
	/// </summary>
	private int cursor;

	private Enum.Items useitem;

	/// <summary>
	/// Result of the usability rules for the current cursor choice. When it is false, a human's
	/// decision is refused with a sound and the computer redraws.
	/// </summary>
	private bool canuseitem;

	/// <summary>
	/// Seat that the running item demo is aimed at. MissileAll, Ghost and Lock move it seat by
	/// seat.
	/// </summary>
	private int target;

	/// <summary>
	/// True when the target's shield was spent on the current hit, so the demo plays the block
	/// frames and skips the status effect.
	/// </summary>
	private bool targetblock;

	/// <summary>
	/// Road indices that carry a bomb, packed at the front in the order they were placed, with -1
	/// in the unused slots after them. Start reads it as given and does not reset it.
	/// </summary>
	public static int[] bomb = new int[20];

	/// <summary>
	/// Item taken from the target by the Box demo. None means nothing has been taken yet, and the
	/// Box demo uses that to tell its first pass at the turn player from its return pass.
	/// </summary>
	private Enum.Items snatchitem;

	/// <summary>
	/// Die values 0 to 5, shown as faces 1 to 6. Slots past the number of dice in play are rolled
	/// but not shown.
	/// </summary>
	private int[] dice = new int[4];

	/// <summary>
	/// Frames until the rolling dice change again. It is set to 4 for normal rolling and 32 for the
	/// Star die.
	/// </summary>
	private int dicecnt;

	/// <summary>
	/// Squares still to walk. A negative value walks backward, and each square reached moves it one
	/// step toward zero.
	/// </summary>
	private int steprest;

	/// <summary>
	/// Square where the current walk began. Overtakes of players who were already standing on that
	/// square are not counted.
	/// </summary>
	private int plstepold;

	/// <summary>
	/// Set after a Plus or Minus square starts a forced move, so the square where that move ends
	/// does not fire its own Plus, Minus or Sleep effect. Bombs still fire.
	/// </summary>
	private bool traped;

	/// <summary>
	/// Tile chip ids for the doubled grid, row-major with row 0 at the bottom. Each CSV cell covers
	/// a 2x2 block.
	/// </summary>
	private List<int> fld = new List<int>(16384);

	/// <summary>
	/// objnum, objx and objy are parallel lists. They hold a 0-based object id and the fld
	/// coordinate of the bottom-left chip of its cell.
	/// </summary>
	private List<int> objnum = new List<int>();

	private List<int> objx = new List<int>();

	private List<int> objy = new List<int>();

	/// <summary>
	/// Road squares in CSV cell units with y counted from the bottom. Index 0 is the start and the
	/// last index is the goal, so roadx.Count - 1 is the finishing square used throughout.
	/// </summary>
	private List<int> roadx = new List<int>();

	private List<int> roady = new List<int>();

	/// <summary>
	/// Effect of each road square, parallel to roadx. Entries not listed in the s file stay None.
	/// </summary>
	private List<Enum.RoadHitTypes> roadhittype = new List<Enum.RoadHitTypes>();

	/// <summary>
	/// Effect size per square: squares to move for Plus and Minus, turns to rest for Sleep.
	/// </summary>
	private List<int> roadhitcnt = new List<int>();

	/// <summary>
	/// Sprite positions in pixels. A square's centre is roadx*32+16, so plx % 32 == 16 means
	/// centred, and players sharing a square sit 8 pixels off in x and y.
	/// </summary>
	private int[] plx = new int[4];

	private int[] ply = new int[4];

	/// <summary>
	/// [pl,0] is the body sprite code, indexing myChr at pl*23 + code % 1000. [pl,1] is the overlay
	/// code into mysubChr. Codes of 1000 or more flip in x, and -1 hides the sprite.
	/// </summary>
	private int[,] planic = new int[4, 2];

	/// <summary>
	/// [pl,0] is the walk cycle counter (0 to 23). [pl,1] counts the frames of fixed pose at the
	/// start of a walk.
	/// </summary>
	private int[,] planit = new int[4, 3];

	/// <summary>
	/// Orbit step 0 to 127 for the ghost and lock icons. Update advances it only while one of those
	/// counters is positive.
	/// </summary>
	private int[] plsubr = new int[4];

	/// <summary>
	/// Two effect sprites. efz is a height added to efy when drawing, so a raised sprite still
	/// sorts by its ground position.
	/// </summary>
	private int[] efx = new int[2];

	private int[] efy = new int[2];

	private int[] efz = new int[2];

	/// <summary>
	/// Effect sprite codes, decoded by DrawEffect. -1 hides the sprite.
	/// </summary>
	private int[] efanic = new int[2];

	/// <summary>
	/// Frames left in the item pickup animation shown during a walk. Zero means none is running.
	/// </summary>
	private int[] efanit = new int[2];

	/// <summary>
	/// Set by RankCheck. plstep_max is the square of the foremost player still racing, and
	/// plstep_min is the square of the worst-ranked player.
	/// </summary>
	private int plstep_max;

	private int plstep_min;

	/// <summary>
	/// After Start these hold the doubled size, so fldw / 2 and fldh / 2 are the CSV cell counts.
	/// </summary>
	private int fldw;

	private int fldh;

	/// <summary>
	/// Frames the left [0] or right [1] input has been held, with -1 when released. Key_Left and
	/// Key_Right read it for auto-repeat.
	/// </summary>
	private int[] arrowkeytime = new int[2];

	private CSVReader csvCB = new CSVReader();

	private SaveDataCtrl SDC = new SaveDataCtrl();

	/// <summary>
	/// Taps counted while paused. Five taps leave for the title scene, and the count resets on any
	/// frame that is not paused.
	/// </summary>
	private int escapebtncnt;

	/// <summary>
	/// Stage number used for the CSV file names, the tile rules and the music track.
	/// </summary>
	public static int stage;

	/// <summary>
	/// True for seats played by the computer.
	/// </summary>
	public static bool[] plcom = new bool[4];

	/// <summary>
	/// Seat whose turn it is. Turns skip seats already on the goal square.
	/// </summary>
	public static int turn;

	/// <summary>
	/// Road index of each seat. A value of roadx.Count - 1 means that seat has finished.
	/// </summary>
	public static int[] plstep = new int[4];

	/// <summary>
	/// Three item slots per seat, kept packed toward slot 0 with None after the last item. Every
	/// removal shifts later slots down.
	/// </summary>
	public static Enum.Items[,] plitem = new Enum.Items[4, 3];

	/// <summary>
	/// plsleep, plghost and pllock count the turns left for each status. A new hit keeps the larger
	/// of the old and new counts.
	/// </summary>
	public static int[] plsleep = new int[4];

	public static int[] plghost = new int[4];

	public static int[] pllock = new int[4];

	/// <summary>
	/// Rank of each seat, 0 for the best. Tied seats share a rank, and finished seats keep the rank
	/// they finished with.
	/// </summary>
	public static int[] rsrank = new int[4];

	/// <summary>
	/// rsspendturn counts every turn a seat ends, and rstopturn counts the ones it ends while
	/// ranked first.
	/// </summary>
	public static int[] rsspendturn = new int[4];

	public static int[] rsuseitem = new int[4];

	/// <summary>
	/// Overtakes made (rslead) and suffered (rsdislead), counted as a walker crosses a square
	/// boundary past another player.
	/// </summary>
	public static int[] rslead = new int[4];

	public static int[] rsdislead = new int[4];

	public static int[] rstopturn = new int[4];

	public Sprite[] plcomChr;

	public Sprite[] numberChr;

	public Sprite[] spacegoalChr;

	public Sprite[] itemChr;

	public Sprite[] lnumberChr;

	public Sprite[] litemChr;

	public Sprite[] diceChr;

	/// <summary>
	/// Body frames, 23 per seat, in seat order.
	/// </summary>
	public Sprite[] myChr;

	public Sprite[] mysubChr;

	public Sprite[] effectChr;

	private Transform[] itemboxTR = new Transform[4];

	/// <summary>
	/// Two renderers per box: [i*2] is the icon and [i*2+1] the lock overlay. Box 0 is the plain
	/// dice and boxes 1 to 3 follow the item slots.
	/// </summary>
	private SpriteRenderer[] itemboxSR = new SpriteRenderer[8];

	private Transform itemcursorTR;

	private SpriteRenderer itemcursorSR;

	private Transform[] diceTR = new Transform[4];

	/// <summary>
	/// Two renderers per die: [j*2] is the number and [j*2+1] the die body.
	/// </summary>
	private SpriteRenderer[] diceSR = new SpriteRenderer[8];

	private Transform[] stepTR = new Transform[2];

	private SpriteRenderer[] stepSR = new SpriteRenderer[2];

	private Transform scpTR;

	private BGParent bgBGP;

	private ObjectParent objectOP;

	private RoadParent roadRP;

	private Transform[] myTR = new Transform[4];

	private Transform[] mysubTR = new Transform[16];

	/// <summary>
	/// Four renderers per seat: 0 is the body, 1 the overlay, 2 the ghost icon and 3 the lock icon.
	/// Renderers 2 and 3 orbit the body.
	/// </summary>
	private SpriteRenderer[] mySR = new SpriteRenderer[16];

	private SortingGroup[] mySG = new SortingGroup[4];

	private Transform[] efTR = new Transform[2];

	private SpriteRenderer[] efSR = new SpriteRenderer[2];

	private GameObject[] talkGO = new GameObject[2];

	private Text talkTX;

	private SpriteRenderer[] uiplcomSR = new SpriteRenderer[4];

	private SpriteRenderer[] uirankSR = new SpriteRenderer[4];

	private SpriteRenderer[] uispacegoalSR = new SpriteRenderer[4];

	/// <summary>
	/// Three digit renderers per seat, ones first.
	/// </summary>
	private SpriteRenderer[] uistepSR = new SpriteRenderer[12];

	private SpriteRenderer[] uiitemSR = new SpriteRenderer[12];

	private Transform uiturnTR;

	private SpriteRenderer[] uiturnSR = new SpriteRenderer[2];

	private SpriteRenderer pafadeSR;

	private GameObject pauseGO;

	private Transform mmTR;

	private Transform mmbackTR;

	private Transform mmstartTR;

	private Transform mmgoalTR;

	private Transform[] mmmyTR = new Transform[4];

	private SpriteRenderer[] mmmySR = new SpriteRenderer[4];

	private MmRoadParent mmroadMRP;

	private Collider2D[] itembtnCol = new Collider2D[4];

	private Collider2D pausebtnCol;

	private SoundManager soundM;

	/// <summary>
	/// Display strings indexed by a count from 0 to 15. Any count shown through this table must
	/// stay in that range, because a larger index throws.
	/// </summary>
	private string[] b_dnum = new string[]
	{
		"\uff10",
		"\uff11",
		"\uff12",
		"\uff13",
		"\uff14",
		"\uff15",
		"\uff16",
		"\uff17",
		"\uff18",
		"\uff19",
		"\uff11\uff10",
		"\uff11\uff11",
		"\uff11\uff12",
		"\uff11\uff13",
		"\uff11\uff14",
		"\uff11\uff15"
	};

	/// <summary>
	/// Resolves scene objects by name, resets per-race state, builds the field, road and minimap
	/// from the stage's CSV files, places the players, and starts the music and fade-in. Loop does
	/// not run its first state until FadeChange.isFadeIn is cleared.
	/// </summary>
	private void Start()
	{
		Transform[] groupTR = new Transform[2];
		List<int[]> cells = new List<int[]>(16384);
		// Every Find here expects the scene's object names. A missing object leaves a null and
		// throws at the first member access.
		groupTR[0] = GameObject.Find("Select").transform;
		groupTR[1] = groupTR[0].Find("ItemBox");
		itemcursorTR = groupTR[1].Find("Cursor");
		itemcursorSR = itemcursorTR.GetComponent<SpriteRenderer>();
		for (int i = 0; i < 4; i++)
		{
			itemboxTR[i] = groupTR[1].Find(i.ToString());
			// Each item box stores its icon at an even index and its lock overlay at the next odd
			// index, matching the layout DrawItemBox uses.
			itemboxSR[i * 2] = itemboxTR[i].GetComponent<SpriteRenderer>();
			itemboxSR[i * 2 + 1] = itemboxTR[i].Find("Locked").GetComponent<SpriteRenderer>();
		}
		groupTR[1] = groupTR[0].Find("Dice");
		for (int j = 0; j < 4; j++)
		{
			diceTR[j] = groupTR[1].Find(j.ToString());
			diceSR[j * 2] = diceTR[j].Find("Num").GetComponent<SpriteRenderer>();
			diceSR[j * 2 + 1] = diceTR[j].GetComponent<SpriteRenderer>();
		}
		groupTR[1] = groupTR[0].Find("Step");
		for (int k = 0; k < 2; k++)
		{
			stepTR[k] = groupTR[1].Find(k.ToString());
			stepSR[k] = stepTR[k].GetComponent<SpriteRenderer>();
		}
		scpTR = GameObject.Find("ScrollParent").transform;
		bgBGP = scpTR.Find("BGParent").GetComponent<BGParent>();
		objectOP = scpTR.Find("ObjectParent").GetComponent<ObjectParent>();
		roadRP = scpTR.Find("RoadParent").GetComponent<RoadParent>();
		for (int l = 0; l < 4; l++)
		{
			myTR[l] = scpTR.Find("My_" + (l + 1) + "P");
			for (int m = 0; m < 4; m++)
			{
				mysubTR[l * 4 + m] = myTR[l].Find("Sprite").Find(m.ToString()).transform;
				mySR[l * 4 + m] = myTR[l].Find("Sprite").Find(m.ToString()).GetComponent<SpriteRenderer>();
			}
			mySG[l] = myTR[l].Find("Sprite").GetComponent<SortingGroup>();
		}
		for (int n = 0; n < 2; n++)
		{
			efTR[n] = scpTR.Find("Effect_" + n);
			efSR[n] = efTR[n].GetComponent<SpriteRenderer>();
		}
		talkGO[0] = GameObject.Find("Talk_Parent");
		talkGO[1] = GameObject.Find("Talk_Canvas");
		talkTX = talkGO[1].transform.Find("Talk_Lines").GetComponent<Text>();
		for (int i = 0; i < 4; i++)
		{
			groupTR[0] = GameObject.Find("UI_" + i).transform;
			uiplcomSR[i] = groupTR[0].Find("Chara").Find("PlCom").GetComponent<SpriteRenderer>();
			uirankSR[i] = groupTR[0].Find("Rank").Find("0").GetComponent<SpriteRenderer>();
			uispacegoalSR[i] = groupTR[0].Find("Step").GetComponent<SpriteRenderer>();
			for (int j = 0; j < 3; j++)
			{
				uistepSR[i * 3 + j] = groupTR[0].Find("Step").Find(j.ToString()).GetComponent<SpriteRenderer>();
			}
			for (int j = 0; j < 3; j++)
			{
				uiitemSR[i * 3 + j] = groupTR[0].Find("Item").Find(j.ToString()).GetComponent<SpriteRenderer>();
			}
		}
		uiturnTR = GameObject.Find("UI_Turn").transform;
		uiturnSR[0] = uiturnTR.Find("Left").GetComponent<SpriteRenderer>();
		uiturnSR[1] = uiturnTR.Find("Right").GetComponent<SpriteRenderer>();
		pafadeSR = GameObject.Find("Pa_Fade").GetComponent<SpriteRenderer>();
		pauseGO = GameObject.Find("Pause");
		mmTR = pauseGO.transform.Find("MiniMap");
		mmbackTR = mmTR.Find("Mm_DistG");
		mmstartTR = mmTR.Find("Mm_Start");
		mmgoalTR = mmTR.Find("Mm_Goal");
		for (int i = 0; i < 4; i++)
		{
			mmmyTR[i] = mmTR.Find("Mm_" + (i + 1) + "P");
			mmmySR[i] = mmmyTR[i].GetComponent<SpriteRenderer>();
		}
		mmroadMRP = mmTR.Find("Mm_RoadParent").GetComponent<MmRoadParent>();
		for (int i = 0; i < 4; i++)
		{
			itembtnCol[i] = itemboxTR[i].GetComponent<Collider2D>();
		}
		pausebtnCol = GameObject.Find("GPad_Pause").GetComponent<Collider2D>();
		soundM = GameObject.Find("SoundManager").GetComponent<SoundManager>();
		// Load is the first state, and it waits for the fade-in flag to clear.
		gameflag = Enum.GameFlags.Load;
		gametime = 0;
		pauseflag = false;
		// -25 is the resting unpaused value, so the pause fade starts fully clear.
		pausecnt = -25;
		fastloop = false;
		// Both camera slots start on the current seat, so no pan runs at load.
		for (int i = 0; i < 2; i++)
		{
			center[i] = turn;
		}
		cursor = 0;
		useitem = Enum.Items.Dice;
		canuseitem = true;
		target = 0;
		targetblock = false;
		snatchitem = Enum.Items.None;
		for (int i = 0; i < 4; i++)
		{
			dice[i] = 0;
		}
		dicecnt = 0;
		steprest = 0;
		plstepold = 0;
		traped = false;
		for (int i = 0; i < 2; i++)
		{
			arrowkeytime[i] = -1;
		}
		escapebtncnt = 0;
		Random.State state = Random.state;
		// The generator is reseeded with a fixed value so that random choices made while building
		// the field, such as the random chips on stage 7, come out the same on every load of a stage.
		// The caller's state is saved on the line before and put back after the field and objects
		// are placed, so dice and item rolls later on are not affected by the fixed seed.
		Random.InitState(-299792458);
		cells.Clear();
		fld.Clear();
		objnum.Clear();
		objx.Clear();
		objy.Clear();
		csvCB.CSVRead("Stages/f" + stage);
		// Columns 1 and 2 of the header row give the width and height in CSV cells.
		fldw = int.Parse(csvCB.csvDatas[0][1]);
		fldh = int.Parse(csvCB.csvDatas[0][2]);
		// cells holds one pair per CSV cell: the tile kind, then the 1-based object id, with 0
		// meaning no object.
		for (int y = 0; y < fldh; y++)
		{
			for (int x = 0; x < fldw; x++)
			{
				cells.Add(new int[2]);
			}
		}
		for (int y = 0; y < fldh; y++)
		{
			for (int x = 0; x < fldw; x++)
			{
				// CSV rows are stored top to bottom. The row is flipped so that cells row 0 is the
				// bottom of the stage, and +1 skips the header row. Each cell uses three columns:
				// the tile kind at +1 and the object id at +2.
				cells[y * fldw + x][0] = int.Parse(csvCB.csvDatas[fldh - 1 - y + 1][x * 3 + 1]);
				cells[y * fldw + x][1] = int.Parse(csvCB.csvDatas[fldh - 1 - y + 1][x * 3 + 2]);
			}
		}
		// From here on fldw and fldh count chips, two per CSV cell in each direction. Later loops
		// over CSV cells use fldw / 2 and fldh / 2.
		fldw *= 2;
		fldh *= 2;
		// fld starts as all zeros, so any tile kind that a stage's rules do not handle keeps chip
		// 0.
		for (int y = 0; y < fldh; y++)
		{
			for (int x = 0; x < fldw; x++)
			{
				fld.Add(0);
			}
		}
		// The layers are prepared for the stage before chips are written. PrioBG and the object
		// sort points give the draw order.
		bgBGP.folder = 0;
		bgBGP.ChangeScr(fldw, fldh, stage);
		bgBGP.PrioBG(1);
		objectOP.folder = 0;
		objectOP.ChangeScr(stage);
		// Converts each CSV cell into four chips. Stage 1, stages 6 and 7, and all other stages
		// each have their own mapping. A neighbour test on y + 1 looks at the cell above, because
		// row 0 is the bottom.
		for (int y = 0; y < fldh / 2; y++)
		{
			for (int x = 0; x < fldw / 2; x++)
			{
				int chip = 0;
				if (stage != 1)
				{
					if (stage == 6 || stage == 7)
					{
						// Stages 6 and 7 use fixed chip patterns, chosen from the cell's own kind
						// and the kind of the cell above or below.
						switch (cells[y * fldw / 2 + x][0])
						{
						case 0:
							for (int dy = 0; dy < 2; dy++)
							{
								for (int dx = 0; dx < 2; dx++)
								{
									// Kind 0 gives chips 2 and 3 on the bottom row and 0 and 1 on
									// the top row, so the block reads 0 1 over 2 3 on screen.
									fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 2 - dy * 2 + dx;
								}
							}
							break;
						case 1:
							// Kind 1 under a kind 0 cell gets edge chips 4 and 5 on its top row
							// and 6 below. Otherwise all four chips are 6.
							if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] == 0)
							{
								for (int dx = 0; dx < 2; dx++)
								{
									fld[(y * 2 + 1) * fldw + (x * 2 + dx)] = 4 + dx;
									fld[y * 2 * fldw + (x * 2 + dx)] = 6;
								}
							}
							else
							{
								for (int dy = 0; dy < 2; dy++)
								{
									for (int dx = 0; dx < 2; dx++)
									{
										fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 6;
									}
								}
							}
							break;
						case 2:
							switch (stage)
							{
							case 6:
								// Stage 6 kind 2 chooses from its neighbours. With kind 1 below it
								// uses 7 on the bottom row and 8 on the top. With kind 1 above it
								// uses 8 then 9, with kind 3 above 8 then 10, and in every other
								// case all 8.
								if (y >= 1 && cells[(y - 1) * fldw / 2 + x][0] == 1)
								{
									for (int dy = 0; dy < 2; dy++)
									{
										for (int dx = 0; dx < 2; dx++)
										{
											fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 7 + dy;
										}
									}
								}
								else if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] == 1)
								{
									for (int dy = 0; dy < 2; dy++)
									{
										for (int dx = 0; dx < 2; dx++)
										{
											fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 8 + dy;
										}
									}
								}
								else if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] == 3)
								{
									for (int dy = 0; dy < 2; dy++)
									{
										for (int dx = 0; dx < 2; dx++)
										{
											fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 8 + dy * 2;
										}
									}
								}
								else
								{
									for (int dy = 0; dy < 2; dy++)
									{
										for (int dx = 0; dx < 2; dx++)
										{
											fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 8;
										}
									}
								}
								break;
							case 7:
								for (int dy = 0; dy < 2; dy++)
								{
									for (int dx = 0; dx < 2; dx++)
									{
										fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 6;
									}
								}
								// Stage 7 kind 2 is all 6 except for a single chip 7 at the
								// bottom-left.
								fld[y * 2 * fldw + x * 2] = 7;
								break;
							}
							break;
						case 3:
							switch (stage)
							{
							case 6:
								for (int dy = 0; dy < 2; dy++)
								{
									for (int dx = 0; dx < 2; dx++)
									{
										// Stage 6 kind 3 fills the whole block with chip 11.
										fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 11;
									}
								}
								break;
							case 7:
							{
								// Stage 7 kind 3 takes its top row from the cell above, in the
								// same way as kind 1.
								if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] == 0)
								{
									for (int dx = 0; dx < 2; dx++)
									{
										fld[(y * 2 + 1) * fldw + (x * 2 + dx)] = 4 + dx;
									}
								}
								else
								{
									for (int dx = 0; dx < 2; dx++)
									{
										fld[(y * 2 + 1) * fldw + (x * 2 + dx)] = 6;
									}
								}
								// One draw from 0 to 15 gives two chips from 8 to 11: the left
								// uses draw / 4 % 4 and the right uses draw % 4. For example, draw
								// = 9 gives a left chip of 8 + 2 = 10 and a right chip of 8 + 1 =
								// 9.
								int draw = Random.Range(0, 16);
								for (int dx = 0; dx < 2; dx++)
								{
									fld[y * 2 * fldw + (x * 2 + dx)] = 8 + draw / (4 - dx * 3) % 4;
								}
								break;
							}
							}
							break;
						}
					}
					else
					{
						// Other stages handle kinds 0 to 10. Kinds 0/1, 5/6 and 7/8 are
						// edge-shaded pairs built from base chip 4 or 13. The pairs differ only in
						// which neighbour kinds count as an edge.
						switch (cells[y * fldw / 2 + x][0])
						{
						case 0:
						case 1:
						{
							// Base chip 4 or 13, adjusted toward the edges: +3 when the cell below
							// differs, -3 above, -1 to the left, +1 to the right. For example, the
							// bottom-left chip of a kind 0 cell over a different cell, with a
							// different left neighbour, gets 4+3-1 = 6. Neighbours of kind 5 or
							// more do not count as edges here.
							int basechip = 4 + cells[y * fldw / 2 + x][0] * 9;
							chip = basechip;
							if (y > 0 && cells[(y - 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0] && cells[(y - 1) * fldw / 2 + x][0] < 5)
							{
								chip += 3;
							}
							if (x > 0 && cells[y * fldw / 2 + x - 1][0] != cells[y * fldw / 2 + x][0] && cells[y * fldw / 2 + x - 1][0] < 5)
							{
								chip--;
							}
							fld[y * 2 * fldw + x * 2] = chip;
							chip = basechip;
							if (y > 0 && cells[(y - 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0] && cells[(y - 1) * fldw / 2 + x][0] < 5)
							{
								chip += 3;
							}
							if (x < fldw / 2 - 1 && cells[y * fldw / 2 + x + 1][0] != cells[y * fldw / 2 + x][0] && cells[y * fldw / 2 + x + 1][0] < 5)
							{
								chip++;
							}
							fld[y * 2 * fldw + (x * 2 + 1)] = chip;
							chip = basechip;
							if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0] && cells[(y + 1) * fldw / 2 + x][0] < 5)
							{
								chip -= 3;
							}
							if (x > 0 && cells[y * fldw / 2 + x - 1][0] != cells[y * fldw / 2 + x][0] && cells[y * fldw / 2 + x - 1][0] < 5)
							{
								chip--;
							}
							fld[(y * 2 + 1) * fldw + x * 2] = chip;
							chip = basechip;
							if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0] && cells[(y + 1) * fldw / 2 + x][0] < 5)
							{
								chip -= 3;
							}
							if (x < fldw / 2 - 1 && cells[y * fldw / 2 + x + 1][0] != cells[y * fldw / 2 + x][0] && cells[y * fldw / 2 + x + 1][0] < 5)
							{
								chip++;
							}
							fld[(y * 2 + 1) * fldw + (x * 2 + 1)] = chip;
							break;
						}
						case 2:
							switch (stage)
							{
							case 0:
							case 2:
							case 3:
								// On stages 0, 2 and 3, kind 2 with a kind 1 or 6 cell above uses
								// 18 on the bottom row and 19 on the top. Otherwise it is all 18.
								// Stages without a case here leave chip 0.
								if (y < fldh / 2 - 1 && (cells[(y + 1) * fldw / 2 + x][0] == 1 || cells[(y + 1) * fldw / 2 + x][0] == 6))
								{
									for (int dy = 0; dy < 2; dy++)
									{
										for (int dx = 0; dx < 2; dx++)
										{
											fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 18 + dy;
										}
									}
								}
								else
								{
									for (int dy = 0; dy < 2; dy++)
									{
										for (int dx = 0; dx < 2; dx++)
										{
											fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 18;
										}
									}
								}
								break;
							case 4:
							case 5:
								// On stages 4 and 5, kind 2 is all 19 under a kind 4 cell and
								// otherwise all 18.
								if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] == 4)
								{
									for (int dy = 0; dy < 2; dy++)
									{
										for (int dx = 0; dx < 2; dx++)
										{
											fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 19;
										}
									}
								}
								else
								{
									for (int dy = 0; dy < 2; dy++)
									{
										for (int dx = 0; dx < 2; dx++)
										{
											fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 18;
										}
									}
								}
								break;
							}
							break;
						case 3:
						{
							// Kind 3 uses chip 20 in the left column and 21 in the right.
							for (int dy = 0; dy < 2; dy++)
							{
								for (int dx = 0; dx < 2; dx++)
								{
									fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 20 + dx;
								}
							}
							break;
						}
						case 4:
						{
							for (int dy = 0; dy < 2; dy++)
							{
								for (int dx = 0; dx < 2; dx++)
								{
									// Kind 4 uses chip 23 on the bottom row and 22 on the top.
									fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 23 - dy;
								}
							}
							break;
						}
						case 5:
						case 6:
						{
							// Kinds 5 and 6 map onto the same base chips as 0 and 1 (4 and 13).
							// Any differing neighbour below kind 7 counts as an edge, so kinds 0
							// to 6 shade against each other.
							int basechip = 4 + (cells[y * fldw / 2 + x][0] - 5) * 9;
							chip = basechip;
							if (y > 0 && cells[(y - 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0] && cells[(y - 1) * fldw / 2 + x][0] < 7)
							{
								chip += 3;
							}
							if (x > 0 && cells[y * fldw / 2 + x - 1][0] != cells[y * fldw / 2 + x][0] && cells[y * fldw / 2 + x - 1][0] < 7)
							{
								chip--;
							}
							fld[y * 2 * fldw + x * 2] = chip;
							chip = basechip;
							if (y > 0 && cells[(y - 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0] && cells[(y - 1) * fldw / 2 + x][0] < 7)
							{
								chip += 3;
							}
							if (x < fldw / 2 - 1 && cells[y * fldw / 2 + x + 1][0] != cells[y * fldw / 2 + x][0] && cells[y * fldw / 2 + x + 1][0] < 7)
							{
								chip++;
							}
							fld[y * 2 * fldw + (x * 2 + 1)] = chip;
							chip = basechip;
							if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0] && cells[(y + 1) * fldw / 2 + x][0] < 7)
							{
								chip -= 3;
							}
							if (x > 0 && cells[y * fldw / 2 + x - 1][0] != cells[y * fldw / 2 + x][0] && cells[y * fldw / 2 + x - 1][0] < 7)
							{
								chip--;
							}
							fld[(y * 2 + 1) * fldw + x * 2] = chip;
							chip = basechip;
							if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0] && cells[(y + 1) * fldw / 2 + x][0] < 7)
							{
								chip -= 3;
							}
							if (x < fldw / 2 - 1 && cells[y * fldw / 2 + x + 1][0] != cells[y * fldw / 2 + x][0] && cells[y * fldw / 2 + x + 1][0] < 7)
							{
								chip++;
							}
							fld[(y * 2 + 1) * fldw + (x * 2 + 1)] = chip;
							break;
						}
						case 7:
						case 8:
						{
							// Kinds 7 and 8 also use base 4 or 13, but every differing neighbour
							// counts as an edge. For example, a kind 7 cell with a kind 8 cell to
							// its right gives its right-hand chips 4 + 1 = 5, or 5 + 3 = 8 on the
							// bottom row when the cell below differs too.
							int basechip = 4 + (cells[y * fldw / 2 + x][0] - 7) * 9;
							chip = basechip;
							if (y > 0 && cells[(y - 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0])
							{
								chip += 3;
							}
							if (x > 0 && cells[y * fldw / 2 + x - 1][0] != cells[y * fldw / 2 + x][0])
							{
								chip--;
							}
							fld[y * 2 * fldw + x * 2] = chip;
							chip = basechip;
							if (y > 0 && cells[(y - 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0])
							{
								chip += 3;
							}
							if (x < fldw / 2 - 1 && cells[y * fldw / 2 + x + 1][0] != cells[y * fldw / 2 + x][0])
							{
								chip++;
							}
							fld[y * 2 * fldw + (x * 2 + 1)] = chip;
							chip = basechip;
							if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0])
							{
								chip -= 3;
							}
							if (x > 0 && cells[y * fldw / 2 + x - 1][0] != cells[y * fldw / 2 + x][0])
							{
								chip--;
							}
							fld[(y * 2 + 1) * fldw + x * 2] = chip;
							chip = basechip;
							if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0])
							{
								chip -= 3;
							}
							if (x < fldw / 2 - 1 && cells[y * fldw / 2 + x + 1][0] != cells[y * fldw / 2 + x][0])
							{
								chip++;
							}
							fld[(y * 2 + 1) * fldw + (x * 2 + 1)] = chip;
							break;
						}
						case 9:
						{
							for (int dy = 0; dy < 2; dy++)
							{
								for (int dx = 0; dx < 2; dx++)
								{
									// Kind 9 fills the block with chip 24.
									fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 24;
								}
							}
							break;
						}
						case 10:
						{
							for (int dy = 0; dy < 2; dy++)
							{
								for (int dx = 0; dx < 2; dx++)
								{
									// Kind 10 uses chip 25 on the bottom row and 26 on the top.
									fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 25 + dy;
								}
							}
							break;
						}
						}
					}
				}
				else
				{
					// Stage 1 has only kinds 0 to 4. Kind 0 shades against any different
					// neighbour.
					switch (cells[y * fldw / 2 + x][0])
					{
					case 0:
					{
						int basechip = 4;
						chip = basechip;
						if (y > 0 && cells[(y - 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0])
						{
							chip += 3;
						}
						if (x > 0 && cells[y * fldw / 2 + x - 1][0] != cells[y * fldw / 2 + x][0])
						{
							chip--;
						}
						fld[y * 2 * fldw + x * 2] = chip;
						chip = basechip;
						if (y > 0 && cells[(y - 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0])
						{
							chip += 3;
						}
						if (x < fldw / 2 - 1 && cells[y * fldw / 2 + x + 1][0] != cells[y * fldw / 2 + x][0])
						{
							chip++;
						}
						fld[y * 2 * fldw + (x * 2 + 1)] = chip;
						chip = basechip;
						if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0])
						{
							chip -= 3;
						}
						if (x > 0 && cells[y * fldw / 2 + x - 1][0] != cells[y * fldw / 2 + x][0])
						{
							chip--;
						}
						fld[(y * 2 + 1) * fldw + x * 2] = chip;
						chip = basechip;
						if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] != cells[y * fldw / 2 + x][0])
						{
							chip -= 3;
						}
						if (x < fldw / 2 - 1 && cells[y * fldw / 2 + x + 1][0] != cells[y * fldw / 2 + x][0])
						{
							chip++;
						}
						fld[(y * 2 + 1) * fldw + (x * 2 + 1)] = chip;
						break;
					}
					case 1:
					{
						// On stage 1, kind 1 treats only neighbours of kind 2 or more as edges, so
						// a kind 1 cell next to kind 0 shows no edge there.
						int basechip = 13;
						chip = basechip;
						if (y > 0 && cells[(y - 1) * fldw / 2 + x][0] >= 2)
						{
							chip += 3;
						}
						if (x > 0 && cells[y * fldw / 2 + x - 1][0] >= 2)
						{
							chip--;
						}
						fld[y * 2 * fldw + x * 2] = chip;
						chip = basechip;
						if (y > 0 && cells[(y - 1) * fldw / 2 + x][0] >= 2)
						{
							chip += 3;
						}
						if (x < fldw / 2 - 1 && cells[y * fldw / 2 + x + 1][0] >= 2)
						{
							chip++;
						}
						fld[y * 2 * fldw + (x * 2 + 1)] = chip;
						chip = basechip;
						if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] >= 2)
						{
							chip -= 3;
						}
						if (x > 0 && cells[y * fldw / 2 + x - 1][0] >= 2)
						{
							chip--;
						}
						fld[(y * 2 + 1) * fldw + x * 2] = chip;
						chip = basechip;
						if (y < fldh / 2 - 1 && cells[(y + 1) * fldw / 2 + x][0] >= 2)
						{
							chip -= 3;
						}
						if (x < fldw / 2 - 1 && cells[y * fldw / 2 + x + 1][0] >= 2)
						{
							chip++;
						}
						fld[(y * 2 + 1) * fldw + (x * 2 + 1)] = chip;
						break;
					}
					case 2:
					{
						for (int dy = 0; dy < 2; dy++)
						{
							for (int dx = 0; dx < 2; dx++)
							{
								fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 18;
							}
						}
						break;
					}
					case 3:
					{
						for (int dy = 0; dy < 2; dy++)
						{
							for (int dx = 0; dx < 2; dx++)
							{
								fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 20 + dx;
							}
						}
						break;
					}
					case 4:
					{
						for (int dy = 0; dy < 2; dy++)
						{
							for (int dx = 0; dx < 2; dx++)
							{
								fld[(y * 2 + dy) * fldw + (x * 2 + dx)] = 23 - dy;
							}
						}
						break;
					}
					}
				}
				// The object id in the CSV is 1-based, and it is stored 0-based at the chip
				// coordinate of the cell's bottom-left corner.
				if (cells[y * fldw / 2 + x][1] >= 1)
				{
					objnum.Add(cells[y * fldw / 2 + x][1] - 1);
					objx.Add(x * 2);
					objy.Add(y * 2);
				}
			}
		}
		// Sends every chip to the background layer. The colour arguments stay at full white.
		for (int y = 0; y < fldh; y++)
		{
			for (int x = 0; x < fldw; x++)
			{
				bgBGP.SetChip(x, y, fld[y * fldw + x], 1f, 1f, 1f);
			}
		}
		for (int i = 0; i < objnum.Count; i++)
		{
			objectOP.SetChip(objnum[i], objx[i], objy[i], 1f, 1f, 1f);
			// 899 - objy*8 equals the order DrawPlayer gives a sprite at pixel height objy*16,
			// since a chip is half of a 32-pixel square. The -2 puts the object just behind a
			// player at the same height.
			objectOP.PrioObject_Point(899 - objy[i] * 8 - 2);
		}
		Random.state = state;
		roadx.Clear();
		roady.Clear();
		roadhittype.Clear();
		roadhitcnt.Clear();
		csvCB.CSVRead("Stages/r" + stage);
		// The first road row gives the start square: x as is, and y flipped to count from the
		// bottom.
		roadx.Add(int.Parse(csvCB.csvDatas[0][0]));
		roady.Add(fldh / 2 - 1 - int.Parse(csvCB.csvDatas[0][1]));
		// Each later row is one straight run. A row whose first column is 0 moves vertically by
		// its second column; otherwise it moves horizontally by its first column. Each run adds
		// one square per unit, stepping by the sign. For example, the row "0,-3" appends three
		// squares, each one lower than the last. A vertical count is added to the flipped y
		// without negation, so a positive count goes up.
		for (int row = 1; row < csvCB.csvDatas.Count; row++)
		{
			if (int.Parse(csvCB.csvDatas[row][0]) == 0)
			{
				for (int j = 0; j < Mathf.Abs(int.Parse(csvCB.csvDatas[row][1])); j++)
				{
					roadx.Add(roadx[roadx.Count - 1]);
					roady.Add(roady[roady.Count - 1] + (int)Mathf.Sign(int.Parse(csvCB.csvDatas[row][1])));
				}
			}
			else
			{
				for (int j = 0; j < Mathf.Abs(int.Parse(csvCB.csvDatas[row][0])); j++)
				{
					roadx.Add(roadx[roadx.Count - 1] + (int)Mathf.Sign(int.Parse(csvCB.csvDatas[row][0])));
					roady.Add(roady[roady.Count - 1]);
				}
			}
		}
		// Every square starts as None with count 0 before the s file marks the special ones.
		for (int i = 0; i < roadx.Count; i++)
		{
			roadhittype.Add(Enum.RoadHitTypes.None);
			roadhitcnt.Add(0);
		}
		// Each s row is a road index, a letter (p, m, s or i) and a count. An unknown letter
		// leaves the type as None but still stores the count.
		csvCB.CSVRead("Stages/s" + stage);
		for (int row = 0; row < csvCB.csvDatas.Count; row++)
		{
			switch (csvCB.csvDatas[row][1])
			{
			case "p":
				roadhittype[int.Parse(csvCB.csvDatas[row][0])] = Enum.RoadHitTypes.Plus;
				break;
			case "m":
				roadhittype[int.Parse(csvCB.csvDatas[row][0])] = Enum.RoadHitTypes.Minus;
				break;
			case "s":
				roadhittype[int.Parse(csvCB.csvDatas[row][0])] = Enum.RoadHitTypes.Sleep;
				break;
			case "i":
				roadhittype[int.Parse(csvCB.csvDatas[row][0])] = Enum.RoadHitTypes.Item;
				break;
			}
			roadhitcnt[int.Parse(csvCB.csvDatas[row][0])] = int.Parse(csvCB.csvDatas[row][2]);
		}
		// Road chips use 5 for the start, 6 for the goal, 7 for a bombed square, and otherwise the
		// square's RoadHitTypes value cast to int.
		roadRP.folder = 0;
		roadRP.ChangeScr(0);
		for (int i = 0; i < roadx.Count; i++)
		{
			if (i == 0)
			{
				roadRP.SetChip(roadx[i], roady[i], 5, 0, 0, 1f, 1f, 1f);
				continue;
			}
			if (i == roadx.Count - 1)
			{
				// The goal chip is passed a fixed x offset of -16 instead of the direction from
				// the previous square.
				roadRP.SetChip(roadx[i], roady[i], 6, -16, 0, 1f, 1f, 1f);
				continue;
			}
			bool bombed = false;
			// A bomb list entry equal to this index marks the square as bombed. Unused entries are
			// -1 and never match.
			for (int j = 0; j < 20; j++)
			{
				if (bomb[j] == i)
				{
					bombed = true;
					break;
				}
			}
			if (bombed)
			{
				roadRP.SetChip(roadx[i], roady[i], 7, (roadx[i - 1] - roadx[i]) * 16, (roady[i - 1] - roady[i]) * 16, 1f, 1f, 1f);
			}
			else
			{
				// The offset arguments are the step back to the previous square times 16. For
				// example, a square one to the right of the previous one passes (-16, 0).
				roadRP.SetChip(roadx[i], roady[i], (int)roadhittype[i], (roadx[i - 1] - roadx[i]) * 16, (roady[i - 1] - roady[i]) * 16, 1f, 1f, 1f);
			}
		}
		int[] xs = roadx.ToArray();
		int[] ys = roady.ToArray();
		// The minimap spaces squares 0.06 apart, and the whole map is shifted left and down by
		// half the road's extent times that spacing. For example, a road spanning 20 squares in x
		// gives an x of -0.6.
		mmTR.localPosition = new Vector3(-Mathf.Abs(Mathf.Min(xs) - Mathf.Max(xs)) * 0.03f, -Mathf.Abs(Mathf.Min(ys) - Mathf.Max(ys)) * 0.03f - 0.12f, 0f);
		// The backdrop undoes the map's shift so that it sits over the road's middle.
		mmbackTR.localPosition = new Vector3(0f - mmTR.localPosition.x, 0f - mmTR.localPosition.y - 0.12f, 0f);
		// The backdrop is scaled to the road's extent plus a margin. In the 20-square example its
		// x scale is 0.6 * 2 + 0.14 = 1.34.
		mmbackTR.localScale = new Vector3(mmbackTR.localPosition.x * 2f + 0.14f, mmbackTR.localPosition.y * 2f + 0.1f, 0f);
		mmroadMRP.ChangeScr(0);
		for (int i = 0; i < roadx.Count; i++)
		{
			if (i == 0)
			{
				// The start and goal get markers instead of minimap chips. Only squares 1 to Count
				// - 2 become chips, so minimap chip k stands for road square k + 1.
				mmstartTR.localPosition = new Vector3((roadx[i] - 6) * 0.06f, (roady[i] - 4) * 0.06f, 0f);
				continue;
			}
			if (i == roadx.Count - 1)
			{
				mmgoalTR.localPosition = new Vector3((roadx[i] - 6) * 0.06f, (roady[i] - 4) * 0.06f, 0f);
				continue;
			}
			int r;
			int g;
			int b;
			bool bombed = false;
			for (int j = 0; j < 20; j++)
			{
				if (bomb[j] == i)
				{
					bombed = true;
					break;
				}
			}
			if (bombed)
			{
				r = 128;
				g = 128;
				b = 128;
			}
			else
			{
				switch (roadhittype[i])
				{
				case Enum.RoadHitTypes.Plus:
					r = 255;
					g = 229;
					b = 76;
					break;
				case Enum.RoadHitTypes.Minus:
					r = 127;
					g = 229;
					b = 255;
					break;
				case Enum.RoadHitTypes.Sleep:
					r = 76;
					g = 255;
					b = 127;
					break;
				case Enum.RoadHitTypes.Item:
					r = 255;
					g = 102;
					b = 178;
					break;
				default:
					r = 221;
					g = 238;
					b = 255;
					break;
				}
			}
			// Colours follow the square type, and bombed squares are grey. DrawRoadBomb uses the
			// same table to repaint a single square later.
			mmroadMRP.SetChip(roadx[i] - 6, roady[i] - 4, r / 255f, g / 255f, b / 255f);
		}
		// Puts each seat on its square. Finished seats are placed beside the goal by rank, and
		// sleeping seats use pose 5.
		for (int i = 0; i < 4; i++)
		{
			if (plstep[i] >= roadx.Count - 1)
			{
				// The offset beside the goal is (48 - 8*rank, 24 - 16*rank) pixels. For example,
				// rank 0 stands at (+48, +24) and rank 3 at (+24, -24). The Goal state slides a
				// finisher to the same spot.
				plx[i] = roadx[plstep[i]] * 32 + 16 + rsrank[i] * -8 + 48;
				ply[i] = roady[plstep[i]] * 32 + 16 + rsrank[i] * -16 + 24;
				planic[i, 0] = 6;
				// rank*4 + 6 is the overlay frame that the Goal state's animation ends on for that
				// rank.
				planic[i, 1] = rsrank[i] * 4 + 6;
			}
			else
			{
				plx[i] = roadx[plstep[i]] * 32 + 16;
				ply[i] = roady[plstep[i]] * 32 + 16;
				if (plsleep[i] > 0)
				{
					planic[i, 0] = 5;
				}
				else
				{
					planic[i, 0] = 0;
				}
				planic[i, 1] = -1;
			}
		}
		// Seats sharing a square move to a quarter of it. Even seats go 8 pixels left and odd
		// seats right; seats 0 and 1 go down and seats 2 and 3 go up. The seat whose turn it is
		// stays centred.
		for (int i = 0; i < 3; i++)
		{
			if (plstep[i] >= roadx.Count - 1)
			{
				continue;
			}
			int j = i + 1;
			while (j < 4)
			{
				if (plstep[i] == plstep[j])
				{
					// The % 32 == 16 test moves each seat at most once, even when it shares a
					// square with several others. For example, if seats 0 and 2 share a square
					// while seat 1 has the turn, seat 0 goes to (-8, -8) and seat 2 to (-8, +8).
					if (i != turn && plx[i] % 32 == 16)
					{
						if (i % 2 == 0)
						{
							plx[i] -= 8;
						}
						else
						{
							plx[i] += 8;
						}
						if (i / 2 == 0)
						{
							ply[i] -= 8;
						}
						else
						{
							ply[i] += 8;
						}
					}
					if (j != turn && plx[j] % 32 == 16)
					{
						if (j % 2 == 0)
						{
							plx[j] -= 8;
						}
						else
						{
							plx[j] += 8;
						}
						if (j / 2 == 0)
						{
							ply[j] -= 8;
						}
						else
						{
							ply[j] += 8;
						}
					}
				}
				j++;
			}
		}
		// Clears the walk counters and orbit angle before the first draw.
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				planit[i, j] = -1;
			}
			plsubr[i] = 0;
			DrawPlayer(i);
		}
		// Both effect sprites start hidden at the origin.
		for (int i = 0; i < 2; i++)
		{
			efx[i] = 0;
			efy[i] = 0;
			efz[i] = 0;
			efanic[i] = -1;
			efanit[i] = -1;
			DrawEffect(i);
		}
		// These draw calls check gameflag, which is still Load here, so the item box, dice and
		// step counter start hidden.
		DrawItemBox();
		DrawDice();
		DrawStepRest();
		OnTalk(msgf: false);
		DrawTalk("");
		for (int i = 0; i < 4; i++)
		{
			DrawUiPlCom(i);
			DrawUiStep(i);
			DrawUiItem(i);
		}
		// Ranks are set before MoveUiTurn because the turn marker copies the colour of the current
		// seat's rank label.
		RankCheck();
		MoveUiTurn();
		// The pause screen starts hidden and the pause fade clear, matching pausecnt = -25.
		pauseGO.SetActive(value: false);
		pafadeSR.color = new Color(0f, 0f, 0f, 0f);
		// Mobile platforms get the tap-only hint, and others get the hint that also lists keys and
		// buttons.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			pauseGO.transform.Find("Pause_Canvas").Find("PauseCtrl").GetComponent<Text>()
				.text = "画面を５回タップで中断";
		}
		else
		{
			pauseGO.transform.Find("Pause_Canvas").Find("PauseCtrl").GetComponent<Text>()
				.text = "画面クリック・Ｅｎｔｅｒ・０ボタン　いずれか５回で中断";
		}
		// The camera starts on center[0] with no pan.
		Scroll();
		// The track index is 1 + stage, and the volume is the global BGM setting scaled by 0.05.
		soundM.bgmPlay(0, (Enum.BGM)(1 + stage), 0.05f * Title_ButtonCtrl.bgmvol);
		soundM.bgmStop(1);
		FadeChange.isFadeIn = true;
	}

	/// <summary>
	/// Handles input bookkeeping, the pause fade and the pause menu each frame. When the game is
	/// not paused it runs Loop once, or twice while fast-forward is held, and last of all checks
	/// the pause button.
	/// </summary>
	private void Update()
	{
		// The collider under the pointer. A null means a click on empty space, which counts as a
		// general tap. Clicks on the pause button or an item box are handled by comparing against
		// those colliders.
		Collider2D clickcol = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
		Key_ArrowCount();
		// The ghost and lock icons keep orbiting even during the pause fade.
		for (int i = 0; i < 4; i++)
		{
			if (plghost[i] > 0 || pllock[i] > 0)
			{
				plsubr[i] = (plsubr[i] + 1) % 128;
				DrawPlayer_SubRotate(i);
			}
			else
			{
				plsubr[i] = 0;
			}
		}
		if (pauseflag)
		{
			// While pausing, the fade rises to black at 0, the pause screen is switched on under
			// the black, and the fade clears again by 25. Input is read only once pausecnt is 25.
			if (pausecnt < 25)
			{
				pausecnt++;
				pafadeSR.color = new Color(0f, 0f, 0f, 1f - (float)Mathf.Abs(pausecnt) / 25f);
				if (pausecnt == 0)
				{
					pauseGO.SetActive(value: true);
					// Places the minimap markers once, when the pause screen appears. They use the
					// same 0.06 spacing and -6/-4 offset as the road chips.
					for (int j = 0; j < 4; j++)
					{
						if (plstep[j] == 0)
						{
							// A seat on the start is drawn 0.02 left, and the seat whose turn it
							// is, if on the goal, 0.02 right. Other finished seats are moved out
							// to x = 8, away from the road.
							mmmyTR[j].localPosition = new Vector3((float)(roadx[plstep[j]] - 6) * 0.06f - 0.02f, (float)(roady[plstep[j]] - 4) * 0.06f, 0f);
						}
						else if (plstep[j] == roadx.Count - 1)
						{
							if (j == turn)
							{
								mmmyTR[j].localPosition = new Vector3((float)(roadx[plstep[j]] - 6) * 0.06f + 0.02f, (float)(roady[plstep[j]] - 4) * 0.06f, 0f);
							}
							else
							{
								mmmyTR[j].localPosition = new Vector3(8f, 0f, 0f);
							}
						}
						else
						{
							mmmyTR[j].localPosition = new Vector3((float)(roadx[plstep[j]] - 6) * 0.06f, (float)(roady[plstep[j]] - 4) * 0.06f, 0f);
						}
					}
					// The seat whose turn it is gets order 997 and the following seats 996, 995
					// and 994, so the current marker is drawn on top.
					for (int k = 0; k < 4; k++)
					{
						mmmySR[(turn + k) % 4].sortingOrder = 997 - k;
					}
				}
			}
			else
			{
				// Loop does not run while paused, so this branch completes an escape started from
				// the pause menu once the fade-out has finished.
				if (gameflag == Enum.GameFlags.Escape && !FadeChange.isFadeOut)
				{
					DontDestroyOnLoad(GameObject.Find("SoundManager"));
					soundM.bgmStop(0);
					soundM.bgmStop(1);
					SceneManager.LoadScene("title");
				}
				// In the pause menu, the pause input resumes. A tap on empty space or a decision
				// press counts toward leaving, and five of them in one pause start the fade-out to
				// the title.
				if (gameflag != Enum.GameFlags.Load && gameflag != Enum.GameFlags.GameSet && gameflag != Enum.GameFlags.Escape)
				{
					if ((Input.GetMouseButtonDown(0) && clickcol == pausebtnCol) || Key_Pause())
					{
						soundM.sePlay(Enum.SE.Sy_Pause, 0.075f * Title_ButtonCtrl.sevol);
						pauseflag = false;
					}
					else if ((Input.GetMouseButtonDown(0) && clickcol == null) || Key_Decision())
					{
						// Leaving the pause menu resets this count on the next frame, so all five
						// presses must happen in one pause.
						escapebtncnt++;
						if (escapebtncnt >= 5)
						{
							soundM.sePlay(Enum.SE.Sy_Cancel, 0.075f * Title_ButtonCtrl.sevol);
							gameflag = Enum.GameFlags.Escape;
							FadeChange.isFadeOut = true;
						}
					}
				}
			}
			return;
		}
		// Resuming runs the fade back from 25 to -25. The return keeps Loop from running until the
		// fade is fully clear.
		escapebtncnt = 0;
		if (pausecnt > -25)
		{
			pausecnt--;
			pafadeSR.color = new Color(0f, 0f, 0f, 1f - (float)Mathf.Abs(pausecnt) / 25f);
			if (pausecnt == 0)
			{
				pauseGO.SetActive(value: false);
			}
			return;
		}
		// A held click on empty space or a held decision key asks for double speed.
		fastloop = (Input.GetMouseButton(0) && clickcol == null) || Key_Decision_FastLoop();
		// Fast mode is switched off whenever a human must choose an item or stop a die, so one
		// held input cannot also answer a prompt. The flag is checked again before the second pass
		// because the first pass may have changed state.
		for (int l = 0; l < 2; l++)
		{
			switch (gameflag)
			{
			case Enum.GameFlags.ItemBox:
				if (!plcom[turn])
				{
					fastloop = false;
				}
				break;
			case Enum.GameFlags.Dice:
				if (!plcom[turn] && gametime > 64)
				{
					fastloop = false;
				}
				break;
			}
			if (l == 0 || fastloop)
			{
				Loop(clickcol);
			}
		}
		// Pausing is checked after Loop and is not allowed while loading, at game end or while
		// escaping.
		if (gameflag != Enum.GameFlags.Load && gameflag != Enum.GameFlags.GameSet && gameflag != Enum.GameFlags.Escape)
		{
			if ((Input.GetMouseButtonDown(0) && clickcol == pausebtnCol) || Key_Pause())
			{
				soundM.sePlay(Enum.SE.Sy_Pause, 0.075f * Title_ButtonCtrl.sevol);
				pauseflag = true;
			}
		}
	}

	/// <summary>
	/// Advances the race by one tick. While a camera pan is running it only pans; otherwise it runs
	/// the current state's step. States move in gametime steps and hand over through gameflag.
	/// </summary>
	private void Loop(Collider2D clickcol)
	{
		if (centermovetime > 0)
		{
			centermovetime--;
			// During turn changes and item demos, every fourth pan frame moves sprites 1 pixel.
			// Over a 32-frame pan that is 8 moves, exactly the quarter offset.
			if ((gameflag == Enum.GameFlags.TurnMove || gameflag == Enum.GameFlags.ItemDemo) && centermovetime % 4 == 2)
			{
				for (int i = 0; i < 4; i++)
				{
					if (plstep[i] >= roadx.Count - 1)
					{
						continue;
					}
					if (i == center[0])
					{
						// The seat the camera is moving to walks diagonally back to the centre of
						// its square. Its x and y offsets are equal, so both reach 16 together.
						if (plx[i] % 32 != 16)
						{
							if (plx[i] % 32 < 16)
							{
								plx[i]++;
							}
							else
							{
								plx[i]--;
							}
							if (ply[i] % 32 < 16)
							{
								ply[i]++;
							}
							else
							{
								ply[i]--;
							}
							DrawPlayer(i);
						}
					}
					else if (plstep[i] == plstep[center[0]] && plx[i] % 16 != 8)
					{
						// Seats sharing the new centre seat's square move out to their quarter
						// until they are 8 pixels off, using the same direction rule as Start.
						if (i % 2 == 0)
						{
							plx[i]--;
						}
						else
						{
							plx[i]++;
						}
						if (i / 2 == 0)
						{
							ply[i]--;
						}
						else
						{
							ply[i]++;
						}
						DrawPlayer(i);
					}
				}
			}
			// Panning uses road square centres, not sprite positions, so the nudges above do not
			// shake the camera.
			ScrollMove();
			return;
		}
		switch (gameflag)
		{
		case Enum.GameFlags.Load:
			if (!FadeChange.isFadeIn)
			{
				gameflag = Enum.GameFlags.TurnMove;
				// 200000000 tells TurnMove that this is the opening turn, so it skips the rank
				// refresh and save.
				gametime = 200000000;
			}
			break;
		case Enum.GameFlags.TurnMove:
		{
			// Every later turn start refreshes ranks and calls SDC.FileSave before anything else
			// happens.
			if (gametime < 200000000)
			{
				RankCheck();
				SDC.FileSave();
			}
			// A sleeping seat skips the item box. A seat without items goes straight to dice, so
			// the lock and ghost bookkeeping that ItemBox would do is done here instead.
			if (plsleep[turn] > 0)
			{
				gameflag = Enum.GameFlags.Sleeping;
			}
			else if (plitem[turn, 0] == Enum.Items.None)
			{
				// One lock turn is spent per turn, here or when the item box closes, and the
				// sprite is redrawn when the lock ends to remove its icon.
				if (pllock[turn] > 0)
				{
					pllock[turn]--;
					if (pllock[turn] <= 0)
					{
						DrawPlayer(turn);
					}
				}
				steprest = 0;
				// While ghosted, the turn rolls the cursed die and spends one ghost count.
				if (plghost[turn] > 0)
				{
					useitem = Enum.Items.DiceCursed;
					plghost[turn]--;
					if (plghost[turn] <= 0)
					{
						DrawPlayer(turn);
					}
				}
				else
				{
					useitem = Enum.Items.Dice;
				}
				gameflag = Enum.GameFlags.Dice;
			}
			else
			{
				gameflag = Enum.GameFlags.ItemBox;
			}
			gametime = 100000000;
			break;
		}
		case Enum.GameFlags.Sleeping:
			// Shows the remaining rest count, then waits 64 frames.
			if (gametime >= 100000000)
			{
				OnTalk(msgf: true);
				DrawTalk("あと" + b_dnum[plsleep[turn]] + "回休み");
				gametime = 64;
			}
			gametime--;
			if (gametime <= 0)
			{
				traped = false;
				// The seat spends one rest count. When none are left it gets its normal pose back,
				// with the rank overlay if it is on the goal.
				plsleep[turn]--;
				if (plsleep[turn] <= 0)
				{
					planic[turn, 0] = 0;
					if (plstep[turn] >= roadx.Count - 1)
					{
						planic[turn, 1] = rsrank[turn] * 4 + 6;
					}
					else
					{
						planic[turn, 1] = -1;
					}
					DrawPlayer(turn);
				}
				// The pan starts from the seat that was just in focus.
				center[1] = center[0];
				// A skipped turn still counts as a turn spent, and as a turn on top if the seat is
				// ranked first.
				rsspendturn[turn]++;
				if (rsrank[turn] == 0)
				{
					rstopturn[turn]++;
				}
				// The turn skips players already on the goal square. The game ends only once all four
				// have finished, so this loop always finds someone, at worst the sleeper again.
				do
				{
					turn = (turn + 1) % 4;
				}
				while (plstep[turn] >= roadx.Count - 1);
				center[0] = turn;
				centermovetime = 32;
				MoveUiTurn();
				OnTalk(msgf: false);
				DrawTalk("");
				gameflag = Enum.GameFlags.TurnMove;
				gametime = 100000000;
			}
			break;
		case Enum.GameFlags.ItemBox:
			// On the first frame the computer picks a choice, checking it against the usability
			// rules. A human just starts on the dice box.
			if (gametime >= 100000000)
			{
				if (plcom[turn])
				{
					soundM.sePlay(Enum.SE.Sy_Select, 0.075f * Title_ButtonCtrl.sevol);
				}
				// Up to 32 draws. Each draw picks a cursor, tests whether it is usable, and for
				// the computer also whether it is sensible.
				for (int m = 0; m < 32; m++)
				{
					bool sensible = true;
					if (plcom[turn])
					{
						// A locked computer can only roll.
						if (pllock[turn] > 0)
						{
							cursor = 0;
						}
						else if (plitem[turn, 1] == Enum.Items.None)
						{
							// Range(3, 8) / 4 maps 3 to 0 and 4 to 7 to 1, so with one item the
							// computer rolls plain dice one time in five.
							cursor = Random.Range(3, 8) / 4;
						}
						else if (plitem[turn, 2] == Enum.Items.None)
						{
							// Range(4, 12) / 4 gives 1 or 2 with equal odds. With two or more
							// items, the cursor is 0 only on the forced last draw or when locked.
							cursor = Random.Range(4, 12) / 4;
						}
						else
						{
							// Range(4, 16) / 4 gives slots 1, 2 and 3 with equal odds.
							cursor = Random.Range(4, 16) / 4;
						}
					}
					else
					{
						cursor = 0;
					}
					// The 32nd draw always falls back to plain dice, so the loop always ends with
					// a usable choice.
					if (m >= 31)
					{
						cursor = 0;
					}
					if (cursor == 0)
					{
						canuseitem = true;
					}
					else if (pllock[turn] > 0 || plitem[turn, cursor - 1] == Enum.Items.Shield || (plitem[turn, cursor - 1] == Enum.Items.Bomb && (plstep[turn] < 2 || System.Array.IndexOf(bomb, plstep[turn] - 1) != -1)) || (plitem[turn, cursor - 1] == Enum.Items.Missile && plstep[turn] >= plstep_max) || ((plitem[turn, cursor - 1] == Enum.Items.MissileAll || plitem[turn, cursor - 1] == Enum.Items.Ghost || plitem[turn, cursor - 1] == Enum.Items.Lock) && plstep[(turn + 1) % 4] >= roadx.Count - 1 && plstep[(turn + 2) % 4] >= roadx.Count - 1 && plstep[(turn + 3) % 4] >= roadx.Count - 1) || (plitem[turn, cursor - 1] == Enum.Items.Box && plitem[(turn + 1) % 4, 0] == Enum.Items.None && plitem[(turn + 2) % 4, 0] == Enum.Items.None && plitem[(turn + 3) % 4, 0] == Enum.Items.None))
					{
						// Unusable choices are: anything while locked, a shield (it only triggers
						// by itself), a bomb before square 2 or where a bomb already lies one
						// square back, a missile when no racer is ahead, an all-rival item when
						// every rival has finished, and a box when no rival holds an item.
						canuseitem = false;
					}
					else
					{
						canuseitem = true;
						// These picks are allowed but poor: a bomb near the last player or just
						// after a sleep square, or an effect that rivals already carry for more
						// than one turn. Clearing sensible makes a computer redraw.
						if ((plitem[turn, cursor - 1] == Enum.Items.Bomb && (plstep[turn] < plstep_min + 2 || roadhittype[plstep[turn] - 1] == Enum.RoadHitTypes.Sleep)) || (plitem[turn, cursor - 1] == Enum.Items.MissileAll && (plsleep[(turn + 1) % 4] > 1 || plsleep[(turn + 2) % 4] > 1 || plsleep[(turn + 3) % 4] > 1)) || (plitem[turn, cursor - 1] == Enum.Items.Ghost && (plghost[(turn + 1) % 4] > 1 || plghost[(turn + 2) % 4] > 1 || plghost[(turn + 3) % 4] > 1)) || (plitem[turn, cursor - 1] == Enum.Items.Lock && (pllock[(turn + 1) % 4] > 1 || pllock[(turn + 2) % 4] > 1 || pllock[(turn + 3) % 4] > 1)))
						{
							sensible = false;
						}
						// The missile finds the same target as the Missile demo will. If that
						// target is already sleeping, the shot is treated as poor.
						if (plitem[turn, cursor - 1] == Enum.Items.Missile)
						{
							int ahead = turn;
							// Scans squares ahead in order. On each square it checks rivals in
							// seat order after the current seat, and the first match is the
							// nearest rival ahead.
							for (int n = plstep[turn] + 1; n < roadx.Count; n++)
							{
								for (int p = turn + 1; p < turn + 4; p++)
								{
									if (plstep[p % 4] == n)
									{
										ahead = p % 4;
										break;
									}
								}
								if (ahead != turn)
								{
									break;
								}
							}
							if (plsleep[ahead] > 0)
							{
								sensible = false;
							}
						}
					}
					// A human takes the first draw, which is always cursor 0. The computer keeps a
					// usable, sensible choice. From draw 30 it also keeps any usable choice when
					// all three slots are full, since a pickup with full slots drops slot 0's
					// item.
					if (!plcom[turn] || (canuseitem && (sensible || (m >= 30 && plitem[turn, 2] != Enum.Items.None))))
					{
						break;
					}
				}
				DrawItemBox();
				OnTalk(msgf: true);
				if (cursor == 0)
				{
					DrawTalk_ItemManual(Enum.Items.Dice, canuseitem);
				}
				else
				{
					DrawTalk_ItemManual(plitem[turn, cursor - 1], canuseitem);
				}
				// The computer confirms after 64 frames. A human stays here until a decision sets
				// gametime to 0.
				gametime = 64;
			}
			if (plcom[turn])
			{
				gametime--;
			}
			else
			{
				bool moved = false;
				// A decision confirms only the highlighted box: either a click on that box's
				// collider or a decision key.
				if ((Input.GetMouseButtonDown(0) && clickcol == itembtnCol[cursor]) || Key_Decision())
				{
					if (canuseitem)
					{
						gametime = 0;
					}
					else
					{
						soundM.sePlay(Enum.SE.Sy_DontSel, 0.075f * Title_ButtonCtrl.sevol);
					}
				}
				else if (Key_Left())
				{
					// Left steps back through boxes 3, 2, 1, 0 and skips empty slots. Slots are
					// packed, so with one item, left from the dice box goes 3, 2, then stops on 1.
					moved = true;
					do
					{
						cursor = (cursor + 3) % 4;
						if (cursor == 0)
						{
							break;
						}
					}
					while (plitem[turn, cursor - 1] == Enum.Items.None);
				}
				else if (Key_Right())
				{
					// Right stops on the next held item, or wraps to the dice box once it passes
					// the last held item.
					moved = true;
					do
					{
						cursor = (cursor + 1) % 4;
						if (cursor == 0)
						{
							break;
						}
					}
					while (plitem[turn, cursor - 1] == Enum.Items.None);
				}
				else
				{
					// Clicking another box moves the cursor to it without confirming it.
					for (int i = 0; i < 4; i++)
					{
						if (Input.GetMouseButtonDown(0) && clickcol == itembtnCol[i])
						{
							moved = true;
							cursor = i;
							break;
						}
					}
				}
				// After any move the usability rules are checked again, with the same conditions
				// the computer uses, and the help text is redrawn.
				if (moved)
				{
					soundM.sePlay(Enum.SE.Sy_Select, 0.075f * Title_ButtonCtrl.sevol);
					if (cursor == 0)
					{
						canuseitem = true;
					}
					else if (pllock[turn] > 0 || plitem[turn, cursor - 1] == Enum.Items.Shield || (plitem[turn, cursor - 1] == Enum.Items.Bomb && (plstep[turn] < 2 || System.Array.IndexOf(bomb, plstep[turn] - 1) != -1)) || (plitem[turn, cursor - 1] == Enum.Items.Missile && plstep[turn] >= plstep_max) || ((plitem[turn, cursor - 1] == Enum.Items.MissileAll || plitem[turn, cursor - 1] == Enum.Items.Ghost || plitem[turn, cursor - 1] == Enum.Items.Lock) && plstep[(turn + 1) % 4] >= roadx.Count - 1 && plstep[(turn + 2) % 4] >= roadx.Count - 1 && plstep[(turn + 3) % 4] >= roadx.Count - 1) || (plitem[turn, cursor - 1] == Enum.Items.Box && plitem[(turn + 1) % 4, 0] == Enum.Items.None && plitem[(turn + 2) % 4, 0] == Enum.Items.None && plitem[(turn + 3) % 4, 0] == Enum.Items.None))
					{
						canuseitem = false;
					}
					else
					{
						canuseitem = true;
					}
					DrawItemBoxCursor();
					if (cursor == 0)
					{
						DrawTalk_ItemManual(Enum.Items.Dice, canuseitem);
						// Returns so that the move and a confirmation never happen in the same
						// tick.
						return;
					}
					DrawTalk_ItemManual(plitem[turn, cursor - 1], canuseitem);
					return;
				}
			}
			// A confirmed choice closes the box. The lock turn is spent here, the same as in
			// TurnMove.
			if (gametime <= 0)
			{
				soundM.sePlay(Enum.SE.Sy_Decision_A, 0.075f * Title_ButtonCtrl.sevol);
				OnTalk(msgf: false);
				DrawTalk("");
				if (pllock[turn] > 0)
				{
					pllock[turn]--;
					if (pllock[turn] <= 0)
					{
						DrawPlayer(turn);
					}
				}
				// Choosing plain dice goes to Dice and handles the ghost count in the same way as
				// TurnMove.
				if (cursor == 0)
				{
					steprest = 0;
					if (plghost[turn] > 0)
					{
						useitem = Enum.Items.DiceCursed;
						plghost[turn]--;
						if (plghost[turn] <= 0)
						{
							DrawPlayer(turn);
						}
					}
					else
					{
						useitem = Enum.Items.Dice;
					}
					gameflag = Enum.GameFlags.Dice;
					gametime = 100000000;
				}
				else
				{
					// The used item is removed and the later slots shift down, so slots stay
					// packed and the box's help text can index by cursor - 1.
					rsuseitem[turn]++;
					useitem = plitem[turn, cursor - 1];
					int slot = cursor - 1;
					while (slot < 2)
					{
						plitem[turn, slot] = plitem[turn, slot + 1];
						slot++;
					}
					plitem[turn, slot] = Enum.Items.None;
					DrawUiItem(turn);
					gameflag = Enum.GameFlags.ItemDemo;
					gametime = 100000000;
				}
				DrawItemBox();
			}
			break;
		// Each item plays a timed demo. Targeted items pan the camera to each target and back,
		// restarting the demo with 100000000 after each pan. A demo ends when gametime reaches 0,
		// or through -100 after the pan back to the current seat.
		case Enum.GameFlags.ItemDemo:
			switch (useitem)
			{
			// The bomb falls onto the square behind the player over 48 frames and is placed at
			// frame 7.
			case Enum.Items.Bomb:
				if (gametime >= 100000000)
				{
					efx[0] = roadx[plstep[turn] - 1] * 32 + 16;
					efy[0] = roady[plstep[turn] - 1] * 32 + 16 - 2;
					// From 162 the effect drops 10 per frame for the 16 frames above 31, landing
					// at 2.
					efz[0] = 162;
					gametime = 48;
				}
				gametime--;
				if (gametime == 32)
				{
					soundM.sePlay(Enum.SE.It_Bomb, 0.075f * Title_ButtonCtrl.sevol);
				}
				if (gametime > 31)
				{
					efz[0] -= 10;
				}
				// The explosion frames alternate every 4 ticks, with hidden ticks mixed in once
				// gametime reaches 23.
				if (gametime > 7)
				{
					if (gametime % 8 == 7)
					{
						efanic[0] = 0;
					}
					else if (gametime % 8 == 3)
					{
						efanic[0] = 1;
					}
					if (23 >= gametime && gametime % 4 == 1)
					{
						efanic[0] = -1;
					}
				}
				// Places the bomb in the first free slot. When all 20 slots are taken, the oldest
				// bomb (slot 0) is cleared from the road, the list shifts down and the new bomb
				// goes in slot 19.
				if (gametime == 7)
				{
					efanic[0] = -1;
					DrawRoadBomb(plstep[turn] - 1, bombf: true);
					for (int i = 0; i < 20; i++)
					{
						if (bomb[i] == -1)
						{
							bomb[i] = plstep[turn] - 1;
							break;
						}
						if (i == 19)
						{
							DrawRoadBomb(bomb[0], bombf: false);
							int j = 0;
							while (j < 19)
							{
								bomb[j] = bomb[j + 1];
								j++;
							}
							bomb[j] = plstep[turn] - 1;
						}
					}
				}
				DrawEffect(0);
				break;
			// First pass at the current seat: the missile rises for 20 frames. Second pass at the
			// target: it falls, hits, and the demo pans back.
			case Enum.Items.Missile:
				if (gametime >= 100000000)
				{
					if (center[0] == turn)
					{
						soundM.sePlay(Enum.SE.It_Missile, 0.075f * Title_ButtonCtrl.sevol);
						efx[0] = plx[turn];
						efy[0] = ply[turn] - 2;
						efz[0] = 18;
						gametime = 20;
					}
					else
					{
						// The target pass starts the missile at 178 and drops it 8 per frame for
						// 20 frames, so it lands at 18.
						efx[0] = plx[target];
						efy[0] = ply[target] - 2;
						efz[0] = 178;
						targetblock = false;
						// A shield only triggers when the target is not locked. It uses the
						// target's first shield, counts it as an item use, and the slots shift
						// down.
						if (pllock[target] <= 0)
						{
							for (int j = 0; j < 3; j++)
							{
								if (plitem[target, j] == Enum.Items.Shield)
								{
									rsuseitem[target]++;
									targetblock = true;
									int slot = j;
									while (slot < 2)
									{
										plitem[target, slot] = plitem[target, slot + 1];
										slot++;
									}
									plitem[target, slot] = Enum.Items.None;
									break;
								}
							}
						}
						gametime = 84;
					}
				}
				// -100 means the demo has already panned back. The next tick turns it into 0 so
				// that the shared end step runs.
				if (gametime != -100)
				{
					gametime--;
					if (center[0] == turn)
					{
						// Rising 8 per frame for 20 frames takes the missile from 18 to 178, the
						// height the target pass starts from.
						efz[0] += 8;
						if (gametime % 8 == 7)
						{
							efanic[0] = 2;
						}
						else if (gametime % 8 == 3)
						{
							efanic[0] = 3;
						}
						if (gametime <= 0)
						{
							efanic[0] = -1;
						}
						if (gametime <= 0)
						{
							target = turn;
							// Same search as the computer's missile check: the nearest rival
							// ahead, with ties on one square broken by seat order after the
							// current seat.
							for (int k = plstep[turn] + 1; k < roadx.Count; k++)
							{
								for (int p = turn + 1; p < turn + 4; p++)
								{
									if (plstep[p % 4] == k)
									{
										target = p % 4;
										break;
									}
								}
								if (target != turn)
								{
									break;
								}
							}
							center[1] = center[0];
							center[0] = target;
							centermovetime = 32;
							gametime = 100000000;
						}
					}
					else
					{
						// Frame 63 is the hit.
						if (gametime == 63)
						{
							soundM.sePlay(Enum.SE.Pl_Sleep, 0.075f * Title_ButtonCtrl.sevol);
							if (!targetblock)
							{
								// Rest turns are distance ahead / 8 + 1, limited to 1 to 3, and
								// never lower the target's current count. For example, a target 10
								// squares ahead gets 10 / 8 + 1 = 2, and one 20 ahead gets 3.
								plsleep[target] = Mathf.Max(plsleep[target], Mathf.Min(Mathf.Max((plstep[target] - plstep[turn]) / 8 + 1, 1), 3));
								OnTalk(msgf: true);
								DrawTalk(b_dnum[plsleep[target]] + "回休み");
							}
						}
						// Above 63 the missile falls. From 63 down to 36 an impact animation
						// alternates, and at 35 the effect is hidden.
						if (gametime > 63)
						{
							efz[0] -= 8;
							if (gametime % 8 == 7)
							{
								efanic[0] = 2002;
							}
							else if (gametime % 8 == 3)
							{
								efanic[0] = 2003;
							}
						}
						else if (gametime > 35)
						{
							if (gametime % 8 == 7)
							{
								efanic[0] = 9;
							}
							else if (gametime % 8 == 3)
							{
								efanic[0] = 10;
							}
						}
						if (gametime == 35)
						{
							efanic[0] = -1;
						}
						// When blocked, overlay frames 19, 20 and 21 play around the hit, and the
						// seat's normal overlay comes back at frame 27.
						if (targetblock)
						{
							if (gametime == 71 || gametime == 31)
							{
								soundM.sePlay(Enum.SE.It_Shield_A, 0.075f * Title_ButtonCtrl.sevol);
							}
							else if (gametime == 63)
							{
								soundM.sePlay(Enum.SE.It_Shield_B, 0.075f * Title_ButtonCtrl.sevol);
							}
							if (gametime == 71 || gametime == 31)
							{
								planic[target, 1] = 19;
							}
							else if (gametime == 67 || gametime == 59)
							{
								planic[target, 1] = 20;
							}
							else if (gametime == 63)
							{
								planic[target, 1] = 21;
							}
							else if (gametime == 27)
							{
								if (plstep[target] >= roadx.Count - 1)
								{
									planic[target, 1] = rsrank[target] * 4 + 6;
								}
								else
								{
									planic[target, 1] = -1;
								}
							}
							if (gametime == 71)
							{
								DrawUiItem(target);
							}
						}
						else
						{
							// When not blocked, the target flips between poses 3 and 4 every two
							// frames and settles on the sleep pose 5 at frame 31.
							if (63 >= gametime && gametime > 31)
							{
								if (gametime % 4 == 3)
								{
									planic[target, 0] = 3;
								}
								else if (gametime % 4 == 1)
								{
									planic[target, 0] = 4;
								}
								planic[target, 1] = -1;
							}
							if (gametime == 31)
							{
								planic[target, 0] = 5;
								planic[target, 1] = -1;
							}
						}
						DrawPlayer(target);
						// The target pass ends by panning back to the current seat.
						if (gametime <= 0)
						{
							OnTalk(msgf: false);
							DrawTalk("");
							center[1] = center[0];
							center[0] = turn;
							centermovetime = 32;
							gametime = -100;
						}
					}
				}
				else
				{
					// Reached only on the tick after gametime was -100, which lets the shared end
					// step run.
					gametime = 0;
				}
				DrawEffect(0);
				break;
			// Same flight as Missile, but it visits every rival still racing in seat order and
			// then returns to the current seat.
			case Enum.Items.MissileAll:
				if (gametime >= 100000000)
				{
					if (center[0] == turn)
					{
						soundM.sePlay(Enum.SE.It_Missile, 0.075f * Title_ButtonCtrl.sevol);
						efx[0] = plx[turn];
						efy[0] = ply[turn] - 2;
						efz[0] = 18;
						gametime = 20;
					}
					else
					{
						efx[0] = plx[target];
						efy[0] = ply[target] - 2;
						efz[0] = 178;
						targetblock = false;
						if (pllock[target] <= 0)
						{
							for (int l = 0; l < 3; l++)
							{
								if (plitem[target, l] == Enum.Items.Shield)
								{
									rsuseitem[target]++;
									targetblock = true;
									int slot = l;
									while (slot < 2)
									{
										plitem[target, slot] = plitem[target, slot + 1];
										slot++;
									}
									plitem[target, slot] = Enum.Items.None;
									break;
								}
							}
						}
						gametime = 84;
					}
				}
				if (gametime != -100)
				{
					gametime--;
					if (center[0] == turn)
					{
						efz[0] += 8;
						if (gametime % 8 == 7)
						{
							efanic[0] = 4;
						}
						else if (gametime % 8 == 3)
						{
							efanic[0] = 5;
						}
						if (gametime <= 0)
						{
							efanic[0] = -1;
						}
						if (gametime <= 0)
						{
							target = turn;
							// Takes the next seat after the current one that has not finished. The
							// usability check makes sure at least one such rival exists.
							do
							{
								target = (target + 1) % 4;
							}
							while (plstep[target] >= roadx.Count - 1 && target != turn);
							center[1] = center[0];
							center[0] = target;
							centermovetime = 32;
							gametime = 100000000;
						}
					}
					else
					{
						if (gametime == 63)
						{
							soundM.sePlay(Enum.SE.Pl_Sleep, 0.075f * Title_ButtonCtrl.sevol);
							if (!targetblock)
							{
								// A rival at or past the foremost racing square gets distance / 8
								// + 2 rest turns, limited to 2 to 5. For example, a leader 12
								// squares ahead gets 12 / 8 + 2 = 3.
								if (plstep[target] >= plstep_max)
								{
									plsleep[target] = Mathf.Max(plsleep[target], Mathf.Min(Mathf.Max((plstep[target] - plstep[turn]) / 8 + 2, 2), 5));
								}
								else
								{
									// Other rivals get distance / 8 + 1, limited to 1 to 3.
									// Division truncates toward zero, so a rival 5 squares behind
									// gets -5 / 8 + 1 = 1.
									plsleep[target] = Mathf.Max(plsleep[target], Mathf.Min(Mathf.Max((plstep[target] - plstep[turn]) / 8 + 1, 1), 3));
								}
								OnTalk(msgf: true);
								DrawTalk(b_dnum[plsleep[target]] + "回休み");
							}
						}
						if (gametime > 63)
						{
							efz[0] -= 8;
							if (gametime % 8 == 7)
							{
								efanic[0] = 2004;
							}
							else if (gametime % 8 == 3)
							{
								efanic[0] = 2005;
							}
						}
						else if (gametime > 35)
						{
							if (gametime % 8 == 7)
							{
								efanic[0] = 9;
							}
							else if (gametime % 8 == 3)
							{
								efanic[0] = 10;
							}
						}
						if (gametime == 35)
						{
							efanic[0] = -1;
						}
						if (targetblock)
						{
							if (gametime == 71 || gametime == 31)
							{
								soundM.sePlay(Enum.SE.It_Shield_A, 0.075f * Title_ButtonCtrl.sevol);
							}
							else if (gametime == 63)
							{
								soundM.sePlay(Enum.SE.It_Shield_B, 0.075f * Title_ButtonCtrl.sevol);
							}
							if (gametime == 71 || gametime == 31)
							{
								planic[target, 1] = 19;
							}
							else if (gametime == 67 || gametime == 59)
							{
								planic[target, 1] = 20;
							}
							else if (gametime == 63)
							{
								planic[target, 1] = 21;
							}
							else if (gametime == 27)
							{
								if (plstep[target] >= roadx.Count - 1)
								{
									planic[target, 1] = rsrank[target] * 4 + 6;
								}
								else
								{
									planic[target, 1] = -1;
								}
							}
							if (gametime == 71)
							{
								DrawUiItem(target);
							}
						}
						else
						{
							if (63 >= gametime && gametime > 31)
							{
								if (gametime % 4 == 3)
								{
									planic[target, 0] = 3;
								}
								else if (gametime % 4 == 1)
								{
									planic[target, 0] = 4;
								}
								planic[target, 1] = -1;
							}
							if (gametime == 31)
							{
								planic[target, 0] = 5;
								planic[target, 1] = -1;
							}
						}
						DrawPlayer(target);
						if (gametime <= 0)
						{
							OnTalk(msgf: false);
							DrawTalk("");
							// Moves on to the next seat still racing. The search stops when it
							// comes back to the current seat, so seats that have finished are
							// skipped.
							do
							{
								target = (target + 1) % 4;
							}
							while (plstep[target] >= roadx.Count - 1 && target != turn);
							center[1] = center[0];
							center[0] = target;
							centermovetime = 32;
							// Back at the current seat, -100 ends the demo after the pan.
							// Otherwise the next target's pass starts once the pan is done.
							if (center[0] == turn)
							{
								gametime = -100;
							}
							else
							{
								gametime = 100000000;
							}
						}
					}
				}
				else
				{
					gametime = 0;
				}
				DrawEffect(0);
				break;
			// Ghost and Lock share one flow, visiting every racing rival like MissileAll. They set
			// plghost or pllock instead of rest turns, with the same distance formulas.
			case Enum.Items.Ghost:
			case Enum.Items.Lock:
				if (gametime >= 100000000)
				{
					if (useitem == Enum.Items.Ghost)
					{
						soundM.sePlay(Enum.SE.It_Ghost, 0.075f * Title_ButtonCtrl.sevol);
					}
					else
					{
						soundM.sePlay(Enum.SE.It_Lock, 0.075f * Title_ButtonCtrl.sevol);
					}
					if (center[0] == turn)
					{
						efx[0] = plx[turn];
						efy[0] = ply[turn] - 2;
						efz[0] = 18;
						if (useitem == Enum.Items.Ghost)
						{
							efanic[0] = 6;
						}
						else
						{
							efanic[0] = 7;
						}
						gametime = 20;
					}
					else
					{
						efx[0] = plx[target];
						efy[0] = ply[target] - 2;
						// At a target the icon starts 58 high and sinks 2 per frame for 20 frames,
						// to 18.
						efz[0] = 58;
						if (useitem == Enum.Items.Ghost)
						{
							efanic[0] = 6;
						}
						else
						{
							efanic[0] = 7;
						}
						targetblock = false;
						if (pllock[target] <= 0)
						{
							for (int j = 0; j < 3; j++)
							{
								if (plitem[target, j] == Enum.Items.Shield)
								{
									rsuseitem[target]++;
									targetblock = true;
									int slot = j;
									while (slot < 2)
									{
										plitem[target, slot] = plitem[target, slot + 1];
										slot++;
									}
									plitem[target, slot] = Enum.Items.None;
									break;
								}
							}
						}
						gametime = 84;
					}
				}
				if (gametime != -100)
				{
					gametime--;
					if (center[0] == turn)
					{
						// Rising 2 per frame over 20 frames takes the icon from 18 to 58. It
						// blinks on every other pair of frames once gametime reaches 7.
						efz[0] += 2;
						if (useitem == Enum.Items.Ghost)
						{
							efanic[0] = 6;
						}
						else
						{
							efanic[0] = 7;
						}
						// gametime / 2 % 2 == 1 hides the icon on two frames out of every four.
						if (7 >= gametime && gametime / 2 % 2 == 1)
						{
							efanic[0] = -1;
						}
						if (gametime <= 0)
						{
							efanic[0] = -1;
						}
						if (gametime <= 0)
						{
							target = turn;
							do
							{
								target = (target + 1) % 4;
							}
							while (plstep[target] >= roadx.Count - 1 && target != turn);
							center[1] = center[0];
							center[0] = target;
							centermovetime = 32;
							gametime = 100000000;
						}
					}
					else
					{
						// The status is applied at frame 63 unless a shield blocked it. No sleep
						// pose is shown.
						if (gametime == 63 && !targetblock)
						{
							if (useitem == Enum.Items.Ghost)
							{
								if (plstep[target] >= plstep_max)
								{
									plghost[target] = Mathf.Max(plghost[target], Mathf.Min(Mathf.Max((plstep[target] - plstep[turn]) / 8 + 2, 2), 5));
								}
								else
								{
									plghost[target] = Mathf.Max(plghost[target], Mathf.Min(Mathf.Max((plstep[target] - plstep[turn]) / 8 + 1, 1), 3));
								}
								OnTalk(msgf: true);
								DrawTalk("ドクサイコロ" + b_dnum[plghost[target]] + "個");
							}
							else
							{
								if (plstep[target] >= plstep_max)
								{
									pllock[target] = Mathf.Max(pllock[target], Mathf.Min(Mathf.Max((plstep[target] - plstep[turn]) / 8 + 2, 2), 5));
								}
								else
								{
									pllock[target] = Mathf.Max(pllock[target], Mathf.Min(Mathf.Max((plstep[target] - plstep[turn]) / 8 + 1, 1), 3));
								}
								OnTalk(msgf: true);
								DrawTalk(b_dnum[pllock[target]] + "回アイテムロック");
							}
						}
						if (gametime > 63)
						{
							efz[0] -= 2;
							if (useitem == Enum.Items.Ghost)
							{
								efanic[0] = 6;
							}
							else
							{
								efanic[0] = 7;
							}
							// The icon blinks on the way down until frame 75 and is hidden at 63.
							if (gametime > 75 && gametime / 2 % 2 == 0)
							{
								efanic[0] = -1;
							}
						}
						if (gametime == 63)
						{
							efanic[0] = -1;
						}
						if (targetblock)
						{
							if (gametime == 71 || gametime == 31)
							{
								soundM.sePlay(Enum.SE.It_Shield_A, 0.075f * Title_ButtonCtrl.sevol);
							}
							else if (gametime == 63)
							{
								soundM.sePlay(Enum.SE.It_Shield_B, 0.075f * Title_ButtonCtrl.sevol);
							}
							if (gametime == 71 || gametime == 31)
							{
								planic[target, 1] = 19;
							}
							else if (gametime == 67 || gametime == 59)
							{
								planic[target, 1] = 20;
							}
							else if (gametime == 63)
							{
								planic[target, 1] = 21;
							}
							else if (gametime == 27)
							{
								if (plstep[target] >= roadx.Count - 1)
								{
									planic[target, 1] = rsrank[target] * 4 + 6;
								}
								else
								{
									planic[target, 1] = -1;
								}
							}
							if (gametime == 71)
							{
								DrawUiItem(target);
							}
						}
						DrawPlayer(target);
						if (gametime <= 0)
						{
							OnTalk(msgf: false);
							DrawTalk("");
							do
							{
								target = (target + 1) % 4;
							}
							while (plstep[target] >= roadx.Count - 1 && target != turn);
							center[1] = center[0];
							center[0] = target;
							centermovetime = 32;
							if (center[0] == turn)
							{
								gametime = -100;
							}
							else
							{
								gametime = 100000000;
							}
						}
					}
				}
				else
				{
					gametime = 0;
				}
				DrawEffect(0);
				break;
			// First pass at the current seat picks a random rival holding items. The pass at that
			// rival takes an item, and the return pass adds it to the current seat. A shield ends
			// the demo after the pan back.
			case Enum.Items.Box:
				if (gametime >= 100000000)
				{
					// At the current seat with nothing taken yet, the pass lasts a single tick,
					// which only picks the target.
					if (center[0] == turn && snatchitem == Enum.Items.None)
					{
						gametime = 1;
					}
					else
					{
						// Effect 0 is the falling box over the seat in focus. Effect 1 is the item
						// icon, which starts low at the target and high at the current seat.
						efx[0] = plx[center[0]];
						efy[0] = ply[center[0]] - 4;
						efz[0] = 164;
						efanic[0] = 8;
						efx[1] = plx[center[0]];
						efy[1] = ply[center[0]] - 2;
						// At the target the icon rises 6 per frame from 10 to 106. At the current
						// seat it falls from 106 back to 10.
						if (center[0] != turn)
						{
							efz[1] = 10;
						}
						else
						{
							efz[1] = 106;
						}
						targetblock = false;
						if (pllock[target] <= 0)
						{
							for (int j = 0; j < 3; j++)
							{
								if (plitem[target, j] == Enum.Items.Shield)
								{
									rsuseitem[target]++;
									targetblock = true;
									int slot = j;
									while (slot < 2)
									{
										plitem[target, slot] = plitem[target, slot + 1];
										slot++;
									}
									plitem[target, slot] = Enum.Items.None;
									break;
								}
							}
						}
						// Over the first 8 frames the box drops 8 per frame, from 164 to 100.
						gametime = 40;
					}
				}
				if (gametime != -100)
				{
					gametime--;
					if (center[0] == turn && snatchitem == Enum.Items.None)
					{
						// Draws seats at random until it finds another seat holding an item. That
						// seat may have finished. The usability check makes sure such a seat
						// exists.
						do
						{
							target = Random.Range(0, 4);
						}
						while (plitem[target, 0] == Enum.Items.None || target == turn);
						center[1] = center[0];
						center[0] = target;
						centermovetime = 32;
						gametime = 100000000;
					}
					else
					{
						// The box drops during the first 8 frames and rises again during the last
						// 7.
						if (gametime > 31)
						{
							efz[0] -= 8;
						}
						else if (gametime <= 7)
						{
							efz[0] += 8;
						}
						if (gametime <= 0)
						{
							efanic[0] = -1;
						}
						// Between frames 23 and 8 the icon moves 6 per frame, 96 pixels in all.
						if (23 >= gametime && gametime > 7)
						{
							if (center[0] != turn)
							{
								efz[1] += 6;
							}
							else
							{
								efz[1] -= 6;
							}
						}
						if (center[0] != turn)
						{
							// At frame 23 one of the target's filled slots is drawn at random.
							// Slots are packed, so each held item is equally likely. The item is
							// removed and the slots shift down.
							if (gametime == 23 && !targetblock)
							{
								soundM.sePlay(Enum.SE.It_Box, 0.075f * Title_ButtonCtrl.sevol);
								int drawn;
								do
								{
									drawn = Random.Range(0, 3);
								}
								while (plitem[target, drawn] == Enum.Items.None);
								snatchitem = plitem[target, drawn];
								int slot = drawn;
								while (slot < 2)
								{
									plitem[target, slot] = plitem[target, slot + 1];
									slot++;
								}
								plitem[target, slot] = Enum.Items.None;
								DrawUiItem(target);
							}
							if (targetblock)
							{
								if (gametime == 31 || gametime == 7)
								{
									soundM.sePlay(Enum.SE.It_Shield_A, 0.075f * Title_ButtonCtrl.sevol);
								}
								else if (gametime == 23)
								{
									soundM.sePlay(Enum.SE.It_Shield_B, 0.075f * Title_ButtonCtrl.sevol);
								}
								if (gametime == 31 || gametime == 7)
								{
									planic[target, 1] = 19;
								}
								else if (gametime == 27 || gametime == 19)
								{
									planic[target, 1] = 20;
								}
								else if (gametime == 23)
								{
									planic[target, 1] = 21;
								}
								else if (gametime == 3)
								{
									if (plstep[target] >= roadx.Count - 1)
									{
										planic[target, 1] = rsrank[target] * 4 + 6;
									}
									else
									{
										planic[target, 1] = -1;
									}
								}
								if (gametime == 31)
								{
									DrawUiItem(target);
								}
							}
							DrawPlayer(target);
						}
						else if (gametime == 7)
						{
							// The item arrives at frame 7. The Box itself was removed from a slot
							// when chosen, so a free slot is always available.
							soundM.sePlay(Enum.SE.Pl_ItemGet, 0.075f * Title_ButtonCtrl.sevol);
							for (int j = 0; j < 3; j++)
							{
								if (plitem[turn, j] == Enum.Items.None)
								{
									plitem[turn, j] = snatchitem;
									break;
								}
							}
							DrawUiItem(turn);
						}
						if (gametime == 23 && !targetblock)
						{
							// Icon codes are (int)item + 901, which DrawEffect turns into
							// litemChr[(int)item + 1], the same icon the item box shows.
							efanic[1] = (int)snatchitem + 901;
						}
						if (gametime == 7)
						{
							efanic[1] = -1;
						}
						// After a successful snatch, the pan back restarts the demo at the current
						// seat with snatchitem set, which plays the return pass.
						if (gametime <= 0)
						{
							if (center[0] != turn)
							{
								center[1] = center[0];
								center[0] = turn;
								centermovetime = 32;
								if (targetblock)
								{
									gametime = -100;
								}
								else
								{
									gametime = 100000000;
								}
							}
							else
							{
								gametime = -100;
							}
						}
					}
				}
				else
				{
					// Clears the snatched item so that the next Box use starts with its first
					// pass.
					gametime = 0;
					snatchitem = Enum.Items.None;
				}
				for (int i = 0; i < 2; i++)
				{
					DrawEffect(i);
				}
				break;
			// Dice items and drinks just show their icon over the seat for 40 frames, then hand
			// over to Dice.
			default:
			{
				if (gametime >= 100000000)
				{
					soundM.sePlay(Enum.SE.Pl_ItemGet, 0.075f * Title_ButtonCtrl.sevol);
					efx[0] = plx[turn];
					efy[0] = ply[turn] - 2;
					efz[0] = 10;
					efanic[0] = (int)useitem + 901;
					gametime = 40;
				}
				gametime--;
				// The icon rises 24, drifts up 6 then down 6 on alternate frames, and drops 24,
				// ending where it started.
				if (gametime > 31)
				{
					efz[0] += 3;
				}
				else if (gametime > 19)
				{
					if (gametime % 2 == 1)
					{
						efz[0] += 1;
					}
				}
				else if (gametime > 7)
				{
					if (gametime % 2 == 1)
					{
						efz[0] -= 1;
					}
				}
				else
				{
					efz[0] -= 3;
				}
				DrawEffect(0);
				break;
			}
			}
			// Shared end of every item demo: both effects are hidden and the talk box is closed.
			if (gametime <= 0 && gametime != -100)
			{
				for (int i = 0; i < 2; i++)
				{
					efanic[i] = -1;
					DrawEffect(i);
				}
				OnTalk(msgf: false);
				DrawTalk("");
				// Multi-dice and Star replace this turn's die. The ghost count is not spent on
				// them and the cursed die is not used.
				if (useitem == Enum.Items.Dice2 || useitem == Enum.Items.Dice3 || useitem == Enum.Items.Dice4 || useitem == Enum.Items.Star)
				{
					steprest = 0;
				}
				else
				{
					// Drinks preload steprest, and the roll adds to it. For example, Drink3 with a
					// rolled 5 walks 3 + 5 = 8. Attack items end with steprest 0 and a normal or
					// cursed roll.
					switch (useitem)
					{
					case Enum.Items.Drink3:
						steprest = 3;
						break;
					case Enum.Items.Drink6:
						steprest = 6;
						break;
					case Enum.Items.Drink9:
						steprest = 9;
						break;
					default:
						steprest = 0;
						break;
					}
					if (plghost[turn] > 0)
					{
						useitem = Enum.Items.DiceCursed;
						plghost[turn]--;
						if (plghost[turn] <= 0)
						{
							DrawPlayer(turn);
						}
					}
					else
					{
						useitem = Enum.Items.Dice;
					}
				}
				gameflag = Enum.GameFlags.Dice;
				gametime = 100000000;
			}
			break;
		case Enum.GameFlags.Dice:
			if (gametime >= 100000000)
			{
				// cursor counts how many dice have been stopped.
				cursor = 0;
				// Star starts every die at 5 so that its first change, in this same tick, wraps to
				// 0.
				if (useitem == Enum.Items.Star)
				{
					for (int i = 0; i < 4; i++)
					{
						dice[i] = 5;
					}
				}
				else
				{
					for (int i = 0; i < 4; i++)
					{
						dice[i] = Random.Range(0, 6);
					}
				}
				dicecnt = 1;
				DrawDice();
				// Only a human gets the prompt. The multi-dice prompt asks for the dice to be
				// stopped from the left.
				if (!plcom[turn])
				{
					OnTalk(msgf: true);
					switch (useitem)
					{
					case Enum.Items.Dice2:
					case Enum.Items.Dice3:
					case Enum.Items.Dice4:
						DrawTalk("サイコロを左から順に止めてね。");
						break;
					default:
						DrawTalk("サイコロを止めてね。");
						break;
					}
				}
				// The computer's Star choice scores each move of 1 to 6. The score is the squares
				// moved, 60 off for passing the goal, 6 off for landing on a bomb, plus or minus a
				// Plus or Minus square's count (with 6 off if that square's destination holds a
				// bomb), and 6 per rest turn on a Sleep square. Item squares add nothing.
				if (useitem == Enum.Items.Star)
				{
					int[] score = new int[6];
					for (int i = 0; i < 6; i++)
					{
						score[i] = i + 1;
					}
					for (int i = 0; i < 6; i++)
					{
						// For example, with the seat on square 10 and square 13 a Sleep square
						// with count 2, score[2] = 3 - 2 * 6 = -9.
						if (plstep[turn] + i + 1 > roadx.Count - 1)
						{
							score[i] -= 60;
						}
						else if (System.Array.IndexOf(bomb, plstep[turn] + i + 1) != -1)
						{
							score[i] -= 6;
						}
						else
						{
							switch (roadhittype[plstep[turn] + i + 1])
							{
							case Enum.RoadHitTypes.Plus:
								score[i] += roadhitcnt[plstep[turn] + i + 1];
								if (System.Array.IndexOf(bomb, plstep[turn] + i + 1 + roadhitcnt[plstep[turn] + i + 1]) != -1)
								{
									score[i] -= 6;
								}
								break;
							case Enum.RoadHitTypes.Minus:
								score[i] -= roadhitcnt[plstep[turn] + i + 1];
								if (System.Array.IndexOf(bomb, plstep[turn] + i + 1 - roadhitcnt[plstep[turn] + i + 1]) != -1)
								{
									score[i] -= 6;
								}
								break;
							case Enum.RoadHitTypes.Sleep:
								score[i] -= roadhitcnt[plstep[turn] + i + 1] * 6;
								break;
							}
						}
					}
					// The <= comparison lets a later, longer move win ties.
					int best = 0;
					for (int i = 1; i < 6; i++)
					{
						if (score[best] <= score[i])
						{
							best = i;
						}
					}
					// The Star die advances one face every 32 ticks, starting from 0 in this tick.
					// Counting down from best*32 + 65 brings the computer to 64, its stop point,
					// just as the die reaches value best, so it moves best + 1 squares.
					gametime = best * 32 + 1 + 64;
				}
				else
				{
					// Normal rolling lasts until gametime reaches 64. The computer reaches it
					// after 48 ticks, while a human holds it at 112 until pressing.
					gametime = 112;
				}
			}
			// Rolling happens only above 64. At 64 and below, the stopped faces are shown while
			// gametime counts down.
			if (gametime > 64)
			{
				dicecnt--;
				if (dicecnt <= 0)
				{
					switch (useitem)
					{
					case Enum.Items.Dice2:
					case Enum.Items.Dice3:
					case Enum.Items.Dice4:
						// Only dice at or after the cursor roll, so stopped dice keep their faces.
						// (int)useitem + 2 is the number of dice, which holds when Dice2, Dice3
						// and Dice4 are 0, 1 and 2.
						for (int i = cursor; i < (int)useitem + 2; i++)
						{
							// Adding 1 to 5 modulo 6 always changes the face.
							dice[i] = (dice[i] + Random.Range(1, 6)) % 6;
							soundM.sePlay((Enum.SE)(6 + dice[i]), 0.075f * Title_ButtonCtrl.sevol);
						}
						dicecnt = 4;
						break;
					default:
						dice[0] = (dice[0] + Random.Range(1, 6)) % 6;
						dicecnt = 4;
						break;
					case Enum.Items.Star:
						// The Star die steps up one face at a time and slowly, which lets a human
						// time the stop.
						dice[0] = (dice[0] + 1) % 6;
						dicecnt = 32;
						break;
					case Enum.Items.DiceCursed:
						// The cursed die alternates between values 0 and 1, faces 1 and 2.
						dice[0] = (dice[0] + 1) % 2;
						dicecnt = 4;
						break;
					}
					if (useitem != Enum.Items.Dice2 && useitem != Enum.Items.Dice3 && useitem != Enum.Items.Dice4)
					{
						soundM.sePlay((Enum.SE)(6 + dice[0]), 0.075f * Title_ButtonCtrl.sevol);
					}
					DrawDiceNum();
				}
			}
			if (plcom[turn])
			{
				gametime--;
				// The computer stops one die each time gametime reaches 64. While dice are still
				// rolling it sets 88, so the next stop comes 24 ticks later.
				if (gametime == 64)
				{
					soundM.sePlay(Enum.SE.Sy_Decision_A, 0.075f * Title_ButtonCtrl.sevol);
					cursor++;
					switch (useitem)
					{
					case Enum.Items.Dice2:
					case Enum.Items.Dice3:
					case Enum.Items.Dice4:
						if (cursor < (int)useitem + 2)
						{
							gametime = 88;
						}
						break;
					}
				}
			}
			else if (gametime <= 64)
			{
				// A human's faces are already stopped here, so the result is shown for 64 ticks
				// before walking.
				gametime--;
			}
			else if ((Input.GetMouseButtonDown(0) && clickcol == null) || Key_Decision())
			{
				// Each press stops the leftmost rolling die. After the last one, gametime drops to
				// 64 so that the display countdown starts.
				soundM.sePlay(Enum.SE.Sy_Decision_A, 0.075f * Title_ButtonCtrl.sevol);
				cursor++;
				switch (useitem)
				{
				case Enum.Items.Dice2:
				case Enum.Items.Dice3:
				case Enum.Items.Dice4:
					// For example, Dice3 needs three presses: cursor goes 1, 2, 3, and the
					// countdown starts when it reaches 3.
					if (cursor >= (int)useitem + 2)
					{
						gametime = 64;
					}
					break;
				default:
					gametime = 64;
					break;
				}
			}
			if (gametime <= 0)
			{
				OnTalk(msgf: false);
				DrawTalk("");
				// Faces are values + 1. For example, Dice3 showing values 2, 5 and 0 adds 2 + 5 +
				// 0 + 3 = 10 squares.
				switch (useitem)
				{
				case Enum.Items.Dice2:
					steprest += dice[0] + dice[1] + 2;
					break;
				case Enum.Items.Dice3:
					steprest += dice[0] + dice[1] + dice[2] + 3;
					break;
				case Enum.Items.Dice4:
					steprest += dice[0] + dice[1] + dice[2] + dice[3] + 4;
					break;
				default:
					steprest += dice[0] + 1;
					break;
				}
				gameflag = Enum.GameFlags.Walking;
				gametime = 100000000;
				DrawDice();
			}
			break;
		// Moves the seat 2 pixels per tick toward the next square in steprest's direction, which
		// is 16 ticks per 32-pixel square. Ranks are updated, items picked up and overtakes
		// counted along the way. The landing square is then resolved, and the turn passes 40 ticks
		// after the walk stops.
		case Enum.GameFlags.Walking:
			if (gametime >= 100000000)
			{
				planit[turn, 0] = -1;
				// The first 3 ticks of a walk use a fixed pose for the direction before the walk
				// cycle starts.
				planit[turn, 1] = 3;
				// Clears any pickup animation left over from before.
				efanit[0] = 0;
				plstepold = plstep[turn];
				DrawStepRest();
				// Counts down only once movement has stopped. Ticks 39 and 36 are used to resolve
				// the landing.
				gametime = 40;
			}
			// Runs the pickup icon's 40-frame rise and fall, the same path as the plain item demo.
			if (efanit[0] > 0)
			{
				efanit[0]--;
				if (efanit[0] >= 32)
				{
					efz[0] += 3;
				}
				else if (efanit[0] >= 20)
				{
					if (efanit[0] % 2 == 1)
					{
						efz[0] += 1;
					}
				}
				else if (efanit[0] >= 8)
				{
					if (efanit[0] % 2 == 1)
					{
						efz[0] -= 1;
					}
				}
				else
				{
					efz[0] -= 3;
				}
				if (efanit[0] <= 0)
				{
					efanic[0] = -1;
				}
			}
			// The seat moves while steprest is not zero. It does not move back past the start or
			// forward past the goal; a blocked walk just lets gametime count down.
			if (steprest != 0 && (steprest >= 0 || plstep[turn] != 0) && (steprest <= 0 || plstep[turn] != roadx.Count - 1))
			{
				int dx;
				int dy;
				if (steprest > 0)
				{
					// Each step is the direction to the next road square times 2 pixels. For
					// example, a square directly above gives (0, +2).
					dx = (roadx[plstep[turn] + 1] - roadx[plstep[turn]]) * 2;
					dy = (roady[plstep[turn] + 1] - roady[plstep[turn]]) * 2;
				}
				else
				{
					dx = (roadx[plstep[turn] - 1] - roadx[plstep[turn]]) * 2;
					dy = (roady[plstep[turn] - 1] - roady[plstep[turn]]) * 2;
				}
				plx[turn] += dx;
				ply[turn] += dy;
				// Fixed poses: 0 for negative dy, 1 for positive dy, 2 moving right and 1002 (2
				// flipped) moving left.
				if (planit[turn, 1] > 0)
				{
					planit[turn, 1]--;
					if (dx == 0)
					{
						if (dy < 0)
						{
							planic[turn, 0] = 0;
						}
						else
						{
							planic[turn, 0] = 1;
						}
					}
					else if (dx < 0)
					{
						planic[turn, 0] = 1002;
					}
					else
					{
						planic[turn, 0] = 2;
					}
				}
				else
				{
					// The walk cycle repeats every 24 ticks.
					planit[turn, 0] = (planit[turn, 0] + 1) % 24;
					if (dx == 0)
					{
						if (dy < 0)
						{
							// Vertical walking shows four frames for 3 ticks each, then the same
							// four flipped. For example, counter 13 moving with negative dy gives
							// 13 / 3 % 4 = 0 plus 1000 plus 7, so code 1007.
							planic[turn, 0] = planit[turn, 0] / 3 % 4 + Mathf.FloorToInt(planit[turn, 0] / 12) * 1000 + 7;
						}
						else
						{
							planic[turn, 0] = planit[turn, 0] / 3 % 4 + Mathf.FloorToInt(planit[turn, 0] / 12) * 1000 + 11;
						}
					}
					else if (dx < 0)
					{
						// Horizontal walking uses frames 15 to 22, flipped when moving left.
						planic[turn, 0] = planit[turn, 0] / 3 + 1015;
					}
					else
					{
						planic[turn, 0] = planit[turn, 0] / 3 + 15;
					}
				}
				// The walker's coordinate is ≡ 2 mod 4 on 8 of the 16 ticks per square, so the
				// seats reacting below move 1 pixel each time, 8 in all.
				if (plx[turn] % 4 == 2 || ply[turn] % 4 == 2)
				{
					for (int i = 0; i < 4; i++)
					{
						if (plstep[i] >= roadx.Count - 1 || i == turn)
						{
							continue;
						}
						if (plstep[i] == plstep[turn])
						{
							// On the square being left, only the first racing rival in seat order
							// slides back to the centre, finishing as the walker leaves.
							if ((i == (turn + 1) % 4 || (i == (turn + 2) % 4 && plstep[i] != plstep[(turn + 1) % 4]) || (i == (turn + 3) % 4 && plstep[i] != plstep[(turn + 1) % 4] && plstep[i] != plstep[(turn + 2) % 4])) && plx[i] % 32 != 16)
							{
								if (plx[i] % 32 < 16)
								{
									plx[i]++;
								}
								else
								{
									plx[i]--;
								}
								if (ply[i] % 32 < 16)
								{
									ply[i]++;
								}
								else
								{
									ply[i]--;
								}
								DrawPlayer(i);
							}
						}
						else if (plstep[i] == plstep[turn] + (int)Mathf.Sign(steprest) && plx[i] % 16 != 8)
						{
							// Rivals on the square being entered move out to their quarter, making
							// room as the walker arrives.
							if (i % 2 == 0)
							{
								plx[i]--;
							}
							else
							{
								plx[i]++;
							}
							if (i / 2 == 0)
							{
								ply[i]--;
							}
							else
							{
								ply[i]++;
							}
							DrawPlayer(i);
						}
					}
				}
				// Crossing the boundary between squares counts passes. The walker's square has not
				// changed yet, so a rival with the same plstep is being passed.
				if (plx[turn] % 32 == 0 || ply[turn] % 32 == 0)
				{
					for (int i = 0; i < 4; i++)
					{
						if (plstep[i] < roadx.Count - 1 && i != turn && plstep[i] == plstep[turn])
						{
							if (steprest > 0)
							{
								// Walking forward past a rival is a lead for the walker. Rivals on
								// the square where the walk began are not counted.
								if (plstep[i] > plstepold)
								{
									rslead[turn]++;
									rsdislead[i]++;
								}
							}
							else if (steprest < 0 && plstep[i] < plstepold)
							{
								// Walking backward past a rival behind the starting square gives
								// that rival the lead.
								rslead[i]++;
								rsdislead[turn]++;
							}
						}
					}
				}
				// At a square centre the seat's index changes, the position snaps to the exact
				// centre, and ranks are refreshed.
				if (plx[turn] % 32 == 16 && ply[turn] % 32 == 16)
				{
					soundM.sePlay(Enum.SE.Pl_SpaceCount, 0.075f * Title_ButtonCtrl.sevol);
					plstep[turn] += (int)Mathf.Sign(steprest);
					DrawUiStep(turn);
					plx[turn] = roadx[plstep[turn]] * 32 + 16;
					ply[turn] = roady[plstep[turn]] * 32 + 16;
					RankCheck();
					// Item squares pay out on every forward step that reaches them, passed or
					// landed on, including forced Plus moves. Backward steps get nothing.
					if (steprest > 0 && roadhittype[plstep[turn]] == Enum.RoadHitTypes.Item)
					{
						soundM.sePlay(Enum.SE.Pl_ItemGet, 0.075f * Title_ButtonCtrl.sevol);
						Enum.Items newitem = ItemGet(turn);
						// A free slot takes the new item. When all three slots are full, the
						// oldest item in slot 0 is dropped, the others shift down, and the new
						// item goes last.
						if (plitem[turn, 2] == Enum.Items.None)
						{
							for (int j = 0; j < 3; j++)
							{
								if (plitem[turn, j] == Enum.Items.None)
								{
									plitem[turn, j] = newitem;
									break;
								}
							}
						}
						else
						{
							int slot = 0;
							while (slot < 2)
							{
								plitem[turn, slot] = plitem[turn, slot + 1];
								slot++;
							}
							plitem[turn, slot] = newitem;
						}
						DrawUiItem(turn);
						// Starts the pickup icon, which the animation block above plays over the
						// next 40 ticks.
						efz[0] = 10;
						efanic[0] = (int)newitem + 901;
						efanit[0] = 40;
					}
					// One square is used up, counting toward zero from either sign.
					steprest -= (int)Mathf.Sign(steprest);
					DrawStepRest();
				}
			}
			else
			{
				gametime--;
			}
			if (gametime == 39)
			{
				// On the first tick after stopping, the walk pose becomes a standing pose facing
				// the same way. Codes below 11 give 0, 11 to 14 give 1, and horizontal codes give
				// 2, keeping the flip.
				if (planic[turn, 0] == -1 || planic[turn, 0] % 1000 < 11)
				{
					planic[turn, 0] = 0;
				}
				else if (planic[turn, 0] % 1000 < 15)
				{
					planic[turn, 0] = 1;
				}
				else
				{
					planic[turn, 0] = Mathf.FloorToInt(planic[turn, 0] / 1000) * 1000 + 2;
				}
			}
			else if (gametime == 36)
			{
				// Landing is resolved three ticks after stopping.
				int bombid = System.Array.IndexOf(bomb, plstep[turn]);
				planic[turn, 0] = 0;
				// A bomb takes priority over the square's own effect, even on a forced move. It is
				// removed from the list, the later entries shift down, and the freed last slot
				// becomes -1.
				if (bombid != -1)
				{
					efanic[0] = -1;
					DrawEffect(0);
					DrawRoadBomb(bomb[bombid], false);
					int j = bombid;
					while (j < 19)
					{
						bomb[j] = bomb[j + 1];
						j++;
					}
					bomb[j] = -1;
					gameflag = Enum.GameFlags.HitBombDemo;
					gametime = 100000000;
					DrawStepRest();
				}
				else if (!traped)
				{
					// Plus and Minus squares start a forced move through WalkMessage, and Sleep
					// squares go to SleepMessage. Item squares were already paid during the walk.
					switch (roadhittype[plstep[turn]])
					{
					case Enum.RoadHitTypes.Plus:
					case Enum.RoadHitTypes.Minus:
						efanic[0] = -1;
						DrawEffect(0);
						gameflag = Enum.GameFlags.WalkMessage;
						gametime = 100000000;
						DrawStepRest();
						break;
					case Enum.RoadHitTypes.Sleep:
						efanic[0] = -1;
						DrawEffect(0);
						gameflag = Enum.GameFlags.SleepMessage;
						gametime = 100000000;
						DrawStepRest();
						break;
					}
				}
			}
			// The pickup effect follows the walker.
			efx[0] = plx[turn];
			efy[0] = ply[turn] - 2;
			DrawPlayer(turn);
			DrawEffect(0);
			Scroll();
			if (gameflag == Enum.GameFlags.Walking)
			{
				// Reaching the goal goes straight to Goal, even with steps left over.
				if (plstep[turn] >= roadx.Count - 1)
				{
					efanic[0] = -1;
					DrawEffect(0);
					gameflag = Enum.GameFlags.Goal;
					gametime = 100000000;
					DrawStepRest();
				}
				else if (gametime <= 0)
				{
					// 40 ticks after stopping with nothing to resolve, the turn passes to the next
					// racing seat.
					efanic[0] = -1;
					DrawEffect(0);
					traped = false;
					center[1] = center[0];
					rsspendturn[turn]++;
					if (rsrank[turn] == 0)
					{
						rstopturn[turn]++;
					}
					do
					{
						turn = (turn + 1) % 4;
					}
					while (plstep[turn] >= roadx.Count - 1);
					center[0] = turn;
					centermovetime = 32;
					MoveUiTurn();
					gameflag = Enum.GameFlags.TurnMove;
					gametime = 100000000;
					DrawStepRest();
				}
			}
			break;
		// Shows the forced move for 64 ticks, then walks it with traped set so that the square
		// where it ends does not chain another effect.
		case Enum.GameFlags.WalkMessage:
			if (gametime >= 100000000)
			{
				OnTalk(msgf: true);
				switch (roadhittype[plstep[turn]])
				{
				case Enum.RoadHitTypes.Plus:
					soundM.sePlay(Enum.SE.Pl_Plus, 0.075f * Title_ButtonCtrl.sevol);
					DrawTalk(b_dnum[roadhitcnt[plstep[turn]]] + "マス進む");
					break;
				case Enum.RoadHitTypes.Minus:
					soundM.sePlay(Enum.SE.Pl_Minus, 0.075f * Title_ButtonCtrl.sevol);
					DrawTalk(b_dnum[roadhitcnt[plstep[turn]]] + "マス戻る");
					break;
				}
				gametime = 64;
			}
			gametime--;
			if (gametime <= 0)
			{
				OnTalk(msgf: false);
				DrawTalk("");
				traped = true;
				// Minus squares walk backward by their count.
				if (roadhittype[plstep[turn]] == Enum.RoadHitTypes.Minus)
				{
					steprest = -roadhitcnt[plstep[turn]];
				}
				else
				{
					steprest = roadhitcnt[plstep[turn]];
				}
				gameflag = Enum.GameFlags.Walking;
				gametime = 100000000;
			}
			break;
		// Shows the rest message and the falling-asleep animation, then ends the turn.
		case Enum.GameFlags.SleepMessage:
			if (gametime >= 100000000)
			{
				soundM.sePlay(Enum.SE.Pl_Sleep, 0.075f * Title_ButtonCtrl.sevol);
				OnTalk(msgf: true);
				DrawTalk(b_dnum[roadhitcnt[plstep[turn]]] + "回休み");
				gametime = 64;
			}
			gametime--;
			if (gametime > 31)
			{
				if (gametime % 4 == 3)
				{
					planic[turn, 0] = 3;
				}
				else if (gametime % 4 == 1)
				{
					planic[turn, 0] = 4;
				}
				planic[turn, 1] = -1;
			}
			if (gametime == 31)
			{
				planic[turn, 0] = 5;
				planic[turn, 1] = -1;
			}
			DrawPlayer(turn);
			if (gametime <= 0)
			{
				OnTalk(msgf: false);
				DrawTalk("");
				traped = false;
				// Rest is the larger of the current count and the square's count.
				plsleep[turn] = Mathf.Max(plsleep[turn], roadhitcnt[plstep[turn]]);
				center[1] = center[0];
				rsspendturn[turn]++;
				if (rsrank[turn] == 0)
				{
					rstopturn[turn]++;
				}
				do
				{
					turn = (turn + 1) % 4;
				}
				while (plstep[turn] >= roadx.Count - 1);
				center[0] = turn;
				centermovetime = 32;
				MoveUiTurn();
				gameflag = Enum.GameFlags.TurnMove;
				gametime = 100000000;
				DrawStepRest();
			}
			break;
		// A bomb the seat stepped on explodes under it for 96 ticks. An unlocked seat's shield
		// absorbs it; otherwise the seat gets 1 rest turn.
		case Enum.GameFlags.HitBombDemo:
			if (gametime >= 100000000)
			{
				efx[0] = plx[turn];
				efy[0] = ply[turn] - 2;
				efz[0] = 2;
				efanic[0] = 0;
				targetblock = false;
				if (pllock[turn] <= 0)
				{
					for (int j = 0; j < 3; j++)
					{
						if (plitem[turn, j] == Enum.Items.Shield)
						{
							rsuseitem[turn]++;
							targetblock = true;
							int slot = j;
							while (slot < 2)
							{
								plitem[turn, slot] = plitem[turn, slot + 1];
								slot++;
							}
							plitem[turn, slot] = Enum.Items.None;
							break;
						}
					}
				}
				// The explosion plays from 95 to 64, the sleep animation and impact from 63, and
				// the turn ends at 0.
				gametime = 96;
			}
			gametime--;
			if (gametime == 63)
			{
				soundM.sePlay(Enum.SE.Pl_Sleep, 0.075f * Title_ButtonCtrl.sevol);
				if (!targetblock)
				{
					plsleep[turn] = Mathf.Max(plsleep[turn], 1);
					OnTalk(msgf: true);
					DrawTalk(b_dnum[1] + "回休み");
				}
			}
			// The explosion frames alternate every 4 ticks, with hidden ticks mixed in above 87.
			if (gametime > 63)
			{
				if (gametime % 8 == 7)
				{
					efanic[0] = 0;
				}
				else if (gametime % 8 == 3)
				{
					efanic[0] = 1;
				}
				if (gametime > 87 && gametime % 4 == 1)
				{
					efanic[0] = -1;
				}
			}
			else if (gametime > 35)
			{
				if (gametime % 8 == 7)
				{
					efanic[0] = 9;
				}
				else if (gametime % 8 == 3)
				{
					efanic[0] = 10;
				}
			}
			if (gametime == 35)
			{
				efanic[0] = -1;
			}
			if (targetblock)
			{
				if (gametime == 71 || gametime == 31)
				{
					soundM.sePlay(Enum.SE.It_Shield_A, 0.075f * Title_ButtonCtrl.sevol);
				}
				else if (gametime == 63)
				{
					soundM.sePlay(Enum.SE.It_Shield_B, 0.075f * Title_ButtonCtrl.sevol);
				}
				if (gametime == 71 || gametime == 31)
				{
					planic[turn, 1] = 19;
				}
				else if (gametime == 67 || gametime == 59)
				{
					planic[turn, 1] = 20;
				}
				else if (gametime == 63)
				{
					planic[turn, 1] = 21;
				}
				else if (gametime == 27)
				{
					if (plstep[turn] >= roadx.Count - 1)
					{
						planic[turn, 1] = rsrank[turn] * 4 + 6;
					}
					else
					{
						planic[turn, 1] = -1;
					}
				}
				if (gametime == 71)
				{
					DrawUiItem(turn);
				}
			}
			else
			{
				if (63 >= gametime && gametime > 31)
				{
					if (gametime % 4 == 3)
					{
						planic[turn, 0] = 3;
					}
					else if (gametime % 4 == 1)
					{
						planic[turn, 0] = 4;
					}
					planic[turn, 1] = -1;
				}
				if (gametime == 31)
				{
					planic[turn, 0] = 5;
					planic[turn, 1] = -1;
				}
			}
			DrawPlayer(turn);
			DrawEffect(0);
			if (gametime <= 0)
			{
				OnTalk(msgf: false);
				DrawTalk("");
				targetblock = false;
				traped = false;
				center[1] = center[0];
				rsspendturn[turn]++;
				if (rsrank[turn] == 0)
				{
					rstopturn[turn]++;
				}
				do
				{
					turn = (turn + 1) % 4;
				}
				while (plstep[turn] >= roadx.Count - 1);
				center[0] = turn;
				centermovetime = 32;
				MoveUiTurn();
				gameflag = Enum.GameFlags.TurnMove;
				gametime = 100000000;
				DrawStepRest();
			}
			break;
		// The finisher's ghost and lock are cleared and the music stops while the seat walks to
		// its place beside the goal. The race then continues or ends.
		case Enum.GameFlags.Goal:
			if (gametime >= 100000000)
			{
				soundM.bgmStop(0);
				soundM.sePlay(Enum.SE.Pl_Goal, 0.075f * Title_ButtonCtrl.sevol);
				plghost[turn] = 0;
				pllock[turn] = 0;
				OnTalk(msgf: true);
				// The rank shown is rsrank + 1, from RankCheck's update when the seat reached the
				// goal.
				DrawTalk(b_dnum[rsrank[turn] + 1] + "位でゴール！！");
				gametime = 96;
			}
			gametime--;
			if (gametime > 64)
			{
				// Over 31 ticks the seat slides from the square centre toward its rank offset in
				// proportion to 96 - gametime. For example, rank 1's x offset is 40, so at
				// gametime 80 it has moved 40 / 32 * 16 = 20 pixels.
				plx[turn] = roadx[plstep[turn]] * 32 + 16 + Mathf.RoundToInt((float)(rsrank[turn] * -8 + 48) / 32f * (float)(96 - gametime));
				ply[turn] = roady[plstep[turn]] * 32 + 16 + Mathf.RoundToInt((float)(rsrank[turn] * -16 + 24) / 32f * (float)(96 - gametime));
				planit[turn, 0] = (planit[turn, 0] + 1) % 24;
				planic[turn, 0] = planit[turn, 0] / 3 + 15;
			}
			else
			{
				if (gametime == 64)
				{
					// At 64 the seat snaps to the exact offset that Start uses for finished seats.
					plx[turn] = roadx[plstep[turn]] * 32 + 16 + rsrank[turn] * -8 + 48;
					ply[turn] = roady[plstep[turn]] * 32 + 16 + rsrank[turn] * -16 + 24;
					planic[turn, 0] = 2;
					planic[turn, 1] = -1;
				}
				if (gametime == 61)
				{
					planic[turn, 0] = 6;
				}
				// From 61 to 49, odd ticks raise the overlay from -1 seven times, and 55 adds
				// rank*4. It ends on rank*4 + 6, the same overlay Start and the shield frames
				// restore.
				if (61 >= gametime && gametime > 47 && gametime % 2 == 1)
				{
					planic[turn, 1]++;
					if (gametime == 55)
					{
						planic[turn, 1] += rsrank[turn] * 4;
					}
				}
			}
			DrawPlayer(turn);
			if (gametime <= 0)
			{
				// The game ends once every seat is on the goal. Otherwise the music restarts and
				// the turn passes on.
				if (Mathf.Min(plstep) >= roadx.Count - 1)
				{
					rsspendturn[turn]++;
					if (rsrank[turn] == 0)
					{
						rstopturn[turn]++;
					}
					gameflag = Enum.GameFlags.GameSet;
				}
				else
				{
					soundM.bgmPlay(0, (Enum.BGM)(1 + stage), 0.05f * Title_ButtonCtrl.bgmvol);
					traped = false;
					center[1] = center[0];
					rsspendturn[turn]++;
					if (rsrank[turn] == 0)
					{
						rstopturn[turn]++;
					}
					do
					{
						turn = (turn + 1) % 4;
					}
					while (plstep[turn] >= roadx.Count - 1);
					center[0] = turn;
					centermovetime = 32;
					MoveUiTurn();
					OnTalk(msgf: false);
					DrawTalk("");
					gameflag = Enum.GameFlags.TurnMove;
				}
				gametime = 100000000;
			}
			break;
		// Shows the end message for 96 ticks, fades out, then loads the result scene. The
		// SoundManager object is kept across the load.
		case Enum.GameFlags.GameSet:
			if (gametime >= 100000000)
			{
				// SDC.FileDelete is called once, when the race ends.
				SDC.FileDelete();
				OnTalk(msgf: true);
				DrawTalk("ゲームセット！");
				gametime = 97;
			}
			gametime--;
			if (gametime == 1)
			{
				gametime = 0;
				FadeChange.isFadeOut = true;
			}
			// gametime keeps falling below 0 until the fade-out finishes, and only then is the
			// scene loaded.
			if (gametime <= 0 && !FadeChange.isFadeOut)
			{
				DontDestroyOnLoad(GameObject.Find("SoundManager"));
				soundM.bgmStop(0);
				soundM.bgmStop(1);
				SceneManager.LoadScene("result");
			}
			break;
		// Waits for the fade-out, then loads the title scene with the music stopped.
		case Enum.GameFlags.Escape:
			if (!FadeChange.isFadeOut)
			{
				DontDestroyOnLoad(GameObject.Find("SoundManager"));
				soundM.bgmStop(0);
				soundM.bgmStop(1);
				SceneManager.LoadScene("title");
			}
			break;
		}
	}

	/// <summary>
	/// Recomputes rsrank for every racing seat and for the current seat, then refreshes the rank
	/// labels and plstep_max and plstep_min.
	/// </summary>
	private void RankCheck()
	{
		int finished = 0;
		List<float> steps = new List<float>();
		for (int i = 0; i < 4; i++)
		{
			// Seats that have already finished, other than the current seat, score roadx.Count,
			// one above the goal index. That ranks them ahead of anyone still racing, including
			// the current seat standing on the goal.
			if (plstep[i] >= roadx.Count - 1 && i != turn)
			{
				steps.Add(roadx.Count);
				finished++;
			}
			else
			{
				steps.Add(plstep[i]);
			}
		}
		// Sorts the squares in descending order, so the list index is the rank.
		steps.Sort();
		steps.Reverse();
		for (int j = 0; j < 4; j++)
		{
			if (plstep[j] >= roadx.Count - 1 && j != turn)
			{
				continue;
			}
			// A seat takes the first index with its square, so tied seats share the better rank.
			// For example, squares 12, 20, 20 and 5 give ranks 2, 0, 0 and 3, and no seat gets
			// rank 1.
			for (int k = 0; k < steps.Count; k++)
			{
				if (plstep[j] == steps[k])
				{
					rsrank[j] = k;
					break;
				}
			}
		}
		// Finished seats other than the current one keep their stored rank.
		for (int l = 0; l < 4; l++)
		{
			DrawUiRank(l);
		}
		for (int m = 0; m < 4; m++)
		{
			// finished counts the players who finished before, so that rank is the foremost player
			// still racing. plstep_max is that player's square, and plstep_min is the square of
			// whoever holds the worst rank.
			if (rsrank[m] == finished)
			{
				plstep_max = plstep[m];
			}
			if (rsrank[m] == Mathf.Max(rsrank))
			{
				plstep_min = plstep[m];
			}
		}
	}

	/// <summary>
	/// Chooses an item by weighted random draw. Each weight peaks when the player's distance behind
	/// the leader, gap, is near that item's ideal gap, and falls by peak/8 per square away from
	/// it. For example, with gap = 4, item 0 gets 2880*3 and item 1 (ideal 12) gets 0.
	/// </summary>
	private Enum.Items ItemGet(int pl)
	{
		Enum.Items result = Enum.Items.Dice2;
		// peak is 2880. Each square of distance from an item's ideal gap costs peak / 8 = 360.
		int peak = 1 * 48 * 60;
		// gap is the seat's distance behind the foremost racer.
		int gap = plstep_max - plstep[pl];
		// When rivals have finished, the reference point moves toward the goal. With every rival
		// finished it is the goal itself; with two finished it is halfway between the goal and
		// plstep_max.
		if (plstep[(pl + 1) % 4] >= roadx.Count - 1)
		{
			if (plstep[(pl + 2) % 4] >= roadx.Count - 1)
			{
				if (plstep[(pl + 3) % 4] >= roadx.Count - 1)
				{
					gap = roadx.Count - 1 - plstep[pl];
				}
				else
				{
					// For example, with the goal at 60, plstep_max at 40 and the seat on 30, gap =
					// (60 + 40) / 2 - 30 = 20.
					gap = (roadx.Count - 1 + plstep_max) / 2 - plstep[pl];
				}
			}
			else if (plstep[(pl + 3) % 4] >= roadx.Count - 1)
			{
				gap = (roadx.Count - 1 + plstep_max) / 2 - plstep[pl];
			}
		}
		else if (plstep[(pl + 2) % 4] >= roadx.Count - 1 && plstep[(pl + 3) % 4] >= roadx.Count - 1)
		{
			gap = (roadx.Count - 1 + plstep_max) / 2 - plstep[pl];
		}
		// Entries using (20 - gap) without Abs grow as the seat falls further behind: they are 0
		// below gap 12, peak at 20, and capped at 2*peak from gap 28. Entry 8 peaks at gap -6, so
		// at gap 0 it is (2880 - 2160) * 16 = 11520. The two flat peak / 3 entries are 960 each.
		int[] weights = new int[14]
		{
			Mathf.Max(peak - Mathf.Abs(4 - gap) * peak / 8, 0) * 3,
			Mathf.Max(peak - Mathf.Abs(12 - gap) * peak / 8, 0) * 3,
			Mathf.Min(Mathf.Max(peak - (20 - gap) * peak / 8, 0), peak * 2) * 3,
			Mathf.Max(peak - Mathf.Abs(4 - gap) * peak / 8, 0),
			Mathf.Max(peak - Mathf.Abs(4 - gap) * peak / 8, 0) * 3,
			Mathf.Max(peak - Mathf.Abs(12 - gap) * peak / 8, 0) * 3,
			Mathf.Min(Mathf.Max(peak - (20 - gap) * peak / 8, 0), peak * 2) * 3,
			peak / 3,
			Mathf.Max(peak - Mathf.Abs(-6 - gap) * peak / 8, 0) * 16,
			Mathf.Max(peak - Mathf.Abs(8 - gap) * peak / 8, 0) * 4,
			Mathf.Min(Mathf.Max(peak - (20 - gap) * peak / 8, 0), peak * 2),
			Mathf.Max(peak - Mathf.Abs(12 - gap) * peak / 8, 0),
			Mathf.Max(peak - Mathf.Abs(12 - gap) * peak / 8, 0),
			peak / 3
		};
		// Negative weights are treated as 0, both in the total and in the walk through the weights
		// below.
		int total = 0;
		for (int i = 0; i < 14; i++)
		{
			total += Mathf.Max(weights[i], 0);
		}
		// Range(0, total) needs a positive total. Items with a flat peak/3 weight make sure it is
		// never zero. The cast to Enum.Items assumes the enum's first 14 values follow this
		// array's order.
		int draw = Random.Range(0, total);
		total = 0;
		for (int j = 0; j < 14; j++)
		{
			total += Mathf.Max(weights[j], 0);
			if (draw < total)
			{
				result = (Enum.Items)j;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Positions the seat's sprite group, sets its draw order, and draws the body, overlay, and
	/// ghost and lock icons from planic and the status counters.
	/// </summary>
	private void DrawPlayer(int pl)
	{
		myTR[pl].localPosition = new Vector3(plx[pl] * 0.01f, ply[pl] * 0.01f, 0f);
		// Order 899 - ply/2 draws lower sprites in front of higher ones.
		mySG[pl].sortingOrder = 899 - ply[pl] / 2;
		if (planic[pl, 0] == -1)
		{
			mySR[pl * 4].sprite = null;
		}
		else
		{
			// Codes of 1000 or more use the same frame, flipped.
			mySR[pl * 4].sprite = myChr[pl * 23 + planic[pl, 0] % 1000];
			mySR[pl * 4].flipX = (planic[pl, 0] >= 1000);
		}
		if (planic[pl, 1] == -1)
		{
			mySR[pl * 4 + 1].sprite = null;
		}
		else
		{
			mySR[pl * 4 + 1].sprite = mysubChr[planic[pl, 1] % 1000];
			mySR[pl * 4 + 1].flipX = (planic[pl, 1] >= 1000);
		}
		DrawPlayer_SubRotate(pl);
		// The ghost and lock icons are shown only while their counter is positive.
		if (plghost[pl] > 0)
		{
			mySR[pl * 4 + 2].sprite = effectChr[6];
		}
		else
		{
			mySR[pl * 4 + 2].sprite = null;
		}
		if (pllock[pl] > 0)
		{
			mySR[pl * 4 + 3].sprite = effectChr[7];
		}
		else
		{
			mySR[pl * 4 + 3].sprite = null;
		}
	}

	/// <summary>
	/// Moves the ghost and lock icons around the body, half a turn apart, on an ellipse 16 pixels
	/// wide and 4 high, centred 16 pixels up.
	/// </summary>
	private void DrawPlayer_SubRotate(int pl)
	{
		for (int i = 2; i < 4; i++)
		{
			// The 128 angle steps map to 0 to 2π. For example, at plsubr 0 icon 2 sits at (16, 16)
			// and icon 3 at (-16, 16).
			mysubTR[pl * 4 + i].localPosition = new Vector3(Mathf.Cos((plsubr[pl] + i * 64) % 128 / 64f * Mathf.PI) * 16f, Mathf.Sin((plsubr[pl] + i * 64) % 128 / 64f * Mathf.PI) * 4f + 16f, 0f);
			// The half of the orbit with negative sine, which is lower on screen, is drawn with
			// order 2. The upper half is drawn with order 0.
			if ((plsubr[pl] + i * 64) % 128 >= 64)
			{
				mySR[pl * 4 + i].sortingOrder = 2;
			}
			else
			{
				mySR[pl * 4 + i].sortingOrder = 0;
			}
		}
	}

	/// <summary>
	/// Draws an effect sprite from its position, height and code. The draw order uses efy alone, so
	/// a raised effect sorts as if on the ground.
	/// </summary>
	private void DrawEffect(int id)
	{
		efTR[id].localPosition = new Vector3(efx[id] * 0.01f, (efy[id] + efz[id]) * 0.01f, 0f);
		efSR[id].sortingOrder = 899 - efy[id] / 2;
		if (efanic[id] == -1)
		{
			efSR[id].sprite = null;
		}
		else if (efanic[id] % 1000 >= 900)
		{
			// Codes whose value mod 1000 is at least 900 are item icons, litemChr[code - 900].
			// Adding 1000 flips x and adding 2000 flips y. For example, 2002 is effectChr[2]
			// flipped vertically.
			efSR[id].sprite = litemChr[(efanic[id] - 900) % 1000];
			efSR[id].flipX = (efanic[id] % 2000 >= 1000);
			efSR[id].flipY = (efanic[id] >= 2000);
		}
		else
		{
			efSR[id].sprite = effectChr[efanic[id] % 1000];
			efSR[id].flipX = (efanic[id] % 2000 >= 1000);
			efSR[id].flipY = (efanic[id] >= 2000);
		}
	}

	/// <summary>
	/// Moves this object so that the centre seat's pixel position is at the origin, 8 pixels
	/// higher, at 0.01 units per pixel. Each layer then culls what is off screen.
	/// </summary>
	private void Scroll()
	{
		transform.position = new Vector3(Mathf.Round(-plx[center[0]]) * 0.01f, Mathf.Round(-ply[center[0]] - 8) * 0.01f, 0f);
		bgBGP.CullingBG();
		objectOP.CullingObject();
		roadRP.CullingRoad();
	}

	private void ScrollMove()
	{
		// Blends between the two centre seats' square centres by centermovetime / 32: at 32 it
		// shows center[1], at 0 center[0], and at 16 the halfway point.
		transform.position = new Vector3(Mathf.Round(-(((float)roadx[plstep[center[0]]] + (float)(roadx[plstep[center[1]]] - roadx[plstep[center[0]]]) * (float)centermovetime / 32f) * 32f + 16f)) * 0.01f, Mathf.Round(-(((float)roady[plstep[center[0]]] + (float)(roady[plstep[center[1]]] - roady[plstep[center[0]]]) * (float)centermovetime / 32f) * 32f + 16f + 8f)) * 0.01f, 0f);
		bgBGP.CullingBG();
		objectOP.CullingObject();
		roadRP.CullingRoad();
	}

	/// <summary>
	/// Repaints one road square as bombed (bombf true) or as its own type, on the road and on the
	/// minimap.
	/// </summary>
	private void DrawRoadBomb(int id, bool bombf)
	{
		int r;
		int g;
		int b;
		if (bombf)
		{
			// This overload takes the road index directly, because Start made a road chip for
			// every square.
			roadRP.SetChip(id, 7, 1f, 1f, 1f);
			r = 128;
			g = 128;
			b = 128;
		}
		else
		{
			roadRP.SetChip(id, (int)roadhittype[id], 1f, 1f, 1f);
			switch (roadhittype[id])
			{
			case Enum.RoadHitTypes.Plus:
				r = 255;
				g = 229;
				b = 76;
				break;
			case Enum.RoadHitTypes.Minus:
				r = 127;
				g = 229;
				b = 255;
				break;
			case Enum.RoadHitTypes.Sleep:
				r = 76;
				g = 255;
				b = 127;
				break;
			case Enum.RoadHitTypes.Item:
				r = 255;
				g = 102;
				b = 178;
				break;
			default:
				r = 221;
				g = 238;
				b = 255;
				break;
			}
		}
		// Minimap chips start at road square 1, so square id maps to chip id - 1, and the start
		// square has no chip.
		if (id >= 1)
		{
			mmroadMRP.SetChip(id - 1, (float)r / 255f, (float)g / 255f, (float)b / 255f);
		}
	}

	/// <summary>
	/// In the ItemBox state, shows the dice box and one box per held item, centred as a row, and
	/// disables the colliders of empty slots. In any other state it hides every box and moves the
	/// cursor away.
	/// </summary>
	private void DrawItemBox()
	{
		if (gameflag == Enum.GameFlags.ItemBox)
		{
			int held = 0;
			if (plghost[turn] > 0)
			{
				// The dice box shows the cursed die while the seat is ghosted.
				itemboxSR[0].sprite = litemChr[16];
			}
			else
			{
				itemboxSR[0].sprite = litemChr[15];
			}
			itemboxSR[0].enabled = true;
			itemboxSR[1].enabled = false;
			itembtnCol[0].enabled = true;
			for (int i = 0; i < 3; i++)
			{
				if (plitem[turn, i] == Enum.Items.None)
				{
					itemboxSR[(i + 1) * 2].enabled = false;
					itemboxSR[(i + 1) * 2 + 1].enabled = false;
					itembtnCol[i + 1].enabled = false;
					continue;
				}
				held++;
				itemboxSR[(i + 1) * 2].sprite = litemChr[(int)plitem[turn, i] + 1];
				itemboxSR[(i + 1) * 2].enabled = true;
				// The lock overlay covers every held item while the seat is locked.
				itemboxSR[(i + 1) * 2 + 1].enabled = (pllock[turn] > 0);
				itembtnCol[i + 1].enabled = true;
			}
			// With n items, boxes sit at -24n + 48j, centring the n + 1 boxes. For example, two
			// items give -48, 0 and 48.
			for (int j = 0; j < 4; j++)
			{
				itemboxTR[j].localPosition = new Vector3(held * -24f + j * 48f, 0f, 0f);
			}
			// The cursor takes the colour of the seat's rank label.
			itemcursorSR.color = uirankSR[turn].color;
			DrawItemBoxCursor();
			return;
		}
		for (int k = 0; k < 4; k++)
		{
			for (int l = 0; l < 2; l++)
			{
				itemboxSR[k * 2 + l].enabled = false;
			}
			itembtnCol[k].enabled = false;
		}
		// -800 puts the cursor off screen.
		itemcursorTR.localPosition = new Vector3(-800f, 0f, 0f);
	}

	/// <summary>
	/// Uses the same -24n + 48*cursor layout as DrawItemBox.
	/// </summary>
	private void DrawItemBoxCursor()
	{
		int held = 0;
		for (int i = 0; i < 3; i++)
		{
			if (plitem[turn, i] != Enum.Items.None)
			{
				held++;
			}
		}
		itemcursorTR.localPosition = new Vector3(held * -24f + cursor * 48f, 0f, 0f);
	}

	/// <summary>
	/// In the Dice state, shows as many dice as useitem rolls, centred 48 apart and tinted per die
	/// type. In any other state it hides all of them.
	/// </summary>
	private void DrawDice()
	{
		if (gameflag == Enum.GameFlags.Dice)
		{
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					diceSR[i * 2 + j].enabled = false;
				}
			}
			switch (useitem)
			{
			case Enum.Items.Dice2:
			{
				for (int i = 0; i < 2; i++)
				{
					// Two dice at -24 and 24, three at -48, 0 and 48, four from -72 to 72.
					diceTR[i].localPosition = new Vector3(-24f + (float)i * 48f, 0f, 0f);
					diceSR[i * 2 + 1].color = new Color(1f, 0.627451f, 128f / 255f, 1f);
					for (int j = 0; j < 2; j++)
					{
						diceSR[i * 2 + j].enabled = true;
					}
				}
				break;
			}
			case Enum.Items.Dice3:
			{
				for (int i = 0; i < 3; i++)
				{
					diceTR[i].localPosition = new Vector3(-48f + (float)i * 48f, 0f, 0f);
					diceSR[i * 2 + 1].color = new Color(224f / 255f, 240f / 255f, 1f, 1f);
					for (int j = 0; j < 2; j++)
					{
						diceSR[i * 2 + j].enabled = true;
					}
				}
				break;
			}
			case Enum.Items.Dice4:
			{
				for (int i = 0; i < 4; i++)
				{
					diceTR[i].localPosition = new Vector3(-72f + (float)i * 48f, 0f, 0f);
					diceSR[i * 2 + 1].color = new Color(1f, 0.8784314f, 128f / 255f, 1f);
					for (int j = 0; j < 2; j++)
					{
						diceSR[i * 2 + j].enabled = true;
					}
				}
				break;
			}
			case Enum.Items.Star:
			{
				diceTR[0].localPosition = new Vector3(0f, 0f, 0f);
				diceSR[1].color = new Color(128f / 255f, 192f / 255f, 1f, 1f);
				for (int j = 0; j < 2; j++)
				{
					diceSR[j].enabled = true;
				}
				break;
			}
			case Enum.Items.DiceCursed:
			{
				diceTR[0].localPosition = new Vector3(0f, 0f, 0f);
				diceSR[1].color = new Color(204f / 255f, 0.6f, 1f, 1f);
				for (int j = 0; j < 2; j++)
				{
					diceSR[j].enabled = true;
				}
				break;
			}
			default:
			{
				diceTR[0].localPosition = new Vector3(0f, 0f, 0f);
				diceSR[1].color = new Color(1f, 1f, 1f, 1f);
				for (int j = 0; j < 2; j++)
				{
					diceSR[j].enabled = true;
				}
				break;
			}
			}
			// Number sprites are set only for dice that are shown.
			DrawDiceNum();
			return;
		}
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				diceSR[i * 2 + j].enabled = false;
			}
		}
	}

	/// <summary>
	/// Only the dice drawn on screen get a number sprite, so unseen rolled values are never shown.
	/// </summary>
	private void DrawDiceNum()
	{
		for (int i = 0; i < 4; i++)
		{
			if (diceSR[i * 2].enabled)
			{
				diceSR[i * 2].sprite = diceChr[dice[i]];
			}
		}
	}

	/// <summary>
	/// While walking, shows |steprest| with the ones digit in stepSR[0] and the tens in stepSR[1].
	/// A value of 100 or more shows only its last two digits.
	/// </summary>
	private void DrawStepRest()
	{
		if (gameflag == Enum.GameFlags.Walking)
		{
			for (int i = 0; i < 2; i++)
			{
				stepSR[i].sprite = lnumberChr[Mathf.FloorToInt((float)Mathf.Abs(steprest) / Mathf.Pow(10f, i)) % 10];
			}
			// Below 10 only the ones digit is shown, centred. For example, 23 shows 3 moved right
			// by 12 with 2 beside it.
			if (Mathf.Abs(steprest) < 10)
			{
				stepSR[0].enabled = true;
				stepSR[1].enabled = false;
				stepTR[0].localPosition = new Vector3(0f, 0f, 0f);
				return;
			}
			for (int i = 0; i < 2; i++)
			{
				stepSR[i].enabled = true;
			}
			stepTR[0].localPosition = new Vector3(12f, 0f, 0f);
			return;
		}
		for (int i = 0; i < 2; i++)
		{
			stepSR[i].enabled = false;
		}
	}

	/// <summary>
	/// Shows or hides both the talk panel and its canvas together.
	/// </summary>
	private void OnTalk(bool msgf)
	{
		for (int i = 0; i < 2; i++)
		{
			talkGO[i].SetActive(msgf);
		}
	}

	private void DrawTalk(string msg)
	{
		talkTX.text = msg;
	}

	/// <summary>
	/// Builds the item box help text: the item's name, a note when it cannot be used now, and a
	/// description. Locked items hide their name and show the remaining lock count instead.
	/// </summary>
	private void DrawTalk_ItemManual(Enum.Items itemnum, bool canuse)
	{
		string text = "";
		switch (itemnum)
		{
		case Enum.Items.Dice:
		case Enum.Items.DiceCursed:
			// The dice entry shows the cursed die's remaining count while the seat is ghosted.
			if (plghost[turn] > 0)
			{
				text = "ドクサイコロ　　　　あと" + b_dnum[plghost[turn]] + "個\n１・２しか出ないサイコロ。　使い切るまで残り続ける。";
			}
			else
			{
				text = "ふつうのサイコロ";
			}
			break;
		default:
			// Lock applies to every item except the dice, whatever item is highlighted.
			if (pllock[turn] > 0)
			{
				text = "？？？？？　　　　　あと" + b_dnum[pllock[turn]] + "回分\nロックされていて使えないよ！";
			}
			else
			{
				switch (itemnum)
				{
				case Enum.Items.Dice2:
					text += "ダブルサイコロ　　　";
					break;
				case Enum.Items.Dice3:
					text += "トリプルサイコロ　　";
					break;
				case Enum.Items.Dice4:
					text += "カドラプルサイコロ　";
					break;
				case Enum.Items.Star:
					text += "スターサイコロ　　　";
					break;
				case Enum.Items.Drink3:
					text += "プラス３ドリンク　　";
					break;
				case Enum.Items.Drink6:
					text += "プラス６ドリンク　　";
					break;
				case Enum.Items.Drink9:
					text += "プラス９ドリンク　　";
					break;
				case Enum.Items.Shield:
					text += "即席シールド　　　　";
					break;
				case Enum.Items.Bomb:
					text += "ウツ爆弾　　　　　　";
					break;
				case Enum.Items.Missile:
					text += "ウツミサイル　　　　";
					break;
				case Enum.Items.MissileAll:
					text += "スーパーウツミサイル";
					break;
				case Enum.Items.Ghost:
					text += "ドクヲバケ　　　　　";
					break;
				case Enum.Items.Lock:
					text += "アイテムロッカー　　";
					break;
				case Enum.Items.Box:
					text += "うｐボックス　　　　";
					break;
				}
				// The note is added between the name and the description only when the usability
				// rules failed.
				if (!canuse)
				{
					text += "（今は使えないよ！）";
				}
				switch (itemnum)
				{
				case Enum.Items.Dice2:
					text += "\nサイコロを２個投げる。";
					break;
				case Enum.Items.Dice3:
					text += "\nサイコロを３個投げる。";
					break;
				case Enum.Items.Dice4:
					text += "\nサイコロを４個投げる。";
					break;
				case Enum.Items.Star:
					text += "\n目の回転がスロー＆小さい順なので、目押しできる。";
					break;
				case Enum.Items.Drink3:
					text += "\n出た目より３マス多く進む。";
					break;
				case Enum.Items.Drink6:
					text += "\n出た目より６マス多く進む。";
					break;
				case Enum.Items.Drink9:
					text += "\n出た目より９マス多く進む。";
					break;
				case Enum.Items.Shield:
					text += "\nライバルの攻撃を１回だけ自動で防ぐ。";
					break;
				case Enum.Items.Bomb:
					text += "\n１回休みにする爆弾を、自分の１マス後ろに仕掛ける。";
					break;
				case Enum.Items.Missile:
					text += "\n１つ前のライバルに発射し、１～３回休みにする。";
					break;
				case Enum.Items.MissileAll:
					text += "\n全ライバルを１～５回休みにする。";
					break;
				case Enum.Items.Ghost:
					text += "\n全ライバルのサイコロを、１・２しか出なくする。";
					break;
				case Enum.Items.Lock:
					text += "\n全ライバルを、アイテム使用不可にする。";
					break;
				case Enum.Items.Box:
					text += "\nランダムでライバルから、アイテムを１個奪う。";
					break;
				}
			}
			break;
		}
		DrawTalk(text);
	}

	/// <summary>
	/// Sprite 1 marks a computer seat and sprite 0 a human one.
	/// </summary>
	private void DrawUiPlCom(int pl)
	{
		if (plcom[pl])
		{
			uiplcomSR[pl].sprite = plcomChr[1];
		}
		else
		{
			uiplcomSR[pl].sprite = plcomChr[0];
		}
	}

	/// <summary>
	/// rsrank is 0-based, so the label uses numberChr[rank + 1].
	/// </summary>
	private void DrawUiRank(int pl)
	{
		uirankSR[pl].sprite = numberChr[rsrank[pl] + 1];
	}

	/// <summary>
	/// Finished seats show the goal sprite and no digits. The others show their square number in
	/// three digits.
	/// </summary>
	private void DrawUiStep(int pl)
	{
		if (plstep[pl] >= roadx.Count - 1)
		{
			uispacegoalSR[pl].sprite = spacegoalChr[1];
			for (int i = 0; i < 3; i++)
			{
				uistepSR[pl * 3 + i].sprite = null;
			}
		}
		else
		{
			uispacegoalSR[pl].sprite = spacegoalChr[0];
			for (int j = 0; j < 3; j++)
			{
				// Digit j is floor(plstep / 10^j) % 10: ones, tens, hundreds. For example, 47
				// gives 7, 4 and 0.
				uistepSR[pl * 3 + j].sprite = numberChr[Mathf.FloorToInt(plstep[pl] / Mathf.Pow(10f, j)) % 10];
			}
		}
	}

	/// <summary>
	/// Slot icons are itemChr[(int)item + 1], the same +1 offset the item box uses.
	/// </summary>
	private void DrawUiItem(int pl)
	{
		for (int i = 0; i < 3; i++)
		{
			uiitemSR[pl * 3 + i].sprite = itemChr[(int)plitem[pl, i] + 1];
		}
	}

	private void MoveUiTurn()
	{
		// The marker sits at x = turn - 1.5, so seats 0 to 3 land at -1.5, -0.5, 0.5 and 1.5, and
		// it takes the colour of that seat's rank label.
		uiturnTR.localPosition = new Vector3((float)turn * 1f - 1.5f, 1f, 0f);
		for (int i = 0; i < 2; i++)
		{
			uiturnSR[i].color = uirankSR[turn].color;
		}
	}

	/// <summary>
	/// Counts the frames left or right has been held on the keyboard arrows or any of the four
	/// pads' X axes, and resets to -1 on release.
	/// </summary>
	private void Key_ArrowCount()
	{
		if (Input.GetKey(KeyCode.LeftArrow) || Input.GetAxisRaw("X_1P") < 0f || Input.GetAxisRaw("X_2P") < 0f || Input.GetAxisRaw("X_3P") < 0f || Input.GetAxisRaw("X_4P") < 0f)
		{
			arrowkeytime[0]++;
		}
		else
		{
			arrowkeytime[0] = -1;
		}
		if (Input.GetKey(KeyCode.RightArrow) || Input.GetAxisRaw("X_1P") > 0f || Input.GetAxisRaw("X_2P") > 0f || Input.GetAxisRaw("X_3P") > 0f || Input.GetAxisRaw("X_4P") > 0f)
		{
			arrowkeytime[1]++;
		}
		else
		{
			arrowkeytime[1] = -1;
		}
	}

	/// <summary>
	/// True on the first held frame, then every 4 frames once held past 30. For example, a held key
	/// repeats at frames 0, 32, 36 and so on.
	/// </summary>
	private bool Key_Left()
	{
		return arrowkeytime[0] == 0 || (arrowkeytime[0] > 30 && arrowkeytime[0] % 4 == 0);
	}

	private bool Key_Right()
	{
		return arrowkeytime[1] == 0 || (arrowkeytime[1] > 30 && arrowkeytime[1] % 4 == 0);
	}

	/// <summary>
	/// True on the frame Return, Space or pad buttons 0 to 3 on any of the four pads is pressed.
	/// </summary>
	public static bool Key_Decision()
	{
		return Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Joystick1Button0) || Input.GetKeyDown(KeyCode.Joystick2Button0) || Input.GetKeyDown(KeyCode.Joystick3Button0) || Input.GetKeyDown(KeyCode.Joystick4Button0) || Input.GetKeyDown(KeyCode.Joystick1Button1) || Input.GetKeyDown(KeyCode.Joystick2Button1) || Input.GetKeyDown(KeyCode.Joystick3Button1) || Input.GetKeyDown(KeyCode.Joystick4Button1) || Input.GetKeyDown(KeyCode.Joystick1Button2) || Input.GetKeyDown(KeyCode.Joystick2Button2) || Input.GetKeyDown(KeyCode.Joystick3Button2) || Input.GetKeyDown(KeyCode.Joystick4Button2) || Input.GetKeyDown(KeyCode.Joystick1Button3) || Input.GetKeyDown(KeyCode.Joystick2Button3) || Input.GetKeyDown(KeyCode.Joystick3Button3) || Input.GetKeyDown(KeyCode.Joystick4Button3);
	}

	/// <summary>
	/// True on the frame Right Ctrl or button 4 on any pad is pressed.
	/// </summary>
	private bool Key_Pause()
	{
		return Input.GetKeyDown(KeyCode.RightControl) || Input.GetKeyDown(KeyCode.Joystick1Button4) || Input.GetKeyDown(KeyCode.Joystick2Button4) || Input.GetKeyDown(KeyCode.Joystick3Button4) || Input.GetKeyDown(KeyCode.Joystick4Button4);
	}

	/// <summary>
	/// Held version of Key_Decision, true on every frame those inputs are down. Update uses it for
	/// fast-forward.
	/// </summary>
	private bool Key_Decision_FastLoop()
	{
		return Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.Joystick1Button0) || Input.GetKey(KeyCode.Joystick2Button0) || Input.GetKey(KeyCode.Joystick3Button0) || Input.GetKey(KeyCode.Joystick4Button0) || Input.GetKey(KeyCode.Joystick1Button1) || Input.GetKey(KeyCode.Joystick2Button1) || Input.GetKey(KeyCode.Joystick3Button1) || Input.GetKey(KeyCode.Joystick4Button1) || Input.GetKey(KeyCode.Joystick1Button2) || Input.GetKey(KeyCode.Joystick2Button2) || Input.GetKey(KeyCode.Joystick3Button2) || Input.GetKey(KeyCode.Joystick4Button2) || Input.GetKey(KeyCode.Joystick1Button3) || Input.GetKey(KeyCode.Joystick2Button3) || Input.GetKey(KeyCode.Joystick3Button3) || Input.GetKey(KeyCode.Joystick4Button3);
	}
}
