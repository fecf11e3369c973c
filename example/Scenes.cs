/*
 * The engine's part of the four scenes, built in code in their build order: each holds the
 * objects, children, components, prefabs, clips and sound sources that the game's scripts look up,
 * and its buttons send the handler names that the scripts define. The art is blank.
 */
using UnityEngine;

/// <summary>
/// Each method below builds one scene from nothing when Engine loads it. The position of a scene in
/// Register is its build index, and LoadFirstScene loads index 0, so the main menu must stay first.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("MainMenuScene", MainMenu);
		Engine.RegisterScene("LevelSelectScene", LevelSelect);
		Engine.RegisterScene("PlayScene", Play);
		Engine.RegisterScene("FinalScene", Final);
	}

	/// <summary>
	/// A new GameObject adds itself to the engine's live scene objects, so everything built here
	/// runs unless MakePrefab takes it out. Setting the parent keeps the child's world position,
	/// which is the origin; the parents used here all stay at the origin, so local positions stay
	/// zero.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// Host.Show reads spriteName from the tk2dSprite of the tutorial card, the musical note and
	/// every active button, so these objects need one.
	/// </summary>
	static GameObject Sprite(string name, Transform parent = null)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<tk2dSprite>();
		return go;
	}

	/// <summary>
	/// Host.Show lists every active text with a non-empty text, except those named pricetext or
	/// number, so an empty default keeps a text out of the listing until a script fills it.
	/// </summary>
	static GameObject Text(string name, Transform parent = null, string text = "")
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<tk2dTextMesh>().text = text;
		return go;
	}

	/// <summary>
	/// Built on Sprite because Host.Show calls GetComponent&lt;tk2dSprite&gt;() on every active
	/// tk2dButton and would throw on a button without one.
	/// </summary>
	static GameObject Button(string name, GameObject target, string message, Transform parent = null)
	{
		GameObject go = Sprite(name, parent);
		tk2dButton button = go.AddComponent<tk2dButton>();
		button.targetObject = target;
		button.messageName = message;
		return go;
	}

	static AudioClip Clip(string name) { return new AudioClip(name, 1f); }

	/// <summary>
	/// With no object given, the source gets a new object named after its clip, so
	/// Sound("trainsound") yields an object and a clip both called trainsound. With an object
	/// given, the source goes on that object.
	/// </summary>
	static AudioSource Sound(string name, GameObject go = null)
	{
		AudioSource source = (go ?? Obj(name)).AddComponent<AudioSource>();
		source.clip = Clip(name);
		return source;
	}

	static void MainMenu()
	{
		GameObject global = Obj("globalaudio");
		global.AddComponent<GlobalAudio>();
		global.AddComponent<AudioSource>();

		GameObject menu = Obj("mainmenu");
		MainMenuState state = menu.AddComponent<MainMenuState>();
		state.clickSound = Clip("click");
		state.lockedSound = Clip("locked");

		Button("puzzlebutton", menu, "puzzleButtonPressed");
		// The text is a child of the button because Button returns the object whose transform is
		// passed as the parent.
		Text("endlessbuttontext", Button("endlessbutton", menu, "endlessButtonPressed").transform);
		Button("deletebutton", menu, "deleteButtonPressed");
		Sprite("gamecenterbutton").AddComponent<RagGameCenterButton>();
		Sprite("musicalnote").AddComponent<RagMusicControl>();
		// The yes and no buttons are children, so deactivating the window also takes them out of
		// activeInHierarchy, and Host then neither clicks nor lists them.
		GameObject confirm = Obj("confirmationwindow");
		Button("yesbutton", menu, "yesButtonPressed", confirm.transform);
		Button("nobutton", menu, "noButtonPressed", confirm.transform);
		Obj("loading");
	}

	static void LevelSelect()
	{
		GameObject select = Obj("levelselect");
		LevelSelectState state = select.AddComponent<LevelSelectState>();
		state.clickSound = Clip("click");
		state.lockSound = Clip("locked");

		// No target and no message: this is only the template. Its copies keep the name
		// levelbutton, which Host.Frame renames to level1, level2 and so on in scene order.
		GameObject levelButton = Button("levelbutton", null, "");
		// Host.Show marks a level button "(done)" while this child is active. It skips the number
		// text by name.
		Sprite("skullsprite", levelButton.transform);
		Text("number", levelButton.transform);
		// MakePrefab removes the button and both children from the scene, so only the copies run
		// and show.
		state.levelButtonPrefab = Engine.MakePrefab(levelButton);

		Button("backbutton", select, "backButtonPressed");
		Button("finalbutton", select, "finalButtonPressed");
		Obj("loading");
	}

	/// <summary>
	/// The name is prefixed piece-. An animated piece gets tk2dAnimatedSprite in place of
	/// tk2dSprite. The piece component is added after the sprite, and AddComponent runs its Awake
	/// at once.
	/// </summary>
	static GameObject Piece<T>(string name, bool animated = false) where T : GridPiece, new()
	{
		GameObject go = Obj("piece-" + name);
		if (animated) go.AddComponent<tk2dAnimatedSprite>();
		else go.AddComponent<tk2dSprite>();
		go.AddComponent<T>();
		return Engine.MakePrefab(go);
	}

	/// <summary>
	/// Damsel and villain each get their own skull prefab and a ropes child sprite.
	/// </summary>
	static GameObject Person<T>(string name) where T : Damsel, new()
	{
		GameObject go = Obj("piece-" + name);
		go.AddComponent<tk2dSprite>();
		go.AddComponent<T>().skullPrefab = Skull();
		Sprite("ropes", go.transform);
		return Engine.MakePrefab(go);
	}

	// The skull is an effect that goes away by itself.
	static GameObject Skull()
	{
		GameObject skull = Sprite("skull");
		skull.AddComponent<PopupText>().timeVisible = 1f;
		return Engine.MakePrefab(skull);
	}

	/// <summary>
	/// Only the track and rope items take a sound: track gets the hammer clip and any other name
	/// gets scream. Host.ShowGrid reads each active item's pricetext child, so every item needs
	/// one.
	/// </summary>
	static GameObject Item<T>(string name, bool sound = false) where T : TouchMenuItem, new()
	{
		GameObject go = Sprite(name);
		go.AddComponent<T>();
		if (sound) Sound(name == "track" ? "hammer" : "scream", go);
		Sprite("overlay", go.transform);
		Sprite("innerframe", go.transform);
		Text("pricetext", go.transform);
		return Engine.MakePrefab(go);
	}

	static void Play()
	{
		GameObject camera = Obj("camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<tk2dCamera>();

		foreach (string name in new string[] { "trainsound", "explosionsound", "screamsound", "malescreamsound",
				"laughsound", "cursessound", "moneysound", "squishsound", "placesound", "bouldersound",
				"boulderattachsound", "attachsound", "firesound", "nopesound" }) {
			Sound(name);
		}

		GameObject go = Obj("playstate");
		// Host.CellOnScreen adds this position to the grid-to-screen offset, so the mouse
		// positions Host sends follow this offset.
		go.transform.position = new Vector3(100, 0, 0);
		go.AddComponent<AudioSource>();
		PlayState play = go.AddComponent<PlayState>();
		play.clickSound = Clip("click");
		play.placeSound = Clip("place");
		play.winSound = Clip("win");
		play.loseSound = Clip("lose");
		play.nopeSound = Clip("nope");
		play.stageMusicClips = new AudioClip[] { Clip("music1"), Clip("music2"), Clip("music3"), Clip("music4"), Clip("music5") };

		play.trainPrefab = Piece<Train>("train", true);
		play.trackPrefab = Piece<Track>("track");
		// The field is set on the prefab's component, and the member-wise copy carries it into
		// every placed track.
		play.trackPrefab.GetComponent<Track>().overlayPrefab = Engine.MakePrefab(Sprite("trackoverlay"));
		play.rockPrefab = Piece<Rock>("rock");
		play.explosionPrefab = Piece<Explosion>("explosion");
		play.damselPrefab = Person<Damsel>("damsel");
		play.villainPrefab = Person<Villain>("villain");
		play.dynamitePrefab = Piece<Dynamite>("dynamite");
		// A piece's type bits are set from its prefab, so every copy of this prefab has the
		// DYNAMITE bit, which is the same bit as NO_TRACK.
		play.dynamitePrefab.GetComponent<Dynamite>()._type = GridPiece.TYPES.DYNAMITE;
		play.bigDynamitePrefab = Piece<BigDynamite>("bigdynamite");
		play.carriagePrefab = Piece<Carriage>("carriage");
		play.dynamiteCarriagePrefab = Piece<DynamiteCarriage>("tntcarriage");
		// Both carriage prefabs use BoulderCarriage. Host.Symbol tells them apart only by the
		// empty flag, showing E or Q.
		play.emptyCarriagePrefab = Piece<BoulderCarriage>("emptycarriage");
		play.boulderCarriagePrefab = Piece<BoulderCarriage>("bouldercarriage");
		play.moneyPrefab = Piece<Money>("money");
		play.boulderPrefab = Piece<Boulder>("boulder", true);
		play.lightPrefab = Piece<Stoplight>("light");
		play.switchPrefab = Piece<Switch>("switch");
		play.cactusPrefab = Piece<Cactus>("cactus");

		play.trackMenuItem = Item<ContinuousTrackMenuItem>("track", true);
		play.bigDynamiteMenuItem = Item<BigDynamiteMenuItem>("bigdynamite");
		play.boulderMenuItem = Item<BoulderMenuItem>("boulder");
		play.carriageMenuItem = Item<CarriageMenuItem>("carriage");
		play.dynamiteCarriageMenuItem = Item<DynamiteCarriageMenuItem>("tntcarriage");
		play.dynamiteMenuItem = Item<DynamiteMenuItem>("dynamite");
		play.greenLightMenuItem = Item<GreenLightMenuItem>("greenlight");
		play.redLightMenuItem = Item<RedLightMenuItem>("redlight");
		play.rockMenuItem = Item<RockMenuItem>("rock");
		play.ropeMenuItem = Item<RopeMenuItem>("rope", true);
		play.switchMenuItem = Item<SwitchMenuItem>("switch");
		play.emptyCarriageMenuItem = Item<EmptyCarriageMenuItem>("emptycarriage");
		play.boulderCarriageMenuItem = Item<BoulderCarriageMenuItem>("bouldercarriage");
		play.cactusMenuItem = Item<CactusMenuItem>("cactus");

		GameObject popup = Text("popuptext");
		popup.AddComponent<PopupText>();
		play.popupText = Engine.MakePrefab(popup);

		play.poemWindow = Obj("poemwindow");
		Text("acttext", play.poemWindow.transform);
		Text("poemtext", play.poemWindow.transform);
		Button("poemdonebutton", go, "poemDonePressed", play.poemWindow.transform);
		// The window is inactive, so its children are inactive in the hierarchy too. Engine does
		// not run them and Host does not list them until a script activates the window.
		play.poemWindow.SetActive(false);

		GameObject title = Obj("titlecard");
		// The message text is already set but stays hidden from Show while the object is inactive.
		Text("endlessunlockedmsg", title.transform, "Endless Mode Unlocked!").SetActive(false);
		Text("wintext", title.transform);
		Text("scoretext", title.transform);
		Text("endbuttontext", Button("endbutton", go, "endButtonPressed", title.transform).transform);
		// Top-level, so that GameObject.Find in Host.Show can find it and print its sprite name.
		Sprite("tutorialcard");
		GameObject confirm = Obj("confirmationwindow");
		Text("confirmationtext", confirm.transform);
		// This scene has a second scoretext under titlecard. Show lists both, and GameObject.Find
		// returns whichever active one comes first in the scene list.
		Text("scoretext", confirm.transform);
		Button("yesbutton", go, "yesButtonPressed", confirm.transform);
		Button("nobutton", go, "noButtonPressed", confirm.transform);
		Obj("loading");

		Text("moneytext");
		Text("timetext");
		Text("leveltext");
		Obj("uibar");
		Button("playbutton", go, "playButtonPressed");
		Text("resetbuttontext", Button("resetbutton", go, "resetButtonPressed").transform, "Reset");
		Button("undobutton", go, "undoButtonPressed");
		Button("menubutton", go, "menuButtonPressed");
	}

	static void Final()
	{
		GameObject go = Obj("finalstate");
		go.AddComponent<FinalState>().clickSound = Clip("click");
		Text("poemtext");
		Button("returnbutton", go, "returnButtonPressed");
	}
}
