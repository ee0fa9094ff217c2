// Stand-in for the Unity engine's player loop (scenes, frames, life cycle, coroutines, Invoke, Destroy): not Unity; the host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour mb, string name, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static string dataFolder;
		internal static int suspend;
		internal static bool quitCancelled;

		public static bool HasQuit { get; private set; }
		public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static string DataFolder
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				string folder = dataFolder ?? (string.IsNullOrEmpty(env) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NorvitiaGame") : env);
				Directory.CreateDirectory(folder);
				return folder;
			}
			set { dataFolder = value; }
		}

		public static GameObject[] AllGameObjects
		{
			get { return objects.FindAll(g => !g.destroyed && !g.transform.root.gameObject.isPrefab).ToArray(); }
		}

		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isPrefab = true;
			return go;
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
				throw new ArgumentException("No scene registered as " + name);
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.isPrefab && !go.keepOnLoad)
					DestroyNow(go);
			Application.loadedLevelName = name;
			suspend++;
			try { build(); }
			finally { suspend--; }
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null)
					SyncTree(go);
		}

		internal static AsyncOperation LoadLater(string name)
		{
			AsyncOperation op = new AsyncOperation();
			pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		public static void Step(float deltaTime)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			// Advanced by the step's own delta rather than read from a clock, unlike Unity, where
			// it follows real time.
			Time.realtimeSinceStartup += deltaTime;
			while (pendingLoads.Count > 0)
			{
				KeyValuePair<string, AsyncOperation> load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadScene(load.Key);
				load.Value.isDone = true;
			}
			MonoBehaviour[] all = behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
				if (mb.live && !mb.started)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			// Step sends no FixedUpdate, unlike Unity's loop, which calls it on the fixed time
			// step.
			Send(all, "Update");
			for (int i = 0; i < invokes.Count; i++)
				if (invokes[i].due <= Time.time)
				{
					var call = invokes[i];
					invokes.RemoveAt(i--);
					if (!call.mb.destroyed && !Call(call.mb, call.name))
						Debug.LogError("Trying to Invoke method: " + call.mb.GetType().Name + "." + call.name + " couldn't be called.");
				}
			RunCoroutines(false);
			Send(behaviours.ToArray(), "LateUpdate");
			GUILayout.BeginPass();
			// OnGUI is sent once per step here, unlike Unity, which can call it several times a
			// frame, once per GUI event such as layout, repaint or input.
			Send(behaviours.ToArray(), "OnGUI");
			RunCoroutines(true);
			while (toDestroy.Count > 0)
			{
				Object[] list = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in list)
					DestroyNow(o);
			}
			Input.EndFrame();
		}

		static void Send(MonoBehaviour[] list, string message)
		{
			foreach (MonoBehaviour mb in list)
				if (mb.live && mb.started)
					Call(mb, message);
		}

		static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy)
					Call(mb, message, arg, arg != null);
		}

		public static void Pause() { Broadcast("OnApplicationPause", true); }
		public static void Resume() { Broadcast("OnApplicationPause", false); }

		public static void Quit()
		{
			quitCancelled = false;
			Broadcast("OnApplicationQuit", null);
			if (!quitCancelled)
				HasQuit = true;
		}

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.isPrefab)
					DestroyNow(go);
			coroutines.Clear();
			invokes.Clear();
			toDestroy.Clear();
			pendingLoads.Clear();
			Time.frameCount = 0;
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f;
			Time.timeScale = 1f;
			Input.Clear();
			PlayerPrefs.prefs = null;
			Application.OpenedURLs.Clear();
			Application.ExternalCalls.Clear();
			HasQuit = false;
			Application.loadedLevelName = "";
		}

		// Life cycle: Awake once when first active, OnEnable/OnDisable as the behaviour goes live or not.
		internal static void Sync(MonoBehaviour mb)
		{
			if (suspend > 0 || mb.destroyed) return;
			bool active = mb.gameObject.activeInHierarchy;
			if (active && !mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
				if (mb.destroyed) return;
				active = mb.gameObject.activeInHierarchy;
			}
			bool live = active && mb.isEnabled;
			if (live != mb.live)
			{
				mb.live = live;
				Call(mb, live ? "OnEnable" : "OnDisable");
			}
			if (!active)
				StopCoroutines(mb, null);
		}

		internal static void SyncTree(GameObject go)
		{
			if (suspend > 0) return;
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
				Sync(mb);
		}

		internal static void DestroyLater(Object o)
		{
			if (!ReferenceEquals(o, null) && !toDestroy.Contains(o))
				toDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed; destroy the game object instead.");
				return;
			}
			GameObject go = o as GameObject;
			Component[] parts = go != null ? go.GetComponentsInChildren<Component>(true) : o is Component ? new[] { (Component)o } : new Component[0];
			foreach (Component c in parts)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.live)
				{
					mb.live = false;
					Call(mb, "OnDisable");
				}
			}
			foreach (Component c in parts)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken && !mb.destroyed)
					Call(mb, "OnDestroy");
			}
			if (go != null)
			{
				go.transform.Detach();
				foreach (Component c in parts)
					c.gameObject.destroyed = true;
				objects.RemoveAll(g => g.destroyed);
			}
			foreach (Component c in parts)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			behaviours.RemoveAll(b => b.destroyed);
			o.destroyed = true;
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name, parameters), out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters) { found = m; break; }
			methods[(type, name, parameters)] = found;
			return found;
		}

		internal static object Run(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// Calls a message by name whatever its visibility; false when the behaviour has no such method.
		internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
		{
			Type t = mb.GetType();
			MethodInfo m = arg != null ? FindMethod(t, name, 1) : null;
			m = m ?? FindMethod(t, name, 0) ?? (hasArg ? FindMethod(t, name, 1) : null);
			if (m == null) return false;
			IEnumerator routine = Run(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null) as IEnumerator;
			if (routine != null)
				StartCoroutine(mb, routine, name);
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = mb, name = name };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb, string name)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == mb && (name == null || c.name == name))
					c.done = true;
		}

		// Runs a coroutine to its next yield; a yielded IEnumerator runs nested at once.
		static void Advance(Coroutine c)
		{
			while (c.stack.Count > 0 && !c.done)
			{
				IEnumerator e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex)
				{
					Debug.LogException(ex);
					break;
				}
				if (!more) { c.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				c.wait = y;
				c.frame = Time.frameCount;
				if (y is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
			c.done = true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.owner.destroyed) { c.done = true; continue; }
				object w = c.wait;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || Time.frameCount <= c.frame) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= c.until;
				else if (w is Coroutine) ready = ((Coroutine)w).done;
				else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
				else ready = true;
				if (ready) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void AddInvoke(MonoBehaviour mb, string name, float delay)
		{
			invokes.Add((mb, name, Time.time + delay));
		}
	}
}
