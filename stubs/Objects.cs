/*
 * Stand-in for Unity's object model: objects, named children, components, active state,
 * Instantiate, Destroy (at the end of the frame, after which the object equals null) and
 * SendMessage. Scale and rotation are kept as values; positions add up through the parents.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original)
		{
			if (original is Component) {
				Component c = (Component)original;
				GameObject copy = c.gameObject.clone(null);
				return copy.components[c.gameObject.components.IndexOf(c)];
			}
			// Copies keep the original's name here, where Unity appends "(Clone)". No Awake runs
			// on the copied components, where Unity calls it on active copies.
			return ((GameObject)original).clone(null);
		}

		public static void Destroy(Object obj)
		{
			if (obj != null) Engine.destroyQueue.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : (GameObject)target;
			go.keepOnLoad = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool keepOnLoad;
		internal bool isPrefab;
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.sceneObjects.Add(this);
		}

		GameObject() { }

		internal GameObject clone(Transform parent)
		{
			GameObject copy = new GameObject();
			copy.name = name;
			copy.activeSelf = activeSelf;
			foreach (Component c in components) {
				Component cc = c.copy();
				cc.gameObject = copy;
				copy.components.Add(cc);
			}
			copy.transform = (Transform)copy.components[0];
			copy.transform.children = new List<Transform>();
			copy.transform._parent = parent;
			if (parent != null) parent.children.Add(copy.transform);
			Engine.sceneObjects.Add(copy);
			foreach (Transform child in transform.children) child.gameObject.clone(copy.transform);
			return copy;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			// Awake runs at once, even on an inactive object, where Unity waits until the object
			// first becomes active.
			Engine.invoke(c, "Awake");
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components) {
				if (c is T && !c.destroyed) return c as T;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : class
		{
			if (!activeInHierarchy) return null;
			T found = GetComponent<T>();
			foreach (Transform child in transform.children) {
				if (found != null) break;
				found = child.gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		/// <summary>
		/// Only the flag changes here; Unity also calls OnEnable or OnDisable.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.sceneObjects) {
				if (go.name == name && !go.destroyed && go.activeInHierarchy) return go;
			}
			return null;
		}

		/// <summary>
		/// A message that no MonoBehaviour handles is silently ignored here, where Unity's default
		/// logs an error for the missing receiver.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour) Engine.invoke(c, methodName);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		internal virtual Component copy() { return (Component)MemberwiseClone(); }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal override Component copy()
		{
			MonoBehaviour b = (MonoBehaviour)base.copy();
			b.started = false;
			return b;
		}
	}

	public class Transform : Component
	{
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.Euler(Vector3.zero);

		public Transform parent {
			get { return _parent; }
			set {
				Vector3 world = position;
				if (_parent != null) _parent.children.Remove(this);
				_parent = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		public Transform FindChild(string name)
		{
			foreach (Transform child in children) {
				if (child.gameObject.name == name) return child;
			}
			return null;
		}
	}
}
