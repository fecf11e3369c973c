/*
 * Builds the level grid from saved progress. Start reads the completed set, works out which levels
 * are playable and creates one button for each entry in PlayState._levelList. Locked buttons get
 * lock sprites and send presses to lockedButtonPressed. Playable ones show their 1-based number, a
 * skull once completed, and a handler of their own that sets PlayState and loads PlayScene. The
 * final button appears only after the last level is completed.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSelectState : MonoBehaviour
{
	public GUISkin guiSkin;

	public AudioClip clickSound;
	public AudioClip lockSound;

	public GameObject levelButtonPrefab;

	protected GameObject _loadingScreen;

	protected GameObject _finalButton;

	/// <summary>
	/// Each completed level and the one after it are playable, and levels 4 to 46 also open the one
	/// two ahead; with nothing completed only level 0 is. Example: completed {0, 5} gives {0, 1, 5,
	/// 6, 7}.
	/// </summary>
	protected HashSet<int> getAvailableLevels(HashSet<int> completedLevels)
	{
		HashSet<int> availableLevels = new HashSet<int>();
		if (completedLevels.Count == 0) {
			availableLevels.Add(0);
			return availableLevels;
		}

		foreach (int level in completedLevels) {
			availableLevels.Add(level);
			availableLevels.Add(level+1);
			if (level >= 4 && level < 47) {
				availableLevels.Add(level+2);
			}
		}
		return availableLevels;
	}

	// Use this for initialization
	void Start ()
	{
		_loadingScreen = GameObject.Find("loading");
		_loadingScreen.SetActive(false);

		_finalButton = GameObject.Find("finalbutton");

		HashSet<int> completedLevels = RagSaveData.getCompletedLevels();
		HashSet<int> availableLevels = getAvailableLevels(completedLevels);

		if (!completedLevels.Contains(PlayState._levelList.Length - 1)) {
			_finalButton.SetActive(false);
		}

		// Each button moves 96 units right, and the row wraps 108 units lower once x reaches 992,
		// so x runs 80, 176, ..., 944 and each row holds ten buttons.
		float xPos = 80;
		float yPos = 584;
		for (int i = 0; i < PlayState._levelList.Length; i++) {
			GameObject buttonGO = Instantiate(levelButtonPrefab) as GameObject;
			GameObject skullSprite = buttonGO.transform.FindChild("skullsprite").gameObject;

			buttonGO.transform.position = new Vector3(xPos, yPos, buttonGO.transform.position.z);
			xPos += 96f;
			if (xPos >= 992) {
				xPos = 80;
				yPos -= 108f;
			}

			tk2dSprite buttonSprite = buttonGO.GetComponent<tk2dSprite>();
			tk2dButton button = buttonGO.GetComponent<tk2dButton>();
			tk2dTextMesh textMesh = buttonGO.GetComponentInChildren<tk2dTextMesh>();

			// If an unplayable level (yet)
			if (!availableLevels.Contains(i)) {
				skullSprite.SetActive(false);

				buttonSprite.spriteId = buttonSprite.GetSpriteIdByName("lock-button-normal64");
				button.buttonUpSprite = "lock-button-normal64";
				button.buttonDownSprite = "lock-button-pressed64";
				button.buttonPressedSprite = "lock-button-pressed64";

				textMesh.gameObject.SetActive(false);

				button.targetObject = gameObject;
				button.messageName = "lockedButtonPressed";
			}
			else { // If a playable level
				// If not completed, hide the skull sprite
				if (!completedLevels.Contains(i)) {
					skullSprite.SetActive(false);
					// With no skull shown, the number is recentred on the button.
					textMesh.transform.localPosition = new Vector3(0, 0, textMesh.transform.localPosition.z);
				}

				button.ButtonPressedEvent += makeLevelButton(i);
				textMesh.text = (i+1).ToString();
				textMesh.Commit();
			}
		}
	}

	/// <summary>
	/// Taking the index as a parameter gives each delegate its own copy; capturing the loop
	/// variable directly would leave every button with its final value.
	/// </summary>
	public tk2dButton.ButtonHandlerDelegate makeLevelButton(int i)
	{
		return new tk2dButton.ButtonHandlerDelegate(delegate(tk2dButton source) {
			GlobalAudio.PlayClip(clickSound);

			PlayState.currentLevelIndex = i;
			PlayState.procMode = false;

			_loadingScreen.SetActive(true);
			Application.LoadLevel("PlayScene");
		});
	}

	public void lockedButtonPressed()
	{
		GlobalAudio.PlayClip(lockSound);
	}

	public void finalButtonPressed()
	{
		GlobalAudio.PlayClip(clickSound);
		FinalState.returnState = "LevelSelectScene";
		Application.LoadLevel("FinalScene");
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}

	public void backButtonPressed()
	{
		GlobalAudio.PlayClip(clickSound);
		Application.LoadLevel("MainMenuScene");
	}
}
