/*
 * Stand-ins for the 2D Toolkit (tk2d) sprite library, which is paid and not available here. Sprite
 * names get ids from one registry and the art is a blank placeholder; a button press comes from
 * the host as OnMouseDown and OnMouseUp, and sends messageName to targetObject and raises
 * ButtonPressedEvent.
 */
using System.Collections.Generic;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	static List<string> _names = new List<string>();

	public int spriteId = -1;
	public Vector3 scale = Vector3.one;

	public int GetSpriteIdByName(string name)
	{
		int id = _names.IndexOf(name);
		if (id < 0) {
			id = _names.Count;
			_names.Add(name);
		}
		return id;
	}

	/// <summary>The name that GetSpriteIdByName gave the current id, for the host to show.</summary>
	public string spriteName { get { return spriteId >= 0 && spriteId < _names.Count ? _names[spriteId] : null; } }
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public string clipName;
	bool _paused;

	public bool Paused { get { return _paused; } }
	public void Play(string name) { clipName = name; _paused = false; }
	public void Pause() { _paused = true; }
	public void Resume() { _paused = false; }
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public TextAnchor anchor = TextAnchor.MiddleCenter;

	public void Commit() { }
}

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);
	public event ButtonHandlerDelegate ButtonPressedEvent;

	public GameObject targetObject;
	public string messageName = "";
	public string buttonUpSprite = "button_up";
	public string buttonDownSprite = "button_down";
	public string buttonPressedSprite = "button_up";

	void Start()
	{
		UpdateSpriteIds();
	}

	public void UpdateSpriteIds()
	{
		showSprite(buttonUpSprite);
	}

	void OnMouseDown()
	{
		showSprite(buttonPressedSprite);
	}

	void showSprite(string name)
	{
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		if (sprite != null) sprite.spriteId = sprite.GetSpriteIdByName(name);
	}

	void OnMouseUp()
	{
		UpdateSpriteIds();
		if (targetObject != null && messageName != "") targetObject.SendMessage(messageName);
		if (ButtonPressedEvent != null) ButtonPressedEvent(this);
	}
}

public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera inst;
	public Camera mainCamera;

	void Awake()
	{
		inst = this;
		mainCamera = GetComponent<Camera>();
	}
}
