/*
 * The engine's part of a run: starts at the first scene, runs frames at a fixed step, turns one
 * command a line into clicks, mouse presses over grid cells, key presses and waits, and shows the
 * screen as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host
{
	public static void Boot()
	{
		Engine.Reset();
		Scenes.Register();
		Engine.LoadFirstScene();
		// Start runs in the first frame; a scene that it loads starts in the next.
		Wait(2);
	}

	public static void Frame()
	{
		Engine.Frame();
		// Level buttons are copies of one prefab: they are told apart by their level's number.
		int level = 1;
		foreach (GameObject go in Engine.Objects()) {
			if (go.name == "levelbutton") {
				go.name = "level" + level++;
			}
		}
	}

	public static void Wait(int frames)
	{
		for (int i = 0; i < frames && !Engine.quit; i++) Frame();
	}

	/// <summary>Runs one command; false for a line it does not know.</summary>
	public static bool Run(string line)
	{
		string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		int[] numbers = words.Skip(1).Select(w => int.TryParse(w, out int n) ? n : 1).ToArray();
		switch (words[0]) {
			case "click": Click(words[1], words.Length > 2 ? numbers[1] : 1); return true;
			case "tap":
			case "drag": Drag(numbers); return true;
			case "wait": Wait(numbers[0]); return true;
			case "key":
				if (words[1] != "escape") return false;
				Engine.PressKey(KeyCode.Escape);
				Frame();
				return true;
			case "show": Engine.Output(Show()); return true;
		}
		return false;
	}

	/// <summary>The mouse is pressed and released over the Nth active object of that name.</summary>
	public static void Click(string name, int n = 1)
	{
		GameObject target = Engine.Objects().Where(o => o.name == name && o.activeInHierarchy).Skip(n - 1).FirstOrDefault();
		if (target == null) throw new ArgumentException("no active object named " + name);
		target.SendMessage("OnMouseDown");
		target.SendMessage("OnMouseUp");
		Wait(2);
	}

	static Vector3 CellOnScreen(int x, int y)
	{
		return PlayState.instance.transform.position + (Vector3)PlayState.instance.toActualCoordinates(new Vector2(x, y));
	}

	/// <summary>Button 0 goes down over the first cell and is held through each cell in a straight
	/// line to the next given one, then released.</summary>
	public static void Drag(params int[] cells)
	{
		int x = cells[0], y = cells[1];
		Engine.SetMouse(CellOnScreen(x, y), true);
		Frame();
		for (int i = 2; i + 1 < cells.Length; i += 2) {
			while (x != cells[i] || y != cells[i + 1]) {
				if (x != cells[i]) x += Math.Sign(cells[i] - x);
				else y += Math.Sign(cells[i + 1] - y);
				Engine.SetMouse(CellOnScreen(x, y), true);
				Frame();
			}
		}
		Engine.SetMouse(CellOnScreen(x, y), false);
		Frame();
	}

	static IEnumerable<T> Active<T>() where T : Component
	{
		return Engine.Objects().Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null);
	}

	public static string Show()
	{
		StringBuilder s = new StringBuilder("scene: " + Engine.loadedLevelName + "\n");
		foreach (tk2dTextMesh text in Active<tk2dTextMesh>()) {
			if (text.name != "pricetext" && text.name != "number" && text.text != "") {
				s.Append("text " + text.name + ": " + text.text.Replace("\n", " / ") + "\n");
			}
		}
		foreach (string name in new string[] { "tutorialcard", "musicalnote" }) {
			GameObject go = GameObject.Find(name);
			if (go != null) s.Append(name + ": " + go.GetComponent<tk2dSprite>().spriteName + "\n");
		}
		List<string> buttons = new List<string>();
		foreach (tk2dButton button in Active<tk2dButton>()) {
			string sprite = button.GetComponent<tk2dSprite>().spriteName ?? "";
			Transform skull = button.transform.FindChild("skullsprite");
			buttons.Add(button.name + (sprite.Contains("lock") || sprite.Contains("gray") ? "(locked)" : "")
				+ (skull != null && skull.gameObject.activeInHierarchy ? "(done)" : ""));
		}
		if (buttons.Count > 0) s.Append("buttons: " + string.Join(" ", buttons) + "\n");
		if (PlayState.instance != null && Engine.loadedLevelName == "PlayScene") ShowGrid(s);
		return s.ToString().TrimEnd('\n');
	}

	static void ShowGrid(StringBuilder s)
	{
		PlayState play = PlayState.instance;
		char[,] cells = new char[play.gridWidth, play.gridHeight];
		int[,] ranks = new int[play.gridWidth, play.gridHeight];
		foreach (GridPiece piece in Active<GridPiece>()) {
			Vector2 cell = play.toGridCoordinates(piece.x, piece.y);
			if (!play.inGrid(cell)) continue;
			int rank = piece is Track ? 1 : piece is Explosion ? 5 : piece is Train ? 4 : piece is Damsel ? 3 : 2;
			if (rank > ranks[(int)cell.x, (int)cell.y]) {
				ranks[(int)cell.x, (int)cell.y] = rank;
				cells[(int)cell.x, (int)cell.y] = Symbol(piece);
			}
		}
		for (int y = play.gridHeight - 1; y >= 0; y--) {
			s.Append(y.ToString().PadLeft(2) + " ");
			for (int x = 0; x < play.gridWidth; x++) s.Append(ranks[x, y] == 0 ? '.' : cells[x, y]);
			s.Append('\n');
		}
		s.Append("items:");
		foreach (TouchMenuItem item in Active<TouchMenuItem>().OrderByDescending(i => i.transform.localPosition.y)) {
			s.Append(" " + (TouchMenuItem.selectedItem == item ? "*" : "") + item.name + " " + item.transform.FindChild("pricetext").GetComponent<tk2dTextMesh>().text);
		}
		s.Append('\n');
	}

	/// <summary>One character for each kind of piece; the README gives the key.</summary>
	public static char Symbol(GridPiece piece)
	{
		if (piece is Track) return "-|JLF7+"[(int)((Track)piece).orientation];
		if (piece is BoulderCarriage) return ((BoulderCarriage)piece).empty ? 'E' : 'Q';
		if (piece is DynamiteCarriage) return 'K';
		if (piece is Carriage) return 'C';
		if (piece is Train) return 'T';
		if (piece is Villain) return 'V';
		if (piece is Damsel) return ((Damsel)piece).moving ? 'D' : 'd';
		if (piece is Money) return '$';
		if (piece is Rock) return '#';
		if (piece is Boulder) return 'O';
		if (piece is Stoplight) return ((Stoplight)piece).redLight ? 'r' : 'g';
		if (piece is Switch) return 's';
		if (piece is Dynamite) return 'x';
		if (piece is BigDynamite) return 'X';
		if (piece is Cactus) return 'Y';
		return '*';
	}
}
