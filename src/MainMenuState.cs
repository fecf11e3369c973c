/*
 * Sets up the main menu from save data. The delete button appears only when saves exist. Endless
 * mode is greyed out and sends presses to the locked sound until enough levels are completed. A
 * saved endless game is reloaded, with the loading screen left visible. While the confirmation
 * window is open the menu buttons do nothing; yes wipes the saves and reloads this scene, and no
 * closes the window.
 */
using UnityEngine;

public class MainMenuState : MonoBehaviour {
    public const int ENDLESS_UNLOCK_LEVELS = 20;
	/// <summary>
	/// Static, so it survives scene reloads and the authentication in Start runs once per
	/// application run.
	/// </summary>
	public static bool applicationJustLoaded = true;

	public GUISkin guiSkin;

	public AudioClip clickSound;
	public AudioClip lockedSound;

	protected GameObject _loadingScreen;
	protected GameObject _confirmationWindow;

	// Use this for initialization
	void Start ()
	{
		GameObject deleteButton = GameObject.Find("deletebutton");
		if (!RagSaveData.isSaveData()) {
			deleteButton.SetActive(false);
		}

		GameObject gameCenterButton = GameObject.Find("gamecenterbutton");
		gameCenterButton.SetActive(false);

		if (applicationJustLoaded) {
			RagGameCenter.authenticateUser();
			applicationJustLoaded = false;
		}

		_confirmationWindow = GameObject.Find("confirmationwindow");
		_confirmationWindow.SetActive(false);

		_loadingScreen = GameObject.Find("loading");

        // Load endless text
        tk2dTextMesh endlessText = GameObject.Find("endlessbuttontext").GetComponent<tk2dTextMesh>();
        // Shows the best score first; this text is replaced below while endless mode is locked.
        endlessText.text = string.Format("Endless Mode\n(Best Score: {0})", RagSaveData.getHighScore());

        GameObject endlessButton = GameObject.Find("endlessbutton");
        tk2dSprite sprite = endlessButton.GetComponent<tk2dSprite>();
        tk2dButton button = endlessButton.GetComponent<tk2dButton>();
           
        // The completed set is a HashSet, so this counts distinct levels and endless mode opens at
        // 20 of them.
        if (RagSaveData.getCompletedLevels().Count < ENDLESS_UNLOCK_LEVELS) {
            endlessText.text = string.Format("(Complete {0} puzzles to\n unlock endless mode)", ENDLESS_UNLOCK_LEVELS);
            sprite.spriteId = sprite.GetSpriteIdByName("gray-button-normal224");
            button.buttonUpSprite = "gray-button-normal224";
            button.buttonDownSprite = "gray-button-pressed224";
            button.buttonPressedSprite = "gray-button-pressed224";
            button.UpdateSpriteIds();
            // Presses on the greyed button now go to lockedButtonPressed instead of the endless
            // handler.
            button.messageName = "lockedButtonPressed";
        }
        
        endlessText.Commit();

		// The loading screen stays active here, since a saved endless game is being reloaded.
		if (RagSaveData.procGameInProgress()) {
			RagSaveData.reloadProcGame();
		}
		else {
			_loadingScreen.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}

	public void puzzleButtonPressed()
	{
		if (_confirmationWindow.activeInHierarchy) {
			return;
		}
		GlobalAudio.PlayClip(clickSound);
		Application.LoadLevel("LevelSelectScene");
	}

	public void endlessButtonPressed()
	{
		if (_confirmationWindow.activeInHierarchy) {
			return;
		}
		GlobalAudio.PlayClip(clickSound);
		_loadingScreen.SetActive(true);

		PlayState.procMode = true;
		PlayState.currentLevelIndex = 0;
		Application.LoadLevel("PlayScene");
	}

	public void lockedButtonPressed()
	{
		if (_confirmationWindow.activeInHierarchy) {
			return;
		}
		GlobalAudio.PlayClip(lockedSound);
	}

	public void deleteButtonPressed()
	{
		if (_confirmationWindow.activeInHierarchy) {
			return;
		}
		GlobalAudio.PlayClip(clickSound);
		_confirmationWindow.SetActive(true);
	}

	public void yesButtonPressed()
	{
		GlobalAudio.PlayClip(clickSound);
		RagSaveData.deleteSaveData();
		// Reloading the current scene reruns Start against the cleared save data, which resets the
		// delete and endless buttons.
		Application.LoadLevel(Application.loadedLevel);
	}

	public void noButtonPressed()
	{
		GlobalAudio.PlayClip(clickSound);
		_confirmationWindow.SetActive(false);
	}
}
