// Stand-in for the Unity player loop: not Unity's code. It holds the scene's objects, runs frames
// (queued network events, Start and Update, coroutines, Invoke, tweens, delayed Destroy,
// LoadLevel), and gives the start (stubs/Player) and the tests the player's hands: click, type,
// set, call and a printout of the screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly List<Assembly> assemblies = new List<Assembly>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static string pendingLevel;
		internal static int networkBusy;

		internal class Invocation { public MonoBehaviour target; public string method; public float at; }

		/// <summary>The level loaded last (the scene script is "scene" + this name).</summary>
		public static string Level { get; private set; }
		/// <summary>The loaded level's scene script.</summary>
		public static MonoBehaviour SceneScript { get; private set; }

		/// <summary>Starts a fresh engine whose scene scripts come from these assemblies.</summary>
		public static void Boot(params Assembly[] gameAssemblies)
		{
			foreach (GameObject go in objects.ToList()) DestroyNow(go);
			objects.Clear(); coroutines.Clear(); invokes.Clear(); behaviours.Clear(); destroys.Clear();
			while (posted.TryDequeue(out _)) { }
			Interlocked.Exchange(ref networkBusy, 0);
			assemblies.Clear();
			assemblies.Add(typeof(EngineHost).Assembly);
			assemblies.AddRange(gameAssemblies);
			types.Clear();
			pendingLevel = null; Level = null; SceneScript = null;
			Time.Reset();
			PlayerPrefs.Load();
			UITweener.current = null;
			UIProgressBar.current = null;
		}

		/// <summary>True while an HTTP request or a socket message is on its way.</summary>
		public static bool NetworkBusy { get { return Volatile.Read(ref networkBusy) > 0 || !posted.IsEmpty; } }

		/// <summary>count messages on the network got their answer (a negative count: were sent).</summary>
		internal static void NetworkDone(int count) { Interlocked.Add(ref networkBusy, -count); }

		/// <summary>Runs an action on the frame loop (for network threads).</summary>
		internal static void Post(Action action) { posted.Enqueue(action); }

		/// <summary>One frame of deltaTime seconds.</summary>
		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			while (posted.TryDequeue(out Action action)) Guard(action);
			StartPending();
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (Live(mb) && mb.started && mb.enabled && mb.gameObject.activeInHierarchy) SendMessage(mb, "Update");
			foreach (GameObject go in objects.ToList())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToList())
						if (!(c is Behaviour b) || b.enabled) Guard(c.EngineUpdate);
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done || (!ReferenceEquals(c.owner.gameObject, null) && c.owner.gameObject.destroyed)) { coroutines.Remove(c); continue; }
				if (c.Ready()) { c.Step(); if (c.done) coroutines.Remove(c); }
			}
			foreach (Invocation i in invokes.ToList())
			{
				if (i.at > Time.time) continue;
				invokes.Remove(i);
				if (Live(i.target)) Guard(() => i.target.Message(i.method)?.Invoke(i.target, null));
			}
			foreach (KeyValuePair<Object, float> d in destroys.ToList())
				if (d.Value <= Time.time) { destroys.Remove(d); DestroyNow(d.Key); }
			if (pendingLevel != null) OpenLevel();
		}

		/// <summary>
		/// Runs frames until the condition holds or timeout seconds of real time pass. Each frame
		/// is deltaTime seconds of game time; 0 runs in real time, as the start does.
		/// </summary>
		public static bool RunUntil(Func<bool> condition, float deltaTime = 0.02f, double timeout = 30)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(timeout), last = DateTime.UtcNow;
			while (!condition())
			{
				if (DateTime.UtcNow > end) return false;
				if (deltaTime <= 0f || NetworkBusy) Thread.Sleep(deltaTime <= 0f ? 10 : 1);
				DateTime now = DateTime.UtcNow;
				Frame(deltaTime <= 0f ? (float)(now - last).TotalSeconds : deltaTime);
				last = now;
			}
			return true;
		}

		/// <summary>Runs frames until no level is waiting to load and nothing is on the network.</summary>
		public static bool RunUntilIdle(float deltaTime = 0.02f, double timeout = 30)
		{
			int quiet = 0;
			return RunUntil(() => { quiet = NetworkBusy || pendingLevel != null ? 0 : quiet + 1; return quiet > 3; }, deltaTime, timeout);
		}

		/// <summary>Runs frames for seconds of game time.</summary>
		public static void Wait(float seconds, float deltaTime = 0.02f)
		{
			float end = Time.time + seconds;
			RunUntil(() => Time.time >= end, deltaTime, seconds + 30);
		}

		internal static void LoadLevel(string name) { pendingLevel = name; }

		static void OpenLevel()
		{
			string name = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in objects.ToList())
				if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			Level = name;
			Type script = FindType("scene" + name);
			if (script == null) { Debug.Log("No scene script for level " + name); SceneScript = null; return; }
			GameObject scene = new GameObject("scene" + name);
			MonoBehaviour mb = (MonoBehaviour)Activator.CreateInstance(script);
			// The scene file wired these in the editor: public GameObject fields left empty.
			foreach (FieldInfo f in script.GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (f.FieldType == typeof(GameObject) && f.GetValue(mb) == null) f.SetValue(mb, GameObject.Find(f.Name));
			SceneScript = mb;
			scene.Attach(mb);
		}

		internal static void Added(MonoBehaviour mb)
		{
			behaviours.Add(mb);
			SendMessage(mb, "Awake");
		}

		static void StartPending()
		{
			for (int round = 0; round < 10; round++)
			{
				List<MonoBehaviour> pending = behaviours.Where(mb => Live(mb) && !mb.started && mb.gameObject.activeInHierarchy).ToList();
				if (pending.Count == 0) return;
				foreach (MonoBehaviour mb in pending)
				{
					mb.started = true;
					object result = SendMessage(mb, "Start");
					if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
				}
			}
		}

		static bool Live(MonoBehaviour mb) { return mb != null && !mb.destroyed && mb.gameObject != null && !mb.gameObject.destroyed; }

		static object SendMessage(MonoBehaviour mb, string message)
		{
			MethodInfo m = mb.Message(message);
			if (m == null) return null;
			object result = null;
			Guard(() => result = m.Invoke(mb, null));
			return result;
		}

		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
		}

		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in assemblies)
				foreach (Type t in a.GetTypes())
					if (t.Name == name && typeof(Component).IsAssignableFrom(t)) found = t;
			types[name] = found;
			return found;
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj == null) return;
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				if (go.destroyed) return;
				foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				go.destroyed = true;
				foreach (Component c in go.components) { c.destroyed = true; c.EngineDestroy(); }
				go.transform.parent = null;
				objects.Remove(go);
				behaviours.RemoveAll(mb => mb.gameObject == go);
			}
			else if (obj is Component c && !c.destroyed)
			{
				c.destroyed = true;
				c.EngineDestroy();
				c.gameObject?.components.Remove(c);
				if (c is MonoBehaviour mb) behaviours.Remove(mb);
			}
		}

		// ---- Finding objects by path -------------------------------------------------------

		/// <summary>
		/// The object at path: "a/b" is a b whose parent is named a. Siblings sharing a name can be
		/// told apart with an index as the screen prints them ("uiRow[2]", counting from 1).
		/// </summary>
		internal static GameObject Lookup(string path, bool create)
		{
			string[] parts = path.Split('/');
			foreach (GameObject go in objects)
				if (!go.destroyed && Matches(go.transform, parts, parts.Length - 1)) return go;
			if (!create) return null;
			if (parts.Length == 1) return new GameObject(Plain(parts[0]));
			return Child(Lookup(string.Join("/", parts, 0, parts.Length - 1), true).transform, Plain(parts[parts.Length - 1]));
		}

		/// <summary>
		/// Makes the named child the scene held under parent. An object of that name looked up
		/// before by its name alone, and so made at the root, was this one: it moves under parent.
		/// </summary>
		internal static GameObject Child(Transform parent, string name)
		{
			GameObject go = objects.FirstOrDefault(o => !o.destroyed && o.name == name && o.transform.parent == null
				&& o.transform != parent.root && o != SceneScript?.gameObject) ?? new GameObject(name);
			go.transform.parent = parent;
			return go;
		}

		static bool Matches(Transform t, string[] parts, int i)
		{
			if (t == null) return false;
			string part = parts[i];
			if (t.name != Plain(part)) return false;
			if (part.EndsWith("]") && IndexOf(t) != int.Parse(part.Substring(part.LastIndexOf('[') + 1).TrimEnd(']'))) return false;
			return i == 0 || Matches(t.parent, parts, i - 1);
		}

		static string Plain(string part)
		{
			int bracket = part.LastIndexOf('[');
			return part.EndsWith("]") && bracket > 0 ? part.Substring(0, bracket) : part;
		}

		static IEnumerable<Transform> Siblings(Transform t)
		{
			return t.parent != null ? t.parent.children : objects.Where(o => o.transform.parent == null).Select(o => o.transform);
		}

		static int IndexOf(Transform t)
		{
			return Siblings(t).Where(s => s.name == t.name).ToList().IndexOf(t) + 1;
		}

		/// <summary>The object's path as the screen prints it.</summary>
		public static string PathOf(GameObject go)
		{
			string part = go.name;
			if (Siblings(go.transform).Count(s => s.name == go.name) > 1) part += "[" + IndexOf(go.transform) + "]";
			return go.transform.parent == null ? part : PathOf(go.transform.parent.gameObject) + "/" + part;
		}

		// ---- The player's hands --------------------------------------------------------------

		/// <summary>Loads a level (at the end of the next frame).</summary>
		public static void Load(string level) { Application.LoadLevel(level); }

		/// <summary>The object at path, or null (nothing is made).</summary>
		public static GameObject Get(string path) { return Lookup(path, false); }

		/// <summary>Clicks the object at path as NGUI does: press, release, click. A disabled button ignores it.</summary>
		public static string Click(string path)
		{
			GameObject go = Get(path);
			if (go == null) return "no object " + path;
			UIButton button = go.components.OfType<UIButton>().FirstOrDefault();
			if (button != null && !button.isEnabled) return path + " is disabled";
			UIEventListener listener = go.components.OfType<UIEventListener>().FirstOrDefault();
			if (listener == null) return path + " does nothing";
			Guard(() => listener.onPress?.Invoke(go, true));
			Guard(() => listener.onPress?.Invoke(go, false));
			Guard(() => listener.onClick?.Invoke(go));
			return null;
		}

		/// <summary>
		/// Types text into the input at path (the scene holds it even before the game reads it).
		/// A label (an object holding one, or not named "txt...") takes the text instead: it
		/// stands for text the scene file held.
		/// </summary>
		public static string TypeText(string path, string text)
		{
			GameObject go = GameObject.Find(path);
			bool label = go.components.Any(c => c is UILabel) || (!go.components.Any(c => c is UIInput) && !go.name.StartsWith("txt"));
			if (label) go.GetComponent<UILabel>().text = text;
			else go.GetComponent<UIInput>().value = text;
			return null;
		}

		/// <summary>Sets the slider, progress bar or toggle at path, which runs its onChange.</summary>
		public static string Set(string path, string value)
		{
			GameObject go = Get(path);
			if (go == null) return "no object " + path;
			UIToggle toggle = go.components.OfType<UIToggle>().FirstOrDefault();
			if (toggle != null) { Guard(() => toggle.value = bool.Parse(value)); return null; }
			UIProgressBar bar = go.components.OfType<UIProgressBar>().FirstOrDefault() ?? go.GetComponent<UISlider>();
			Guard(() => bar.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
			return null;
		}

		/// <summary>Calls a public method of the scene script (a button the scene file wired).</summary>
		public static string Call(string method)
		{
			MethodInfo m = SceneScript?.GetType().GetMethod(method, Type.EmptyTypes);
			if (m == null) return "no method " + method;
			object result = null;
			Guard(() => result = m.Invoke(SceneScript, null));
			if (result is System.Collections.IEnumerator routine) SceneScript.StartCoroutine(routine);
			return null;
		}

		/// <summary>
		/// The screen: the level, then each label and input holding text, each sprite showing a
		/// picture, and each button, slider and toggle, with its path; "(hidden)" marks what is
		/// inactive or at alpha 0.
		/// </summary>
		public static string Screen()
		{
			StringBuilder sb = new StringBuilder("== " + Level + "\n");
			foreach (GameObject go in objects.ToList())
			{
				if (go.destroyed) continue;
				string shown = Visible(go) ? "" : " (hidden)";
				foreach (Component c in go.components)
				{
					string what = Describe(c);
					if (what != null) sb.Append(PathOf(go)).Append(' ').Append(what).Append(shown).Append('\n');
				}
				if (!go.components.Any(c => c is UIButton) && go.components.Any(c => c is UIEventListener l && (l.onClick != null || l.onPress != null)))
					sb.Append(PathOf(go)).Append(" [button]").Append(shown).Append('\n');
			}
			return sb.ToString();
		}

		static string Describe(Component c)
		{
			switch (c)
			{
				case UILabel l: return string.IsNullOrEmpty(l.text) ? null : "\"" + l.text + "\"";
				case UIInput i: return string.IsNullOrEmpty(i.value) ? null : "[input] \"" + i.value + "\"";
				case UISprite s: return string.IsNullOrEmpty(s.spriteName) ? null : "[sprite " + s.spriteName + "]";
				case UIButton b: return b.isEnabled ? "[button]" : "[button disabled]";
				case UIProgressBar p: return "[" + (p is UISlider ? "slider " : "bar ") + p.value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + "]";
				case UIToggle t: return "[toggle " + (t.value ? "on" : "off") + "]";
				default: return null;
			}
		}

		/// <summary>Active, and neither it nor a parent at alpha 0.</summary>
		public static bool Visible(GameObject go)
		{
			if (!go.activeInHierarchy) return false;
			for (Transform t = go.transform; t != null; t = t.parent)
				foreach (UIRect r in t.gameObject.components.OfType<UIRect>())
					if (r.alpha <= 0f) return false;
			return true;
		}
	}
}
