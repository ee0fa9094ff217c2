// Stand-in for the Unity engine's GameObject: not Unity; only what the game's scripts and the other stand-ins call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isActive = true, isPrefab, keepOnLoad;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)AddRaw(typeof(Transform));
			EngineHost.objects.Add(this);
		}

		public bool activeSelf { get { return isActive; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!isActive || destroyed) return false;
				Transform p = transform.parent;
				return p == null ? !isPrefab : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (isActive == value) return;
			isActive = value;
			EngineHost.SyncTree(this);
		}

		internal Component AddRaw(Type type)
		{
			GameObject previous = Component.owner;
			Component.owner = this;
			try
			{
				Component c = (Component)Activator.CreateInstance(type, true);
				c.gameObject = this;
				components.Add(c);
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) EngineHost.behaviours.Add(mb);
				return c;
			}
			finally { Component.owner = previous; }
		}

		public Component AddComponent(Type componentType)
		{
			// Only the first type of each RequireComponent is added here, while Unity also adds
			// the second and third types it names.
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null)
					AddComponent(r.m_Type0);
			Component c = AddRaw(componentType);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) EngineHost.Sync(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.components)
				if (c is T) list.Add((T)(object)c);
			foreach (Transform child in t.children)
				Collect(child, includeInactive, list);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed)
						received |= EngineHost.Call(mb, methodName, value, true);
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		/// <summary>
		/// The name is compared whole here, so a name with '/' only matches an object with that
		/// exact name, whereas Unity reads '/' as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.objects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}
	}
}
