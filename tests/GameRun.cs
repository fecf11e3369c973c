/*
 * Starts the game as a new run of the example program does (fresh static state, the first scene),
 * with saved progress of its own, and plays commands through the example's host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameRun
{
	public readonly List<string> output = new List<string>();
	readonly string _prefs = Path.GetTempFileName();
	readonly Action _setup;

	/// <summary>Saved progress is given as key=value pairs.</summary>
	public GameRun(params string[] prefs) : this(null, prefs) { }

	/// <summary>setup changes the game's static state before each start.</summary>
	public GameRun(Action setup, params string[] prefs)
	{
		_setup = setup;
		List<string> lines = new List<string>();
		foreach (string pref in prefs) lines.Add(pref.Replace('=', '\t'));
		File.WriteAllLines(_prefs, lines);
		Restart();
	}

	// The game's static fields as a new process starts with them.
	static readonly Dictionary<FieldInfo, object> _fresh = new Dictionary<FieldInfo, object>();

	static GameRun()
	{
		foreach (Type type in typeof(PlayState).Assembly.GetTypes()) {
			if (type.ContainsGenericParameters) continue;
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!f.IsLiteral && !f.IsInitOnly) _fresh[f] = f.GetValue(null);
			}
		}
	}

	public void Restart()
	{
		foreach (KeyValuePair<FieldInfo, object> field in _fresh) field.Key.SetValue(null, field.Value);
		if (_setup != null) _setup();
		PlayerPrefs.path = _prefs;
		Engine.Output = output.Add;
		Host.Boot();
	}

	public GameRun Do(string commands)
	{
		foreach (string line in commands.Split('\n')) Assert.True(Host.Run(line), line);
		Assert.DoesNotContain(output, l => l.StartsWith("exception: "));
		return this;
	}

	public string Show() { return Host.Show(); }

	/// <summary>Opens a level of the tests' own (data/levels) as the only puzzle level.</summary>
	public GameRun Level(string name)
	{
		PlayState._levelList = new string[] { name };
		return Do("click puzzlebutton\nclick level1");
	}

	public string[] Buttons()
	{
		return Show().Split('\n').First(l => l.StartsWith("buttons: ")).Substring(9).Split(' ');
	}

	/// <summary>The grid's rows, top row first, without their numbers.</summary>
	public string[] Grid()
	{
		return Show().Split('\n').Where(l => l.Length > 3 && char.IsDigit(l[1]) && l[2] == ' ').Select(l => l.Substring(3)).ToArray();
	}

	public static string Data(string path) { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", path)); }

	/// <summary>Saved progress with the first count levels completed.</summary>
	public static string Completed(int count) { return "completedLevels=" + string.Join(",", Enumerable.Range(0, count)); }

	public string Pref(string key) { return PlayerPrefs.GetString(key, null); }
}
