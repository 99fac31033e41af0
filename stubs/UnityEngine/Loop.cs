// Stand-in for the Unity engine (UnityEngine): the frame loop, messages, coroutines, Time, Application, Resources, PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
namespace UnityEngine
{
	/// <summary>Host-facing driver of the stand-in: frames, level builders, assets, reset.</summary>
	public static class EngineLoop
	{
		public static Dictionary<int, Action> levelBuilders = new Dictionary<int, Action>();
		public static Dictionary<int, string> levelNames = new Dictionary<int, string>();
		public static List<Exception> exceptions = new List<Exception>();
		internal static List<GameObject> objs = new List<GameObject>();
		internal static List<Component> comps = new List<Component>();
		internal static List<Coroutine> cos = new List<Coroutine>();
		internal static List<Inv> invs = new List<Inv>();
		internal static List<(Object o, double t)> dq = new List<(Object, double)>();
		internal static int frame, deferred, asset, level = -1;
		internal static AsyncOperation lop;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Dictionary<(Type, string, bool), (MethodInfo, int)> mc = new Dictionary<(Type, string, bool), (MethodInfo, int)>();
		static MethodInfo mw = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		public static void Reset()
		{
			foreach (var g in objs.ToArray()) if (g.transform.p is null) Kill(g);
			objs.Clear(); comps.Clear(); cos.Clear(); invs.Clear(); dq.Clear(); exceptions.Clear(); Physics.pairs.Clear(); Resources.reg.Clear(); Input.Clear();
			level = -1; lop = null; deferred = asset = frame = Time.frameCount = 0; Time.t = 0; Time.realtimeSinceStartup = Time.deltaTime = 0; Time.timeScale = 1;
			Application.loadedLevel = 0; PlayerPrefs.d = null;
		}

		public static void BuildAssets(Action build) { asset++; try { build(); } finally { asset--; } }

		public static void Run(float seconds, float dt = 0.02f) { for (int i = Math.Max(1, (int)Math.Ceiling(seconds / dt - 1e-4)); i > 0; i--) Step(dt); }

		public static void Step(float dt)
		{
			// realtimeSinceStartup advances by the unscaled dt, not by wall-clock time as in
			// Unity.
			Time.frameCount = ++frame; Time.deltaTime = dt * Time.timeScale; Time.t += Time.deltaTime; Time.realtimeSinceStartup += dt;
			Input.Frame();
			foreach (var b in MBs()) if (b.on && !b.started && !b.dead) { b.started = true; b.Call("Start"); }
			Each("Update");
			foreach (var i in invs.ToArray())
				if (i.t <= Time.t + 1e-6 && invs.Contains(i))
				{
					if (i.r > 0) i.t += i.r; else invs.Remove(i);
					if (!i.o.dead && !i.o.Call(i.n)) Debug.LogError("Trying to Invoke method: " + i.n + " couldn't be called.");
				}
			invs.RemoveAll(i => i.o.dead);
			Cos(false);
			foreach (var c in comps.ToArray()) if (!c.dead) { (c as NavMeshAgent)?.Tick(); (c as Animator)?.Tick(); }
			Each("LateUpdate");
			// Trigger callbacks come after LateUpdate, where Unity sends them in the physics step
			// before Update; FixedUpdate is never sent.
			Physics.Triggers();
			Cos(true);
			for (int k; (k = dq.FindIndex(d => d.t <= Time.t + 1e-6)) >= 0;) { var o = dq[k].o; dq.RemoveAt(k); Kill(o); }
			if (level >= 0) LoadNow();
		}

		static MonoBehaviour[] MBs() => comps.OfType<MonoBehaviour>().ToArray();
		static void Each(string n) { foreach (var b in MBs()) if (b.on && b.started && !b.dead && !dq.Exists(d => (d.o == b || d.o == b.gameObject) && d.t <= Time.t + 1e-6)) b.Call(n); } // destroyed this frame: no more updates

		internal static AsyncOperation Load(int i) { level = i; return lop = new AsyncOperation(); }

		static void LoadNow()
		{
			int i = level; var op = lop; level = -1; lop = null;
			foreach (var g in objs.ToArray()) if (g.transform.p is null && !g.ddol) Kill(g);
			Application.loadedLevel = i;
			deferred++;
			try { if (levelBuilders.TryGetValue(i, out var b)) b(); else Debug.LogError("Level " + i + " has no builder"); }
			finally { deferred--; }
			foreach (var c in MBs()) c.Sync();
			foreach (var g in objs.ToArray()) if (!g.dead) g.Send("OnLevelWasLoaded", i);
			if (op != null) { op.isDone = true; op.progress = 1; }
		}

		internal static void Err(Exception x) { exceptions.Add(x); Debug.LogError(x); }

		internal static (MethodInfo m, int n) Find(Type t, string n, bool has)
		{
			if (mc.TryGetValue((t, n, has), out var r)) return r;
			for (var k = t; k != null && k != typeof(MonoBehaviour) && r.Item1 == null; k = k.BaseType)
				foreach (var m in k.GetMethods(All))
				{
					int c = m.GetParameters().Length;
					if (m.Name == n && c <= 1 && !m.IsGenericMethodDefinition && (r.Item1 == null || c == (has ? 1 : 0))) r = (m, c);
				}
			return mc[(t, n, has)] = r;
		}

		internal static void Adv(Coroutine c)
		{
			while (!c.done)
			{
				var e = c.s.Peek(); bool m;
				try { m = e.MoveNext(); } catch (Exception x) { Err(x); c.done = true; return; }
				if (c.done) return;
				if (!m) { c.s.Pop(); c.done = c.s.Count == 0; continue; }
				var y = e.Current;
				if (y is IEnumerator n) { c.s.Push(n); continue; }
				c.w = y; c.f = frame;
				if (y is WaitForSeconds ws) c.u = Time.t + ws.s;
				return;
			}
		}

		static bool Ready(Coroutine c, bool eof) => c.w is WaitForEndOfFrame ? eof : !eof && c.f < frame
			&& (c.w is WaitForSeconds ? Time.t + 1e-6 >= c.u : c.w is Coroutine k ? k.done : c.w is AsyncOperation a ? a.isDone : true);

		static void Cos(bool eof)
		{
			foreach (var c in cos.ToArray())
				if (!c.done)
				{
					if (c.o.dead || !c.o.go.activeInHierarchy) c.done = true;
					else if (Ready(c, eof)) Adv(c);
				}
			cos.RemoveAll(c => c.done);
		}

		internal static void Kill(Object o)
		{
			if (o is null || o.dead) return;
			if (o is GameObject g)
			{
				var l = new List<GameObject>(); g.Tree(l);
				var bs = l.SelectMany(x => x.cs).OfType<MonoBehaviour>().ToArray();
				foreach (var b in bs) if (b.on) { b.on = false; b.Call("OnDisable"); }
				foreach (var b in bs) if (b.awoken && !b.dead) b.Call("OnDestroy");
				foreach (var x in l) { x.dead = true; foreach (var c in x.cs) c.dead = true; }
				g.transform.p?.ch.Remove(g.transform);
				objs.RemoveAll(x => x.dead); comps.RemoveAll(c => c.dead);
			}
			else if (o is Component c)
			{
				// Silently ignored; Unity logs that a Transform cannot be destroyed.
				if (c is Transform) return;
				if (c is MonoBehaviour b) { if (b.on) { b.on = false; b.Call("OnDisable"); } if (b.awoken) b.Call("OnDestroy"); }
				c.dead = true; c.go.cs.Remove(c); comps.Remove(c);
			}
			else o.dead = true;
		}

		internal static Object Clone(Object o, Vector3? p, Quaternion r)
		{
			if (o == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var g = o as GameObject ?? (o as Component)?.go;
			if (g is null) { var k = o.Copy(); k.Cloned(); k.name = o.name + "(Clone)"; return k; }
			var m = new Dictionary<Object, Object>();
			var n = Dup(g, null, m);
			n.name += "(Clone)";
			n.transform.lp = p ?? g.transform.position;
			n.transform.lr = p == null ? g.transform.rotation : r;
			foreach (var v in m.Values) if (v is Component k && !(k is Transform)) Fields(k, k.GetType(), m, 0);
			if (deferred == 0) n.Sync();
			return m[o];
		}

		static GameObject Dup(GameObject s, Transform par, Dictionary<Object, Object> m)
		{
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, self = s.self };
			Transform t = g.transform, st = s.transform;
			m[s] = g; m[st] = t;
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
			if (par is not null) { t.p = par; par.ch.Add(t); }
			foreach (var c in s.cs) if (!(c is Transform)) { var k = (Component)c.Copy(); k.Cloned(); g.Add(k); m[c] = k; }
			foreach (var x in st.ch) Dup(x.go, t, m);
			return g;
		}

		// Unity copies serialized data: references into the copied hierarchy are remapped, arrays/lists and
		// [Serializable] classes are copied, unserializable collections and delegates start fresh.
		static void Fields(object k, Type t, Dictionary<Object, Object> m, int d)
		{
			object fresh = null; bool made = false;
			for (var y = t; y != null && y.Namespace != "UnityEngine"; y = y.BaseType)
				foreach (var f in y.GetFields(All))
				{
					var v = f.GetValue(k);
					if (v == null || f.FieldType.IsValueType) continue;
					object n;
					if (v is Delegate || !(v is Array || v is IList || v is string) && (f.FieldType.Namespace ?? "").StartsWith("System"))
					{
						if (!made) { made = true; try { fresh = Activator.CreateInstance(t, true); } catch { } }
						n = fresh == null ? v : f.GetValue(fresh);
					}
					else n = Map(v, m, d);
					if (!ReferenceEquals(n, v)) f.SetValue(k, n);
				}
		}

		static object Map(object v, Dictionary<Object, Object> m, int d)
		{
			if (v is Object o) return m.TryGetValue(o, out var r) ? r : o;
			if (v is Array a && a.Rank == 1) { var n = (Array)a.Clone(); for (int i = 0; i < n.Length; i++) n.SetValue(Map(n.GetValue(i), m, d), i); return n; }
			var t = v?.GetType();
			if (v is IList l && t.IsGenericType) { var n = (IList)Activator.CreateInstance(t); foreach (var x in l) n.Add(Map(x, m, d)); return n; }
			if (d < 8 && t != null && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")) { var c = mw.Invoke(v, null); Fields(c, t, m, d + 1); return c; }
			return v;
		}
	}

	internal class Inv { public MonoBehaviour o; public string n; public double t; public float r; }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, on, started;
		internal override void Cloned() => awoken = on = started = false;

		internal void Sync()
		{
			if (dead) return;
			bool a = go.activeInHierarchy;
			if (a && !awoken)
			{
				if (EngineLoop.deferred > 0) return;
				awoken = true; Call("Awake");
				a = go.activeInHierarchy && !dead;
			}
			bool s = a && enabled;
			if (s != on) { on = s; Call(s ? "OnEnable" : "OnDisable"); }
			if (!go.activeInHierarchy) StopAllCoroutines();
		}

		internal bool Call(string n, object a = null, bool has = false)
		{
			var (m, c) = EngineLoop.Find(GetType(), n, has);
			if (m == null) return false;
			try { if (m.Invoke(this, c == 0 ? null : new[] { a }) is IEnumerator e) StartCoroutine(e); }
			catch (Exception x) { EngineLoop.Err(x is TargetInvocationException t ? t.InnerException : x); }
			return true;
		}

		public Coroutine StartCoroutine(IEnumerator e)
		{
			if (e == null) return null;
			if (!go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
			var c = new Coroutine { o = this, root = e };
			c.s.Push(e); EngineLoop.cos.Add(c); EngineLoop.Adv(c);
			return c;
		}
		public Coroutine StartCoroutine(string n, object a = null)
		{
			var (m, k) = EngineLoop.Find(GetType(), n, a != null);
			// A missing or non-coroutine method gives null silently; Unity logs an error.
			if (!(m?.Invoke(this, k == 0 ? null : new[] { a }) is IEnumerator e)) return null;
			var c = StartCoroutine(e); if (c != null) c.n = n;
			return c;
		}
		public void StopCoroutine(IEnumerator e) => Stop(c => c.root == e);
		public void StopCoroutine(string n) => Stop(c => c.n == n);
		public void StopAllCoroutines() => Stop(c => true);
		void Stop(Func<Coroutine, bool> f) { foreach (var c in EngineLoop.cos) if (c.o == (object)this && f(c)) c.done = true; }
		public void Invoke(string n, float t) => InvokeRepeating(n, t, 0);
		public void InvokeRepeating(string n, float t, float r) => EngineLoop.invs.Add(new Inv { o = this, n = n, t = Time.t + t, r = r });
		public void CancelInvoke(string n) => EngineLoop.invs.RemoveAll(i => i.o == (object)this && i.n == n);
		public bool IsInvoking(string n) => EngineLoop.invs.Exists(i => i.o == (object)this && i.n == n);
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float s) => this.s = s; }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction { public bool isDone; public float progress; }
	public class ResourceRequest : AsyncOperation { public Object asset; }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour o; internal IEnumerator root; internal string n; internal Stack<IEnumerator> s = new Stack<IEnumerator>();
		internal object w; internal int f; internal double u; internal bool done;
	}

	public static class Time
	{
		internal static double t;
		public static float time => (float)t;
		public static float deltaTime, timeScale = 1, realtimeSinceStartup;
		public static int frameCount;
	}

	public static class Application
	{
		public static int loadedLevel;
		public static string loadedLevelName => EngineLoop.levelNames.TryGetValue(loadedLevel, out var n) ? n : loadedLevel.ToString();
		public static void LoadLevel(int i) => EngineLoop.Load(i);
		public static AsyncOperation LoadLevelAsync(int i) => EngineLoop.Load(i);
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> reg = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		public static void Register(string path, Object asset) => reg[path] = asset;
		public static Object Load(string p) => Load(p, typeof(Object));
		public static Object Load(string p, Type t) => reg.TryGetValue(p, out var o) ? As(o, t) : null;
		public static T[] LoadAll<T>(string f) where T : Object => reg.Where(k => f == "" || k.Key.StartsWith(f.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase))
			.Select(k => As(k.Value, typeof(T))).Where(o => o != null).Cast<T>().ToArray();
		/// <summary>
		/// Done at once; in Unity the request finishes on a later frame.
		/// </summary>
		public static ResourceRequest LoadAsync(string p, Type t) => new ResourceRequest { asset = Load(p, t), isDone = true, progress = 1 };
		public static ResourceRequest LoadAsync<T>(string p) where T : Object => LoadAsync(p, typeof(T));
		/// <summary>
		/// Done at once and frees nothing; Unity unloads unused assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };
		static Object As(Object o, Type t) => o == null ? null : t.IsInstanceOfType(o) ? o : o is GameObject g && typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : null;
	}

	public static class PlayerPrefs
	{
		static string fp;
		internal static Dictionary<string, string> d;
		/// <summary>Where the prefs live between runs (null: memory only). Lines "key TAB type+value", URI-escaped.</summary>
		public static string filePath { get => fp; set { fp = value; d = null; } }
		static Dictionary<string, string> D
		{
			get
			{
				if (d == null)
				{
					d = new Dictionary<string, string>();
					if (fp != null && File.Exists(fp))
						foreach (var s in File.ReadAllLines(fp).Select(l => l.Split('\t')).Where(s => s.Length == 2))
							d[Uri.UnescapeDataString(s[0])] = Uri.UnescapeDataString(s[1]);
				}
				return d;
			}
		}
		static CultureInfo C => CultureInfo.InvariantCulture;
		static string G(string k, char c) => D.TryGetValue(k, out var v) && v[0] == c ? v.Substring(1) : null;
		/// <summary>
		/// Writes the file on every set; Unity writes only on Save or quit.
		/// </summary>
		static void S(string k, char c, string v) { D[k] = c + v; Save(); }
		public static int GetInt(string k, int def = 0) => G(k, 'i') is string v ? int.Parse(v, C) : def;
		public static string GetString(string k, string def = "") => G(k, 's') ?? def;
		public static void SetInt(string k, int v) => S(k, 'i', v.ToString(C));
		public static void SetString(string k, string v) => S(k, 's', v);
		public static void DeleteAll() { D.Clear(); Save(); }
		public static void Save() { if (fp != null) File.WriteAllLines(fp, D.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value))); }
	}
}
