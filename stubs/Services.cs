/*
 * Stand-ins for Unity's Application, Resources, PlayerPrefs, audio and camera. There is no sound
 * device: a played sound is reported as a line. Resources are the text files under the Resources
 * folder beside the program; PlayerPrefs live in one file, named by the PLAYERPREFS environment
 * variable or by PlayerPrefs.path, else playerprefs.txt in the user's home folder.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer in this stub, unlike Unity, which reports the platform that is
		/// actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }

		public static void LoadLevel(string name)
		{
			// A name that is not registered throws ArgumentException here, where Unity logs an
			// error and loads nothing.
			Engine.sceneIndex(name);
			Engine.pendingScene = name;
		}

		public static void LoadLevel(int index)
		{
			Engine.pendingScene = Engine.sceneName(index);
		}

		public static void Quit() { Engine.quit = true; }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>
		/// The type argument is ignored: the first file with that name and any extension comes back
		/// as a TextAsset, unlike Unity, which returns only an asset of the requested type.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(root, Path.GetDirectoryName(path));
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*")) {
				TextAsset asset = new TextAsset();
				asset.name = Path.GetFileNameWithoutExtension(file);
				asset.text = File.ReadAllText(file);
				return asset;
			}
			return null;
		}
	}

	public static class PlayerPrefs
	{
		public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "playerprefs.txt");
		static Dictionary<string, string> _values;

		static Dictionary<string, string> values {
			get {
				if (_values == null) {
					_values = new Dictionary<string, string>();
					if (File.Exists(path)) {
						foreach (string line in File.ReadAllLines(path)) {
							int tab = line.IndexOf('\t');
							if (tab > 0) _values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
					}
				}
				return _values;
			}
		}

		/// <summary>Drops what is held in memory, so the next read comes from the file.</summary>
		internal static void Reload() { _values = null; }

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue)
		{
			int i;
			return int.TryParse(GetString(key, null), out i) ? i : defaultValue;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void SetInt(string key, int value) { values[key] = value.ToString(); }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in values) lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(path, lines);
		}
	}

	public class AudioClip : Object
	{
		public float length = 1f;

		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		bool _playing;
		float _startTime;

		public bool isPlaying {
			get { return _playing && (loop || clip == null || Time.time - _startTime < clip.length); }
		}

		public void Play()
		{
			_playing = true;
			_startTime = Time.time;
			Engine.Output("sound: " + (clip != null ? clip.name : name));
		}

		public void Stop() { _playing = false; }
		public void Pause() { _playing = false; }

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) Engine.Output("sound: " + clip.name);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			if (clip != null) Engine.Output("sound: " + clip.name);
		}
	}

	/// <summary>One screen pixel is one world unit.</summary>
	public class Camera : Behaviour
	{
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}
}
