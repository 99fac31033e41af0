// Stand-in for the Unity engine (UnityEngine): object model (Object, GameObject, Component, Behaviour, Transform).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine
{
	public class Object
	{
		static int ids;
		internal int id = ++ids;
		internal bool dead;
		string nm;
		public virtual string name { get => nm; set => nm = value; }
		public override string ToString() => name + " (" + GetType().Name + ")";
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => id;
		public static bool operator ==(Object a, Object b) { bool x = a is null || a.dead, y = b is null || b.dead; return x || y ? x && y : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		internal Object Copy() { var o = (Object)MemberwiseClone(); o.id = ++ids; return o; }
		internal virtual void Cloned() { }
		public static void Destroy(Object o, float t = 0) { if (o != null) EngineLoop.dq.Add((o, Time.t + t)); }
		public static void DestroyImmediate(Object o, bool allowAssets = false) => EngineLoop.Kill(o);
		public static void DontDestroyOnLoad(Object o) { var g = o as GameObject ?? (o as Component)?.gameObject; if (g != null) g.transform.root.go.ddol = true; }
		public static Object Instantiate(Object o, Vector3 p, Quaternion r) => EngineLoop.Clone(o, p, r);
		public static T Instantiate<T>(T o) where T : Object => (T)EngineLoop.Clone(o, null, default);
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
		public static Object[] FindObjectsOfType(Type t) => EngineLoop.objs.Where(g => g.activeInHierarchy).SelectMany(g => g.cs.Prepend<Object>(g)).Where(t.IsInstanceOfType).ToArray();
	}

	public sealed class GameObject : Object
	{
		internal List<Component> cs = new List<Component>();
		internal bool self = true, asset, ddol;
		public Transform transform;
		/// <summary>
		/// Any string is accepted as a tag here. Unity throws when code assigns a tag that is not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public GameObject(string name = "New Game Object", params Type[] c)
		{
			this.name = name;
			asset = EngineLoop.asset > 0;
			if (!asset) EngineLoop.objs.Add(this);
			Add(transform = new Transform());
			foreach (var t in c) AddComponent(t);
		}
		public GameObject gameObject => this;
		public bool activeSelf => self;
		public bool activeInHierarchy => !asset && Chain;
		internal bool Chain => self && (transform.p is null || transform.p.go.Chain);
		public void SetActive(bool v) { if (self != v) { self = v; Sync(); } }
		internal void Add(Component c) { c.go = this; cs.Add(c); if (!asset) EngineLoop.comps.Add(c); }
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t) { var c = (Component)Activator.CreateInstance(t, true); Add(c); (c as MonoBehaviour)?.Sync(); return c; }
		public T GetComponent<T>() { foreach (var c in cs) if (c is T t) return t; return default; }
		public Component GetComponent(Type t) => cs.FirstOrDefault(t.IsInstanceOfType);
		public T[] GetComponents<T>() => cs.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool inc = false) => GetComponentsInChildren<T>(inc).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool inc = false) { var l = new List<GameObject>(); Tree(l, inc); return l.SelectMany(g => g.cs.OfType<T>()).ToArray(); }
		internal void Tree(List<GameObject> l, bool inc = true) { if (inc || Chain) { l.Add(this); foreach (var k in transform.ch) k.go.Tree(l, inc); } }
		public bool CompareTag(string t) => tag == t;
		/// <summary>
		/// Only whole-name equality is checked here, so a name containing a slash is never treated
		/// as a path. Unity's GameObject.Find reads a slash as a step through the hierarchy.
		/// </summary>
		public static GameObject Find(string n) => EngineLoop.objs.FirstOrDefault(g => g.name == n && g.activeInHierarchy);
		public static GameObject FindGameObjectWithTag(string t) => FindGameObjectsWithTag(t).FirstOrDefault();
		public static GameObject[] FindGameObjectsWithTag(string t) => EngineLoop.objs.Where(g => g.tag == t && g.activeInHierarchy).ToArray();
		public void SendMessage(string n, SendMessageOptions o) => SendMessage(n, null, o);
		public void SendMessage(string n, object a = null, SendMessageOptions o = 0) { if (!Send(n, a) && o == 0) Debug.LogError("SendMessage " + n + " has no receiver!"); }
		internal bool Send(string n, object a)
		{
			if (!activeInHierarchy) return true;
			bool r = false;
			foreach (var c in cs.ToArray()) if (c is MonoBehaviour b && !b.dead) r |= b.Call(n, a, a != null);
			return r;
		}
		internal void Sync() { if (!asset) { foreach (var c in cs.ToArray()) (c as MonoBehaviour)?.Sync(); foreach (var k in transform.ch.ToArray()) k.go.Sync(); } }
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool i = false) => go.GetComponentInChildren<T>(i);
		public T[] GetComponentsInChildren<T>(bool i = false) => go.GetComponentsInChildren<T>(i);
		public bool CompareTag(string t) => go.tag == t;
	}

	public class Behaviour : Component
	{
		bool e = true;
		public bool enabled { get => e; set { if (e != value) { e = value; (this as MonoBehaviour)?.Sync(); } } }
		public bool isActiveAndEnabled => e && go.activeInHierarchy;
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform p;
		internal List<Transform> ch = new List<Transform>();
		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 position { get => p is null ? lp : p.TransformPoint(lp); set => lp = p is null ? value : p.InverseTransformPoint(value); }
		public Quaternion rotation { get => p is null ? lr : p.rotation * lr; set => lr = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Transform parent { get => p; set => SetParent(value); }
		public Transform root => p is null ? this : p.root;
		public Transform GetChild(int i) => ch[i];
		public IEnumerator GetEnumerator() => ch.ToArray().GetEnumerator();
		public bool IsChildOf(Transform t) => ReferenceEquals(this, t) || p is not null && p.IsChildOf(t);
		public void SetParent(Transform np, bool w = true)
		{
			Vector3 a = position, s = lossyScale; Quaternion r = rotation;
			p?.ch.Remove(this);
			p = np;
			np?.ch.Add(this);
			if (w) { position = a; rotation = r; ls = np is null ? s : Div(s, np.lossyScale); }
			go.Sync();
		}
		public Vector3 TransformPoint(Vector3 v) { var r = lp + lr * Vector3.Scale(ls, v); return p is null ? r : p.TransformPoint(r); }
		public Vector3 InverseTransformPoint(Vector3 v) { if (p is not null) v = p.InverseTransformPoint(v); return Div(Quaternion.Inverse(lr) * (v - lp), ls); }
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public void LookAt(Vector3 t, Vector3 u = default) { var d = t - position; if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, u == Vector3.zero ? Vector3.up : u); }
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x != 0 ? a.x / b.x : 0, b.y != 0 ? a.y / b.y : 0, b.z != 0 ? a.z / b.z : 0);
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	/// <summary>
	/// The tooltip text is dropped. Unity keeps it in the attribute's tooltip field.
	/// </summary>
	public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
	public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } }
}
