/*
 * Stand-in for the Unity engine's player loop (Unity itself is not available here). It keeps the
 * scene's objects, runs Start and Update once a frame, applies Destroy at the end of the frame and
 * swaps scenes there. The host program registers the scenes by name in build order and feeds the
 * input; every sound played and scene loaded is reported through Output.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static Action<string> Output = Console.WriteLine;
		public static float frameStep = 1f / 30f;
		public static bool quit;

		internal static List<GameObject> sceneObjects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		static List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
		internal static string pendingScene;
		internal static int loadedLevel = -1;
		internal static bool mouseHeld, lastMouseHeld;
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static float time;

		public static string loadedLevelName { get { return loadedLevel < 0 ? null : sceneName(loadedLevel); } }

		internal static string sceneName(int index) { return _scenes[index].Key; }

		public static void RegisterScene(string name, Action build)
		{
			_scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static int sceneIndex(string name)
		{
			int i = _scenes.FindIndex(s => s.Key == name);
			if (i < 0) throw new ArgumentException("Scene '" + name + "' is not in the build");
			return i;
		}

		/// <summary>Forgets the scenes and objects, as a new run of the program starts with none.</summary>
		public static void Reset()
		{
			_scenes.Clear();
			sceneObjects.Clear();
			destroyQueue.Clear();
			pendingScene = null;
			loadedLevel = -1;
			quit = false;
			mouseHeld = lastMouseHeld = false;
			keysDown.Clear();
			time = 0;
			Input.mousePosition = Vector3.zero;
			PlayerPrefs.Reload();
		}

		public static void LoadFirstScene()
		{
			pendingScene = _scenes[0].Key;
			swapScene();
		}

		/// <summary>Marks a hierarchy as an asset: it is not in the scene and only copies of it run.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go.isPrefab = true;
			sceneObjects.Remove(go);
			foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
			return go;
		}

		public static void SetMouse(Vector3 screenPosition, bool held)
		{
			Input.mousePosition = screenPosition;
			mouseHeld = held;
		}

		public static void PressKey(KeyCode key)
		{
			keysDown.Add(key);
		}

		public static IEnumerable<GameObject> Objects()
		{
			return sceneObjects.ToArray();
		}

		public static void Frame()
		{
			Time.deltaTime = frameStep;
			time += frameStep;
			Input.mouseDown = mouseHeld && !lastMouseHeld;
			Input.mouseUp = !mouseHeld && lastMouseHeld;
			Input.mouseHeld = mouseHeld;

			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in sceneObjects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
				}
			}
			foreach (MonoBehaviour b in behaviours) {
				if (b.started || !runs(b)) continue;
				b.started = true;
				invoke(b, "Start");
			}
			foreach (MonoBehaviour b in behaviours) {
				if (b.started && runs(b)) invoke(b, "Update");
			}

			lastMouseHeld = mouseHeld;
			keysDown.Clear();
			flushDestroyed();
			if (pendingScene != null) swapScene();
		}

		static bool runs(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		internal static void flushDestroyed()
		{
			while (destroyQueue.Count > 0) {
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (o.destroyed) continue;
				if (o is GameObject) destroyObject((GameObject)o);
				else if (o is Component) {
					Component c = (Component)o;
					invoke(c, "OnDestroy");
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
		}

		static void destroyObject(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Component c in go.components.ToArray()) invoke(c, "OnDestroy");
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform child in go.transform.children.ToArray()) destroyObject(child.gameObject);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			sceneObjects.Remove(go);
		}

		static void swapScene()
		{
			string name = pendingScene;
			pendingScene = null;
			foreach (GameObject go in sceneObjects.ToArray()) {
				if (!go.keepOnLoad && go.transform.parent == null) Object.Destroy(go);
			}
			flushDestroyed();
			loadedLevel = sceneIndex(name);
			Output("scene: " + name);
			_scenes[loadedLevel].Value();
		}

		static Dictionary<KeyValuePair<Type, string>, MethodInfo> _methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal static MethodInfo findMethod(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (!_methods.TryGetValue(key, out m)) {
				for (Type t = type; t != null && m == null; t = t.BaseType) {
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				_methods[key] = m;
			}
			return m;
		}

		internal static bool invoke(Component target, string name)
		{
			MethodInfo m = findMethod(target.GetType(), name);
			if (m == null) return false;
			try {
				m.Invoke(target, null);
			} catch (TargetInvocationException e) {
				// As in the engine, an exception ends only the call it was thrown in, and is logged.
				Exception inner = e.InnerException;
				Output("exception: " + inner.GetType().Name + ": " + inner.Message + " " + inner.StackTrace.Split('\n')[0].Trim());
			}
			return true;
		}
	}
}
