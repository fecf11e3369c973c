/*
 * Runs one level of a grid puzzle: the player places pieces from a side menu, then the board
 * advances in discrete turns until the level is won or lost. Start finds the scene's UI objects
 * and loads either a fixed level from _levelList or, in endless mode (procMode), a randomly picked
 * procedural level. loadFromLevel clears the previous pieces, lets the Level fill this object
 * through addPiece and menuItems, and builds the grids. Update dispatches on _currentState: paused
 * play rebuilds the current grid as a preview, and running play performs a turn once every piece
 * is ready, then checks the win and loss rules. Pieces read two grids, one for where pieces stand
 * and one for where they are heading, and queue their own removal, which Update applies at the end
 * of the frame. Static fields carry the level index and endless-run progress across scene loads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayState : MonoBehaviour
{
	/// <summary>
	/// Minimum seconds between two turns in RUN_STATE. A turn starts only once this much time has
	/// built up and every piece reports isTurnReady, so turns come at most about 3.3 times a
	/// second.
	/// </summary>
	const float MIN_TURN_TIME = 0.3f;

	/// <summary>
	/// States that Update and the button handlers switch between. POEM, TUTORIAL and CONFIRM
	/// overlay the board while menu items are disabled, LOAD calls _currentLoad each frame, and WIN
	/// and LOSE show the title card.
	/// </summary>
	protected enum GameState
	{
		POEM_STATE,
		TUTORIAL_STATE,
		RUN_STATE,
		PAUSE_STATE,
		BONUS_STATE,
		WIN_STATE,
		SCORE_STATE,
		LOSE_STATE,
		LOAD_STATE,
		CONFIRM_STATE,
	}
	
	// Prefabs
	
	public GameObject trainPrefab;
	public GameObject trackPrefab;
	public GameObject rockPrefab;
	public GameObject explosionPrefab;
	public GameObject damselPrefab;
	public GameObject dynamitePrefab;
	public GameObject bigDynamitePrefab;
	public GameObject carriagePrefab;
	public GameObject moneyPrefab;
	public GameObject boulderPrefab;
	public GameObject lightPrefab;
	public GameObject switchPrefab;
	public GameObject dynamiteCarriagePrefab;
	public GameObject emptyCarriagePrefab;
	public GameObject boulderCarriagePrefab;
	public GameObject villainPrefab;
	public GameObject cactusPrefab;

	// Menu Items
	
	public GameObject trackMenuItem;
	public GameObject bigDynamiteMenuItem;
	public GameObject boulderMenuItem;
	public GameObject carriageMenuItem;
	public GameObject dynamiteCarriageMenuItem;
	public GameObject dynamiteMenuItem;
	public GameObject greenLightMenuItem;
	public GameObject redLightMenuItem;
	public GameObject rockMenuItem;
	public GameObject ropeMenuItem;
	public GameObject switchMenuItem;
	public GameObject emptyCarriageMenuItem;
	public GameObject boulderCarriageMenuItem;
	public GameObject cactusMenuItem;
	
	// Other Stuff
	
	public GameObject poemWindow;
	
	/// <summary>
	/// Loading overlay. It is shown before a level load and hidden again at the end of
	/// loadFromLevel.
	/// </summary>
	protected GameObject _loadingScreen;
	
	protected tk2dButton _playPauseButton;
	protected tk2dButton _resetSkipButton;
	protected tk2dButton _undoButton;
	
	
	/// <summary>
	/// Start always sets this to false, so the 64-pixel button sprite names are the ones used.
	/// </summary>
	protected bool _smallScreen;
	
	/// <summary>
	/// Sprite names swapped onto _playPauseButton: the play sprites while paused and the pause
	/// sprites while running.
	/// </summary>
	protected string _playButtonDownSprite;
	protected string _playButtonUpSprite;
	protected string _pauseButtonDownSprite;
	protected string _pauseButtonUpSprite;

	public GUISkin guiSkin;
	protected GameObject _titleCard;
	protected GameObject _tutorialCard;
	protected GameObject _endlessUnlockedMsg;
	
	protected GameObject _confirmationWindow;
	protected tk2dTextMesh _confimationScoreText;
	protected tk2dTextMesh _confirmationText;
	protected tk2dSprite _yesButtonSprite;
	/// <summary>
	/// Holds "skip" or "menu". yesButtonPressed compares against these exact strings to choose what
	/// confirming does.
	/// </summary>
	protected string _confirmationYesAction;
	/// <summary>
	/// Value of GridPiece.paused when the confirmation window opened. noButtonPressed restores it
	/// together with _lastState.
	/// </summary>
	protected bool _lastPaused;
	
	/// <summary>
	/// When non-null after a level loads, loadFromLevel shows the tutorial card with this as its
	/// sprite name and enters TUTORIAL_STATE.
	/// </summary>
	protected string _tutorialName;
	/// <summary>
	/// When non-null after a level loads, loadFromLevel shows the poem window with this as the act
	/// title and the text returned by Poems.getPoem.
	/// </summary>
	protected string _poemName;
	protected bool _aristocratDamsels;
	/// <summary>
	/// When true, the win and loss checks track VILLAIN pieces instead of DAMSEL pieces. The win
	/// card then uses the question-mark texts and plays no win sound.
	/// </summary>
	protected bool _villainLevel;
	
    public bool smallScreen {get {return _smallScreen;}}
	
	public string tutorialName {get {return _tutorialName;} set {_tutorialName = value;}}
	public string poemName {get {return _poemName;} set {_poemName = value;}}
	public bool aristocratDamsels {get {return _aristocratDamsels;} set {_aristocratDamsels = value;}}
	public bool villainLevel {get {return _villainLevel;} set {_villainLevel = value;}}
	/// <summary>
	/// Used as the endless-mode score: saved into procModeScore and shown as the current or final
	/// score.
	/// </summary>
	public int damselsDefeated {get {return _damselsDefeated;} set {_damselsDefeated = value;}}
	
	protected tk2dTextMesh _moneyText;
	protected tk2dTextMesh _timeText;
	
	protected tk2dTextMesh _levelText;
	protected tk2dTextMesh _endButtonText;
	
	protected Transform _uiBar;
	public float uiBarWidth = 100;
	
	/// <summary>
	/// Set by loadFromLevel and poemDonePressed and cleared at the end of each Update. It keeps the
	/// click that started the level or closed the poem from also dismissing the tutorial card in
	/// that frame.
	/// </summary>
	protected bool _justStartedLevel;

	public GameObject popupText;
	protected AudioSource _audioSource;
	public AudioClip clickSound;
	public AudioClip placeSound;
	public AudioClip winSound;
	public AudioClip loseSound;
	public AudioClip nopeSound;
	public AudioClip[] stageMusicClips;
	
	/// <summary>
	/// Starting value only; loadFromLevel sets the state again for every level.
	/// </summary>
	protected GameState _currentState = GameState.PAUSE_STATE;
	/// <summary>
	/// State to return to when the poem closes, either PAUSE_STATE or TUTORIAL_STATE.
	/// </summary>
	protected GameState _firstState;
	/// <summary>
	/// State in effect before the confirmation window opened, restored by noButtonPressed.
	/// </summary>
	protected GameState _lastState;
	
	protected delegate void beginLoad();
	/// <summary>
	/// Called every frame while in LOAD_STATE. The load it runs ends in loadFromLevel, which leaves
	/// LOAD_STATE, so it normally runs once. The work happens in a later Update than the one that
	/// activated the loading screen.
	/// </summary>
	protected beginLoad _currentLoad;
	
	/// <summary>
	/// In story mode this indexes _levelList. In endless mode it counts the levels played. It is
	/// static, so it survives scene reloads.
	/// </summary>
	public static int currentLevelIndex = 0;
	/// <summary>
	/// Story levels in play order, loaded from "levels/&lt;name&gt;". After the last entry,
	/// winLevel shows "Next Level?" and finishNextLevel switches to FinalScene.
	/// </summary>
	public static string[] _levelList = new string[]{"tutoriallevel-small","reroutelevel-small","level2-small","level3-small","level4-small","level5-small","level6-small","rope2-small","level7-small","level8-small","level9-small","damselcanyon","level10-small","testboulder-small","boulderdiag1","bouldertrap-small","boulderdiag2","debrisclear","carriageloop","carriageblock","carriageintro2","carriageintro-small","boulderdodge-small","dynamitecarriageintro","tntcarriageline1","carriagewall","treasurehunt","carriagechoice","redlighteasyintro","redlightintro1","redlightintro2","testlights-small","switcheasyintro","switchintro","rockslide1","switchtest-small","bruteswitch","buriedtreasure","boulderdynamite-small","redlightexplode-small","tntwraparound","carriagefire-small","switchwait-small","bouldercarriageintro","carriagetrap-small","carriageorder","boulderswitchloop","quarry","villainintro","finallevel"};
	/// <summary>
	/// Endless pools by level index: while currentLevelIndex is below this array's length (11), one
	/// name is picked at random from the pool at that index and loaded from
	/// "proclevels/&lt;name&gt;".
	/// </summary>
	public static string[][] _procLevelList = new string[][]{
		new string[]{ "proclevelnewtest" },
		new string[]{ "proclevelnewtest" },
		new string[]{ "procdynamitedamsels" },
		new string[]{ "procboulders","bouldercarriageproc" },
		new string[]{ "procsimplelights","proccactus1" },
		new string[]{ "proctreasure1","proctreasure2" },
		new string[]{ "procsimplelights","procdynamitedamsels","bouldercarriageproc" },
		new string[]{ "proccarriagewrap","procboulders","proccactus2" },
		new string[]{ "proccactus1","proccarriagewrap","bouldercarriageproc" },
		new string[]{ "proctreasure1","proctreasure2","proctreasure3" },
		new string[]{ "procsimplelights","proccactus1" },
	};
	
	/// <summary>
	/// Pools for endless indices past _procLevelList, chosen by currentLevelIndex modulo 5. For
	/// example, index 11 uses pool 1 and index 12 uses pool 2.
	/// </summary>
	public static string[][] procLevelEndList = new string[][]{
		new string[]{ "procsimplelights","proccactus1","procvillain" },
		new string[]{ "procsimplelights","procdynamitedamsels","bouldercarriageproc" },
		new string[]{ "proccarriagewrap","procboulders","proccactus2" },
		new string[]{ "proccactus1","proccarriagewrap","bouldercarriageproc" },
		new string[]{ "proctreasure1","proctreasure2","proctreasure3" },
	};
	
	/// <summary>
	/// Endless-mode flag read throughout. It changes the level source, the reset/skip button, music
	/// cues and score handling.
	/// </summary>
	public static bool procMode = false;
	/// <summary>
	/// Set before the scene loads to continue a saved endless run. loadProcLevel clears it and
	/// restores the saved procMode* values once.
	/// </summary>
	public static bool resumingProcMode = false;
	
	/// <summary>
	/// Snapshot of the endless run, rewritten by every loadProcLevel call and passed to
	/// RagSaveData.updateProcGame.
	/// </summary>
	public static int procModeMoney = 0;
	public static int procModeLevelIndex = 0;
	public static int procModeScore = 0;
	public static int procModeSeed = 0;
	
	/// <summary>
	/// Stops a new seed and a money reset when index 0 is loaded again by this instance after the
	/// run has started.
	/// </summary>
	protected bool _startedProcGame = false;
	/// <summary>
	/// Whether endless mode was unlocked when the level loaded. winLevel compares it with the
	/// current state so the unlock message appears only on the win that unlocked it.
	/// </summary>
	protected bool _procModeUnlockedAtStart = false;
	
	protected int _damselsDefeated = 0;
	
	/// <summary>
	/// Start sets this to MIN_TURN_TIME, so the first turn after pressing play is not held back by
	/// the minimum interval.
	/// </summary>
	protected float _timeSinceLastTurn = 0;
	
	protected static PlayState _instance = null;
	public static PlayState instance {
		get {
			return _instance;
		}
	}
	
	/// <summary>
	/// Money captured at the end of loadFromLevel. resetLevel restores it so a retry starts with
	/// the same funds.
	/// </summary>
	protected int _startingMoney = 0;
	public int money {
		get {
			return _money;
		}
		set {
			_money = value;
		}
	}
	public int startingMoney {
		get {
			return _startingMoney;
		}
		set {
			_startingMoney = value;
		}
	}
	/// <summary>
	/// Default before any level runs. A fresh endless run also sets it back to 3000.
	/// </summary>
	protected int _money = 3000;
	/// <summary>
	/// Decremented once per performed turn. Reaching zero or below while still running loses with
	/// "Time Out!".
	/// </summary>
	protected int _turnsLeft = 0;
	public int turnsLeft {
		get {
			return _turnsLeft;
		}
		set {
			_turnsLeft = value;
		}
	}
	
	protected Level _currentLevel = null;
	
	protected List<Stoplight> _lights;
	/// <summary>
	/// Set by switchLights during a turn and cleared when the next turn starts. If set after
	/// postTurn, every stoplight in _lights flips its redLight.
	/// </summary>
	protected bool _shouldSwitch = false;

	protected List<Track> _tracks;
	public List<Track> tracks {
		get {
			return _tracks;
		}
	}
	/// <summary>
	/// Calls updateTrack on every registered track. loadFromLevel calls this three times in a row
	/// after preStart.
	/// </summary>
	public void updateTracks() {
		foreach (Track track in _tracks) {
			track.updateTrack();
		}
	}
	
	// This should be an ordered list of touchmenuitems, in inverse order
	protected List<TouchMenuItem> _menuItems;
	public List<TouchMenuItem> menuItems {
		get {
			return _menuItems;
		}
		set {
			_menuItems = value;
		}
	}
	
	/// <summary>
	/// Indexed [x][y]. Each cell lists the pieces whose world position falls in that tile. It is
	/// rebuilt every frame in PAUSE_STATE and RUN_STATE.
	/// </summary>
	protected List<GridPiece>[][] _currentGrid;
	/// <summary>
	/// Indexed [x][y]. Each cell lists the pieces heading into that tile this turn. It is replaced
	/// with empty lists at the start of each turn and filled by performPieceTurn.
	/// </summary>
	protected List<GridPiece>[][] _claimedGrid;
	
	// X coordinate of the bottom-left corner of the grid
	protected float _gridX;
	public float gridX {
		get {
			return _gridX;
		}
		set {
			_gridX = value;
		}
	}
	
	// Y coordinate of the bottom-left corner of the grid
	protected float _gridY;
	public float gridY {
		get {
			return _gridY;
		}
		set {
			_gridY = value;
		}
	}
	
	// Number of tiles wide
	protected int _gridWidth;
	public int gridWidth {
		get {
			return _gridWidth;
		}
		set {
			_gridWidth = value;
		}
	}
	
	// Number of tiles high
	protected int _gridHeight;
	public int gridHeight {
		get {
			return _gridHeight;
		}
		set {
			_gridHeight = value;
		}
	}
	
	// Positions for ui items and items
	
	public float MENU_ITEM_START_Y = 420;
	/// <summary>
	/// Menu items are laid out downward from these values. With the defaults, the first three sit
	/// at y 420, 350 and 280, all at x 48.
	/// </summary>
	public float MENU_ITEM_START_X = 48;
	
	public float MENU_ITEM_SPACING = 70;
	
	// All gridpieces in the game
	protected List<GridPiece> _gridPieces = new List<GridPiece>();
	
	// Adds piece to _gridPieces, also to other pieces list if it's a track or light
	public void addPiece(GridPiece piece) {
		// _tracks and _lights must already exist, which Start ensures before the level is loaded.
		// A piece that is both a track and a light goes into both lists.
		_gridPieces.Add(piece);
		if (piece.hasType(GridPiece.TRACK)) {
			_tracks.Add(piece as Track);
		}
		if (piece.hasType(GridPiece.LIGHT)) {
			_lights.Add(piece as Stoplight);
		}
	}

	/// <summary>
	/// Shows a popup above the given tile for the given duration. On the top row it is placed below
	/// the tile instead. For example, row 2 has its centre at 110, so the text goes at 132; with a
	/// height of 8, row 7's centre is 330, so the text goes at 276. Positions are local to this
	/// transform, which is why the popup is parented to it.
	/// </summary>
	public void addText(string message, Vector2 gridPos, float duration, Color color) {
		GameObject popup = Instantiate(this.popupText) as GameObject;
		popup.transform.parent = transform;
		
		tk2dTextMesh popupMesh = popup.GetComponent<tk2dTextMesh>();
		popupMesh.text = message;
		popupMesh.color = color;
		popupMesh.Commit();
		
        Vector2 popupPos = toActualCoordinates(gridPos);
		float y = popupPos.y + 22;
		if (gridPos.y == gridHeight-1) y = popupPos.y - 22 - 32;
		PopupText popupText = popup.GetComponent<PopupText>();
		popupText.timeVisible = duration;
		
        popup.transform.localPosition = new Vector3(popupPos.x, y, popup.transform.localPosition.z);
	}
	
	/// <summary>
	/// Shorthand for a white popup lasting half a second.
	/// </summary>
	public void addText(string message, Vector2 gridPos) {
		addText(message, gridPos, 0.5f, Color.white);
	}
	
	// Contains a record of the past few things that happened at the end of a turn
	protected Stack<UndoEvent> _undoEventLog = new Stack<UndoEvent>();
	/// <summary>
	/// Events are undone newest first, since undoButtonPressed pops them. The log is emptied on
	/// every play/pause toggle and whenever the level is cleared.
	/// </summary>
	public void addUndoEvent(UndoEvent undoEvent) {
		_undoEventLog.Push(undoEvent);
	}
	
	/// <summary>
	/// Removals wait here until the end of Update, so the piece lists are not changed while a turn
	/// loop is iterating them.
	/// </summary>
	protected List<GridPiece> _piecesToRemove;
	
	/// <summary>
	/// _instance is set first, and all piece and menu lists are created before the level loads,
	/// because loading fills them through addPiece and menuItems.
	/// </summary>
	void Start () {
		_instance = this;
		
		_smallScreen = false;
		
		if (_smallScreen) {
			_playButtonDownSprite = "play-button-pressed192";
			_playButtonUpSprite = "play-button-normal192";
			_pauseButtonDownSprite = "pause-button-pressed192";
			_pauseButtonUpSprite = "pause-button-normal192";
		} else {
			_playButtonDownSprite = "play-button-pressed64";
			_playButtonUpSprite = "play-button-normal64";
			_pauseButtonDownSprite = "pause-button-pressed64";
			_pauseButtonUpSprite = "pause-button-normal64";
		}
		
		_titleCard = GameObject.Find("titlecard");
		_endlessUnlockedMsg = _titleCard.transform.FindChild("endlessunlockedmsg").gameObject;
		_tutorialCard = GameObject.Find("tutorialcard");
		_confirmationWindow = GameObject.Find("confirmationwindow");
		_confirmationText = _confirmationWindow.transform.FindChild("confirmationtext").GetComponent<tk2dTextMesh>();
		_confimationScoreText = _confirmationWindow.transform.FindChild("scoretext").GetComponent<tk2dTextMesh>();
		_yesButtonSprite = _confirmationWindow.transform.FindChild("yesbutton").GetComponent<tk2dSprite>();
		
		_loadingScreen = GameObject.Find("loading");
		_moneyText = GameObject.Find("moneytext").GetComponent<tk2dTextMesh>();
		_timeText = GameObject.Find("timetext").GetComponent<tk2dTextMesh>();
		_levelText = GameObject.Find("leveltext").GetComponent<tk2dTextMesh>();
		_endButtonText = GameObject.Find("endbuttontext").GetComponent<tk2dTextMesh>();
		_uiBar = GameObject.Find("uibar").transform;
		_playPauseButton = GameObject.Find("playbutton").GetComponent<tk2dButton>();
		
		if (procMode) {
			tk2dTextMesh skipText = GameObject.Find("resetbuttontext").GetComponent<tk2dTextMesh>();
			skipText.text = "Skip\n($700)";
			skipText.Commit();
		}
		
		_undoButton = GameObject.Find("undobutton").GetComponent<tk2dButton>();
		
		_audioSource = GetComponent<AudioSource>();
		// Picks the stage music by tens of levels when music is enabled and nothing else is
		// playing. For example, index 23 with 3 clips gives (23/10)%3 = 2.
		if (RagMusicControl.musicActive && !OBJCPlugin.IsMusicPlaying()) {
			int musicIndex = (currentLevelIndex/10)%stageMusicClips.Length;
			_audioSource.clip = stageMusicClips[musicIndex];
			_audioSource.Play();
		}
		_timeSinceLastTurn = MIN_TURN_TIME;
		
		_damselsDefeated = 0;
		
		// The grid's bottom-left corner is this object's world position.
		_gridX = transform.position.x;
		_gridY = transform.position.y;
		
		_gridPieces = new List<GridPiece>();
		_tracks = new List<Track>();
		_lights = new List<Stoplight>();
		_piecesToRemove = new List<GridPiece>();
		_menuItems = new List<TouchMenuItem>();
		if (!procMode) {
			_currentLevel = new Level(String.Format("levels/{0}", _levelList[currentLevelIndex]));
		} else {
			_currentLevel = loadProcLevel();
		}
		loadFromLevel(_currentLevel);
	}
	
	/// <summary>
	/// Handles three cases: resuming a saved run restores its seed, index, money and score; a new
	/// run at index 0 seeds from the clock and resets money and score; any other call keeps the
	/// current values. Each case then saves a snapshot, so a resumed run can restart at this level
	/// with the same seed, money and score.
	/// </summary>
	ProcLevel loadProcLevel() {
		
		if (resumingProcMode) {
			resumingProcMode = false;
			
			_startedProcGame = true;
	
			UnityEngine.Random.seed = procModeSeed;
			
			currentLevelIndex = procModeLevelIndex;
			_money = procModeMoney;
			_damselsDefeated = procModeScore;
		} else if (currentLevelIndex == 0 && !_startedProcGame) {
			UnityEngine.Random.seed = (int) System.DateTime.Now.Ticks;
			_money = 3000;
			_damselsDefeated = 0;
			
			_startedProcGame = true;
		}
		
		procModeSeed = UnityEngine.Random.seed;
		
		UnityEngine.Random.seed = UnityEngine.Random.seed;
		
		procModeLevelIndex = currentLevelIndex;
		procModeMoney = _money;
		procModeScore = _damselsDefeated;
		
		RagSaveData.updateProcGame(procModeMoney, procModeScore, currentLevelIndex, procModeSeed);
		
		string procLevelName;
		// For example, index 3 picks between "procboulders" and "bouldercarriageproc", while index
		// 14 uses procLevelEndList[14%5], which is pool 4.
		if (currentLevelIndex < _procLevelList.Length) {
			procLevelName = Globals.getRandom(_procLevelList[currentLevelIndex]);
		} else {
			procLevelName = Globals.getRandom(procLevelEndList[currentLevelIndex%procLevelEndList.Length]);
		}
		
		return new ProcLevel(String.Format("proclevels/{0}", procLevelName));
	}
	
	// Set up all the UI, when they have yet to be given a position
	void initUI() {
		float itemY = MENU_ITEM_START_Y;
		float itemX = MENU_ITEM_START_X;
		// Items are placed in list order under the UI bar, each one MENU_ITEM_SPACING lower than
		// the one before.
		foreach (TouchMenuItem item in _menuItems) {
			item.transform.parent = _uiBar;
			item.transform.localPosition = new Vector3(itemX, itemY, -0.1f);
			
			itemY -= MENU_ITEM_SPACING;
		}
		
		// Every level starts paused, so the button is reset to the play sprites. The displayed
		// sprite id is also set directly to the up sprite.
		_playPauseButton.buttonUpSprite = _playButtonUpSprite;
		_playPauseButton.buttonDownSprite = _playButtonDownSprite;
		_playPauseButton.buttonPressedSprite = _playButtonDownSprite;
		_playPauseButton.UpdateSpriteIds();

		tk2dSprite s = _playPauseButton.gameObject.GetComponent<tk2dSprite>();
		s.spriteId = s.GetSpriteIdByName(_playPauseButton.buttonUpSprite);
	}
	
	/// <summary>
	/// Runs every frame and refreshes the money, turns and level labels.
	/// </summary>
	void updateUI() {
		_moneyText.text = "$" + _money.ToString();
		_timeText.text = _turnsLeft.ToString();
		
		if (!procMode) {
			_levelText.text = String.Format("Level {0}", currentLevelIndex+1);
		} else {
			_levelText.text = "Endless";
		}
		
		_levelText.Commit();
		_moneyText.Commit();
		_timeText.Commit();
		
		// The undo button appears only while paused with at least one logged event, matching the
		// condition in undoButtonPressed.
		if (_currentState == GameState.PAUSE_STATE && _undoEventLog.Count > 0) {
			if (!_undoButton.gameObject.activeInHierarchy) {
				_undoButton.gameObject.SetActive(true);
			}
		} else {
			_undoButton.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Restores the money captured when the level finished loading and reloads the same Level
	/// object.
	/// </summary>
	private void resetLevel() {
		_money = _startingMoney;
		loadFromLevel(_currentLevel);
	}
	
	/// <summary>
	/// Hides all overlays and destroys every piece and menu item. selectedItem is cleared so no
	/// destroyed item stays selected.
	/// </summary>
	void clearLevel() {
		_titleCard.SetActive(false);
		_confirmationWindow.SetActive(false);
		_tutorialCard.SetActive(false);
		
		foreach (GridPiece piece in _gridPieces) {
			Destroy(piece.gameObject);
		}
		foreach (TouchMenuItem item in _menuItems) {
			Destroy(item.gameObject);
		}
		TouchMenuItem.selectedItem = null;
		
		_gridPieces.Clear();
		_menuItems.Clear();
		_lights.Clear();
		_tracks.Clear();
		_piecesToRemove.Clear();
		
		_undoEventLog.Clear();
	}
	
	void loadFromLevel(Level level) {
		// Steps run in order: clear the old level, let the Level add pieces and menu items, lay
		// out the menu, build both grids, then call preStart on every piece.
		clearLevel();
		level.loadFromLevel(this);
		
		initUI();
		
		constructCurrentGrid();
		constructClaimedGrid();
		
		foreach (GridPiece piece in _gridPieces) {
			piece.preStart();
		}
		updateTracks();
		updateTracks();
		updateTracks();
		
		_loadingScreen.SetActive(false);
		
		// Captured after the Level has set up money, so resetLevel and the skip charge start from
		// this figure.
		_startingMoney = _money;
		_currentState = GameState.PAUSE_STATE;
		GridPiece.paused = true;
		
		// A tutorial holds the board in TUTORIAL_STATE with the menu disabled until a mouse
		// release in a later frame.
		if (_tutorialName != null) {
			tk2dSprite sprite = _tutorialCard.GetComponent<tk2dSprite>();
			sprite.spriteId = sprite.GetSpriteIdByName(_tutorialName);
			
			_tutorialCard.SetActive(true);
			_currentState = GameState.TUTORIAL_STATE;
			
			disableMenuItems();
		}
		
		_justStartedLevel = true;
		
		// A poem overrides the state after the tutorial check. _firstState remembers PAUSE_STATE
		// or TUTORIAL_STATE so poemDonePressed can return to it. The music is paused meanwhile.
		if (_poemName != null) {
			_audioSource.Pause();
			tk2dTextMesh act = poemWindow.transform.FindChild("acttext").GetComponent<tk2dTextMesh>();
			act.text = _poemName;
			act.Commit();
			tk2dTextMesh poem = poemWindow.transform.FindChild("poemtext").GetComponent<tk2dTextMesh>();
			poem.text = Poems.getPoem(_poemName);
			poem.Commit();
			
			poemWindow.SetActive(true);
			
			_firstState = _currentState;
			_currentState = GameState.POEM_STATE;
			
			disableMenuItems();
		}
		
		// In endless mode the music changes every fifth level. For example, index 10 with 3 clips
		// gives (10/5)%3 = 2.
		if (procMode && (currentLevelIndex % 5) == 0) {
			if (RagMusicControl.musicActive && !OBJCPlugin.IsMusicPlaying()) {
				int musicIndex = ((currentLevelIndex)/5)%stageMusicClips.Length;
				_audioSource.clip = stageMusicClips[musicIndex];
				_audioSource.Play();
			}
		}
		
		_procModeUnlockedAtStart = RagSaveData.isEndlessUnlocked();
	}
	
	// ============[ UPDATE ]=============
	void Update()
	{
		// Escape quits the application from any state.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
		
		// Zoom input is handled only while the board is in play, paused or running.
		if (_currentState == GameState.PAUSE_STATE || _currentState == GameState.RUN_STATE) {
			RagInput.maybeUpdateZoom(this);
		}
		
		updateUI();
		
		// Load State
		if (_currentState == GameState.LOAD_STATE) {
			_currentLoad();
		}
		
		// Tutorial State
		if (_currentState == GameState.TUTORIAL_STATE) {
			// _justStartedLevel ignores the release from the same frame that loaded the level or
			// closed the poem.
			if (RagInput.GetMouseUp && !_justStartedLevel) {
				_tutorialCard.SetActive(false);
				
				_currentState = GameState.PAUSE_STATE;
				
				enableMenuItems();
			}
		}
		// Pause State; Preview the turn by updating current grid
		else if (_currentState == GameState.PAUSE_STATE) {
			// Rebuilt every frame so placements made while paused show up in the grid queries.
			constructCurrentGrid();
		}
		// End states; nothing to update
		else if (_currentState == GameState.BONUS_STATE || _currentState == GameState.WIN_STATE || _currentState == GameState.SCORE_STATE || _currentState ==  GameState.LOSE_STATE) {
		}
		// Run State, perhaps begin turn
		else if (_currentState == GameState.RUN_STATE) {
			_timeSinceLastTurn += Time.deltaTime;
			
			constructCurrentGrid();
			
			// A single piece that is not ready, such as one still moving, delays the whole turn.
			bool isReadyForTurn = true;
			foreach (GridPiece piece in _gridPieces) {
				if (!piece.isTurnReady()) {
					isReadyForTurn = false;
				}
			}
			
			if (isReadyForTurn && _timeSinceLastTurn >= MIN_TURN_TIME) {
				// The claimed grid is emptied first so claims from the previous turn cannot block
				// moves in this one.
				constructClaimedGrid();
				_shouldSwitch = false;
				_turnsLeft--;
				_timeSinceLastTurn = 0;
				
				bool hadDamsel = false;
				bool hadMoney = false;
				bool hasDynamitePiece = false;
				bool hasMovingPiece = false;
				foreach (GridPiece piece in _gridPieces) {
					// Clearing turnPerformed lets performPieceTurn run each piece exactly once
					// during this turn.
					piece.turnPerformed = false;
					piece.preTurn();
					if ((!_villainLevel && piece.hasType(GridPiece.DAMSEL)) || (_villainLevel && piece.hasType(GridPiece.VILLAIN))) {
						hadDamsel = true;
					}
					if (piece.hasType(GridPiece.MONEY)) {
						hadMoney = true;
					}
					if (piece.hasType(GridPiece.NO_TRACK) && !piece.hasType(GridPiece.PERMANENT)) {
						hasDynamitePiece = true;
					}
				}
				// performPieceTurn does nothing for a piece already marked turnPerformed, so a
				// piece turned earlier this turn through that method is not turned again.
				for (int i = 0; i < _gridPieces.Count; i++) {
					GridPiece piece = _gridPieces[i];
					performPieceTurn(piece, _claimedGrid);
					// A ROCKET whose next point differs from its position counts as still moving,
					// which stops the bankruptcy check below.
					if (piece.hasType(GridPiece.ROCKET) && piece.nextPoint != piece.gridPos) {
						hasMovingPiece = true;
					}
				}
				
				// performTurnMovement doesn't cascade since it just sets up the travel, so this is safe
				foreach (GridPiece piece in _gridPieces) {
					performTurnMovement(piece);
				}
				// The flags are reset and recounted after postTurn, so the checks below see the
				// board as it is after this turn.
				bool anybodyDied = false;
				hadDamsel = false;
				hadMoney = false;
				hasDynamitePiece = false;
				foreach (GridPiece piece in _gridPieces) {
					piece.postTurn();
					// Check if any damsels/villians are still alive/valid
					if ((!_villainLevel && piece.hasType(GridPiece.DAMSEL)) || (_villainLevel && piece.hasType(GridPiece.VILLAIN))) {
						hadDamsel = true;
						if (!piece.alive) {
							anybodyDied = true;
						}
					}
					// Check if there's any money still valid
					if (piece.hasType(GridPiece.MONEY)) {
						hadMoney = true;
					}
					if (piece.hasType(GridPiece.NO_TRACK) && !piece.hasType(GridPiece.PERMANENT)) {
						hasDynamitePiece = true;
					}
				}
				if (_shouldSwitch) {
					foreach (Stoplight light in _lights) {
						light.redLight = !light.redLight;
					}
				}
				
				// Win
				if (!hadDamsel && !anybodyDied && !hadMoney) {
					winLevel();
				}
				// Lose By Money
				if (hadDamsel && !anybodyDied && !hasDynamitePiece && !hadMoney && !hasMovingPiece) {
					if (!procMode || money < 700) {
						bool canStillWin = false;
						foreach (TouchMenuItem item in _menuItems) {
							if (item.canStillWin()) {
								canStillWin = true;
							}
						}
						if (!canStillWin) {
							loseLevel("Bankrupt!");
						}
					}
				}
				// Lose By Turns Out
				if (_turnsLeft <= 0 && _currentState == GameState.RUN_STATE) {
					loseLevel("Time Out!");
				}				
			}
		}
		
		// Delete things
		foreach (GridPiece piece in _piecesToRemove) {
			if (piece != null) {
				if (piece is Track) {
					_tracks.Remove(piece as Track);
				}
				if (piece is Stoplight) {
					_lights.Remove(piece as Stoplight);
				}
				_gridPieces.Remove(piece);
				Destroy(piece.gameObject);
			}
		}
		_piecesToRemove.Clear();
		
		_justStartedLevel = false;
	}
	
	/// <summary>
	/// Records the level as completed in story mode, fills the title card and enters WIN_STATE with
	/// pieces paused.
	/// </summary>
	public void winLevel() {
		if (!procMode) {
			RagSaveData.addCompletedLevel(currentLevelIndex);
		}
		
		tk2dTextMesh endText = _titleCard.transform.FindChild("wintext").GetComponent<tk2dTextMesh>();
		if (!_villainLevel) {
			endText.text = Globals.getRandom(new string[]{"Dastardly!","Villanous!","Wretched!"});
		} else {
			endText.text = Globals.getRandom(new string[]{"Dastardly?","Villanous?","Wretched?"});
		}
		endText.Commit();
		
		// Shows the endless-unlocked message instead of the win text only if this win changed the
		// unlocked status.
		if (!_procModeUnlockedAtStart && RagSaveData.isEndlessUnlocked()) {
			endText.gameObject.SetActive(false);
			_endlessUnlockedMsg.SetActive(true);
		} else {
			endText.gameObject.SetActive(true);
			_endlessUnlockedMsg.SetActive(false);
		}
		
		_titleCard.SetActive(true);
		_currentState = GameState.WIN_STATE;
		GridPiece.paused = true;
		
		
		
		tk2dTextMesh scoreText = _titleCard.transform.FindChild("scoretext").GetComponent<tk2dTextMesh>();
		if (procMode) {
			// In endless mode the text is raised to y 60 to make room for the score. Story mode
			// uses y 30 and hides the score.
			endText.transform.localPosition = new Vector3(endText.transform.localPosition.x, 60, endText.transform.localPosition.z);
			
			
			scoreText.text = String.Format("Current Score: {0}\nBest Score: {1}", _damselsDefeated, RagSaveData.getHighScore());
			scoreText.Commit();
			scoreText.gameObject.SetActive(true);
		} else {
			endText.transform.localPosition = new Vector3(endText.transform.localPosition.x, 30, endText.transform.localPosition.z);
			scoreText.gameObject.SetActive(false);
		}
		
		// The final story level gets "Next Level?", and its next press leads to FinalScene.
		if (currentLevelIndex < _levelList.Length-1 || procMode) {
			_endButtonText.text = "Next Level";
		} else {
			_endButtonText.text = "Next Level?";
		}
		
		_endButtonText.Commit();
		
		foreach (TouchMenuItem item in _menuItems) {
			item.enabled = false;
		}
		
		if (!_villainLevel) {
			AudioSource.PlayClipAtPoint(winSound, transform.position);
		}
	}
	/// <summary>
	/// Shows the given loss reason and enters LOSE_STATE with pieces paused. In endless mode this
	/// ends the run and saves the final score.
	/// </summary>
	void loseLevel(string loseText) {
		tk2dTextMesh endText = _titleCard.transform.FindChild("wintext").GetComponent<tk2dTextMesh>();
		endText.text = loseText;
		endText.Commit();
		
		_titleCard.SetActive(true);
		_currentState = GameState.LOSE_STATE;
		GridPiece.paused = true;
		
		tk2dTextMesh scoreText = _titleCard.transform.FindChild("scoretext").GetComponent<tk2dTextMesh>();
		if (procMode) {
			endText.transform.localPosition = new Vector3(endText.transform.localPosition.x, 60, endText.transform.localPosition.z);
			
			RagSaveData.finishedProcGame(_damselsDefeated);
			
			scoreText.text = String.Format("Final Score: {0}\nBest Score: {1}", _damselsDefeated, RagSaveData.getHighScore());
			scoreText.Commit();
			scoreText.gameObject.SetActive(true);
		} else {
			endText.transform.localPosition = new Vector3(endText.transform.localPosition.x, 0, endText.transform.localPosition.z);
			scoreText.gameObject.SetActive(false);
		}
		
		if (procMode) {
			_endButtonText.text = "Back to Menu";
		} else {
			_endButtonText.text = "Reset Level";
		}
		_endButtonText.Commit();
		
		foreach (TouchMenuItem item in _menuItems) {
			item.enabled = false;
		}
		
		AudioSource.PlayClipAtPoint(loseSound, transform.position);
	}
	
	void disableMenuItems() {
		foreach (TouchMenuItem item in _menuItems) {
			item.enabled = false;
		}
	}
	
	void enableMenuItems() {
		foreach (TouchMenuItem item in _menuItems) {
			item.enabled = true;
		}
	}
	
	/// <summary>
	/// Endless loads are deferred to LOAD_STATE so they run in a later Update after the loading
	/// screen is activated. Story levels load immediately.
	/// </summary>
	void nextLevel() {
		_loadingScreen.SetActive(true);
		if (procMode) {
			_currentLoad = new beginLoad(finishNextLevel);
			_currentState = GameState.LOAD_STATE;
		} else {
			finishNextLevel();
		}
	}
	
	/// <summary>
	/// Story mode moves to the next entry, or switches to FinalScene after the last one. Endless
	/// mode increments the index, and loadProcLevel saves progress and picks the next level.
	/// </summary>
	void finishNextLevel() {
		if (!procMode) {
			if (currentLevelIndex < _levelList.Length-1) {
				currentLevelIndex++;
				_currentLevel = new Level(String.Format("levels/{0}", _levelList[currentLevelIndex]));
				loadFromLevel(_currentLevel);
			} else {
				Debug.Log("Out of Levels!");
				
				FinalState.returnState = "MainMenuScene";
				Application.LoadLevel("FinalScene");
			}
		} else {
			currentLevelIndex++;
			_currentLevel = loadProcLevel();
			loadFromLevel(_currentLevel);
		}
	}
	
	// Recursively performs this pieces' turn
	public void performPieceTurn(GridPiece piece, List<GridPiece>[][] claimedGrid) {
		if (!piece.turnPerformed) {
			piece.turnPerformed = true;
			piece.performTurn(claimedGrid);
			if (inGrid(piece.nextPoint)) {
				claimedGrid[(int)piece.nextPoint.x][(int)piece.nextPoint.y].Add(piece);
			}
		}
	}
	
	// Sets up the movement after a piece has turned
	// To avoid cascading movements!
	void performTurnMovement(GridPiece piece) {
		// Only pieces whose next point differs from their position start moving, at a fixed speed
		// of 137.5, toward the centre of the target tile.
		if (piece.nextPoint != piece.gridPos) {
			float turnSpeed = 137.5f;
			
			Vector2 newGridPos = toActualCoordinates(piece.nextPoint);
			piece.moveToPoint(newGridPos, turnSpeed);
		}
	}
	
	// Tells the level to switch its lights during the next turn
	public void switchLights() {
		_shouldSwitch = true;
	}
	////
	//// GRID FUNCTIONS
	////
	// Fills the current grid with its gridpieces
	public void constructCurrentGrid() {
		// Allocates fresh arrays on every call. Pieces are placed by their x and y position. For
		// example, x 100 gives floor(100/44) = column 2. Pieces outside the grid are left out.
		_currentGrid = new List<GridPiece>[_gridWidth][];
		for (int i = 0; i < _gridWidth; i++) {
			_currentGrid[i] = new List<GridPiece>[_gridHeight];
			for (int j = 0; j < _gridHeight; j++) {
				_currentGrid[i][j] = new List<GridPiece>();
			}
		}
		
		foreach (GridPiece piece in _gridPieces) {
			Vector2 coord = toGridCoordinates(piece.x, piece.y);
			if (inGrid(coord)) {
				_currentGrid[(int)coord.x][(int)coord.y].Add(piece);
			}
		}
	}
	
	public void addToCurrentGrid(GridPiece piece) {
		// Uses piece.gridPos rather than x and y, and adds the piece only if it is not already
		// there. gridPos must lie inside the grid because it is used as an index directly.
		List<GridPiece> pieceCoord = _currentGrid[(int)piece.gridPos.x][(int)piece.gridPos.y];
		if (!pieceCoord.Contains(piece)) {
			pieceCoord.Add(piece);
		}
	}
	
	// Gets the pieces at the provided point
	public List<GridPiece> currentGridInhabitants(Vector2 point) {
		// Outside the grid a new empty list is returned, so adding to that list does not change
		// any grid cell.
		if (inGrid(point)) {
			return _currentGrid[(int)point.x][(int)point.y];
		} else return new List<GridPiece>();
	}
	
	// Initializes the claimed grid
	public void constructClaimedGrid() {
		// Recreated as empty lists at the start of each turn. performPieceTurn fills it as pieces
		// claim their next tiles.
		_claimedGrid = new List<GridPiece>[_gridWidth][];

		for (int i = 0; i < _gridWidth; i++) {
			_claimedGrid[i] = new List<GridPiece>[_gridHeight];
			for (int j = 0; j < _gridHeight; j++) {
				_claimedGrid[i][j] = new List<GridPiece>();
			}
		}
	}
	
	// Gets the pieces that are heading for the provided point
	public List<GridPiece> claimedGridInhabitants(Vector2 point) {
		if (inGrid(point)) {
			return _claimedGrid[(int)point.x][(int)point.y];
		} else return new List<GridPiece>();	
	}
	
	public bool inGrid(Vector2 point) {
		// Bounds are inclusive at 0 and exclusive at the width and height.
		return point.x >= 0 && point.x < _gridWidth && point.y >= 0 && point.y < _gridHeight;
	}
	
	public Vector2 toGridCoordinates(float x, float y) {
		// Tiles are 44 units square. For example, x 100 maps to column 2, and x -1 maps to -1,
		// which inGrid rejects.
		return new Vector2(
			Mathf.Floor(x / 44f),
			Mathf.Floor(y / 44f)
		);
	}
	
	public Vector2 toActualCoordinates(Vector2 point) {
		// Returns the tile centre. For example, (2,3) becomes (110,154), which toGridCoordinates
		// maps back to (2,3).
		return new Vector2(
			point.x * 44f + 22f,
			point.y * 44f + 22f
		);
	}

	// Tells the level to remove a piece at the end of its update
	public void removeFromGame(GridPiece item) {
		// The piece stays on the board until the end of the current Update, where it is taken out
		// of the lists and destroyed.
		_piecesToRemove.Add(item);
	}
	
	/// <summary>
	/// Restarts the stage music, hides the poem and returns to the state saved in _firstState. Menu
	/// items stay disabled if that state is the tutorial.
	/// </summary>
	public void poemDonePressed() {
		_audioSource.PlayOneShot(clickSound);
		
		if (RagMusicControl.musicActive && !OBJCPlugin.IsMusicPlaying()) {
			int musicIndex = (currentLevelIndex/10)%stageMusicClips.Length;
			_audioSource.clip = stageMusicClips[musicIndex];
			_audioSource.Play();
		}
		
		poemWindow.SetActive(false);
		
		_justStartedLevel = true;
		
		_currentState = _firstState;
		if (_currentState != GameState.TUTORIAL_STATE) {
			enableMenuItems();
		}
	}
	
	/// <summary>
	/// Toggles between PAUSE_STATE and RUN_STATE, swapping the button sprites and GridPiece.paused;
	/// other states only play the click. The undo log is emptied on every toggle, so undo reaches
	/// back only to events logged since the last toggle.
	/// </summary>
	public void playButtonPressed() {
		_audioSource.PlayOneShot(clickSound);
		if (_currentState == GameState.RUN_STATE) {
			_playPauseButton.buttonUpSprite = _playButtonUpSprite;
			_playPauseButton.buttonDownSprite = _playButtonDownSprite;
			_playPauseButton.buttonPressedSprite = _playButtonDownSprite;
			_playPauseButton.UpdateSpriteIds();
			
			_currentState = GameState.PAUSE_STATE;
			GridPiece.paused = true;
			
			_undoEventLog.Clear();
		} else if (_currentState == GameState.PAUSE_STATE) {
			_playPauseButton.buttonUpSprite = _pauseButtonUpSprite;
			_playPauseButton.buttonDownSprite = _pauseButtonDownSprite;
			_playPauseButton.buttonPressedSprite = _pauseButtonDownSprite;
			_playPauseButton.UpdateSpriteIds();
			
			_currentState = GameState.RUN_STATE;
			GridPiece.paused = false;
			
			_undoEventLog.Clear();
		}
	}
	
	public void resetButtonPressed() {
		// Ignored while the poem is showing. In story mode it reloads the level with its starting
		// money.
		if (_currentState == GameState.POEM_STATE) {
			return;
		}
		if (!procMode) {
			_audioSource.PlayOneShot(clickSound);
			resetLevel();
		} else {
			_audioSource.PlayOneShot(clickSound);
			
			// In endless mode it opens the skip confirmation only with at least $700 and outside
			// WIN_STATE and LOSE_STATE. Otherwise only the click plays.
			if (money >= 700 && _currentState != GameState.LOSE_STATE && _currentState != GameState.WIN_STATE) {
				_confimationScoreText.text = String.Format("Current Score: {0}\nBest Score: {1}", _damselsDefeated, RagSaveData.getHighScore());
				_confimationScoreText.Commit();
				
				_confirmationText.text = "Really Skip Level?\n(-$700)";
				_confirmationText.Commit();
				_confirmationYesAction = "skip";
				
				// The current state and pause flag are saved so noButtonPressed can restore them
				// exactly.
				_lastState = _currentState;
				_lastPaused = GridPiece.paused;
				_currentState = GameState.CONFIRM_STATE;
				GridPiece.paused = true;
				
				foreach (TouchMenuItem item in _menuItems) {
					item.enabled = false;
				}
				
				_confirmationWindow.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Runs from LOAD_STATE after yesButtonPressed has already taken the $700, so loadProcLevel
	/// saves the reduced money.
	/// </summary>
	public void finishSkipLevel() {
		currentLevelIndex++;
		_currentLevel = loadProcLevel();
		loadFromLevel(_currentLevel);
	}
	
	public void undoButtonPressed() {
		// Undoes only the newest event, and only while paused.
		if (_currentState == GameState.PAUSE_STATE && _undoEventLog.Count > 0) {
			_audioSource.PlayOneShot(clickSound);
			UndoEvent lastTurn = _undoEventLog.Pop();
			lastTurn.performUndo();
		}
	}
	
	public void menuButtonPressed() {
		if (_currentState == GameState.POEM_STATE) {
			return;
		}
		GlobalAudio.PlayClip(clickSound);
		// Story mode goes straight to level select. An endless run that is already lost records
		// its score and leaves. Any other endless state asks for confirmation first.
		if (!procMode) {
			_loadingScreen.SetActive(true);
			Application.LoadLevel("LevelSelectScene");
		} else {
			if (_currentState == GameState.LOSE_STATE) {
				_loadingScreen.SetActive(true);
				RagSaveData.finishedProcGame(_damselsDefeated);
				Application.LoadLevel("MainMenuScene");
			} else {
				_confimationScoreText.text = String.Format("Current Score: {0}\nBest Score: {1}", _damselsDefeated, RagSaveData.getHighScore());
				_confimationScoreText.Commit();
				
				_confirmationText.text = "Really Quit to Menu?";
				_confirmationText.Commit();
				_confirmationYesAction = "menu";
				
				_lastState = _currentState;
				_lastPaused = GridPiece.paused;
				_currentState = GameState.CONFIRM_STATE;
				GridPiece.paused = true;
				
				foreach (TouchMenuItem item in _menuItems) {
					item.enabled = false;
				}
				
				_confirmationWindow.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Does nothing outside WIN_STATE and LOSE_STATE. A loss reloads the level in story mode and
	/// returns to the main menu in endless mode.
	/// </summary>
	public void endButtonPressed() {
		if (_currentState == GameState.WIN_STATE) {
			_audioSource.PlayOneShot(clickSound);
			nextLevel();
		} else if (_currentState == GameState.LOSE_STATE) {
			_audioSource.PlayOneShot(clickSound);
			if (!procMode) {
				resetLevel();
			} else {
				Application.LoadLevel("MainMenuScene");
			}
		}
	}
	
	public void noButtonPressed() {
		_audioSource.PlayOneShot(clickSound);
		_currentState = _lastState;
		GridPiece.paused = _lastPaused;
		// Menu items are re-enabled only when returning to PAUSE_STATE or RUN_STATE, so they stay
		// disabled under other overlays.
		if (_currentState == GameState.PAUSE_STATE || _currentState == GameState.RUN_STATE) {
			foreach (TouchMenuItem item in _menuItems) {
				item.enabled = true;
			}
		}
		_confirmationWindow.SetActive(false);
	}
	
	public void yesButtonPressed() {
		GlobalAudio.PlayClip(clickSound);
		// "menu" records the endless score and leaves for the main menu. "skip" grays the yes
		// button, charges $700 and queues finishSkipLevel through LOAD_STATE.
		if (_confirmationYesAction == "menu") {
			_loadingScreen.SetActive(true);
			RagSaveData.finishedProcGame(_damselsDefeated);
			Application.LoadLevel("MainMenuScene");
		} else if (_confirmationYesAction == "skip") {
			_yesButtonSprite.spriteId = _yesButtonSprite.GetSpriteIdByName("gray-button-normal64");
			money -= 700;
			_loadingScreen.SetActive(true);
			_currentLoad = new beginLoad(finishSkipLevel);
			_currentState = GameState.LOAD_STATE;
		}
	}
}
