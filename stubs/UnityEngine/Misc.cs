// Stand-in for the Unity engine (UnityEngine): Debug, Screen, Input, Camera, Animator, rendering/audio/particle holders.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object m, Object c = null) => Console.WriteLine(m ?? "Null");
		public static void LogWarning(object m, Object c = null) => Console.WriteLine("Warning: " + m);
		public static void LogError(object m, Object c = null) => Console.WriteLine("Error: " + m);
		/// <summary>
		/// The body is empty, so nothing is drawn. Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0, bool t = true) { }
	}

	/// <summary>
	/// These are plain fields fixed at 1280 by 720, and callers may assign them. In Unity,
	/// Screen.width and Screen.height are read-only and come from the actual display.
	/// </summary>
	public static class Screen { public static int width = 1280, height = 720; }

	public enum TouchPhase { Began, Moved, Stationary, Ended }
	public enum KeyCode { None, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Mouse0 = 323, Mouse1, Mouse2 }
	public struct Touch { public int fingerId, tapCount; public Vector2 position, deltaPosition; public float deltaTime; public TouchPhase phase; }

	/// <summary>Fed by the host: SetTouches, PressKey/ReleaseKey, mousePosition.</summary>
	public static class Input
	{
		static Touch[] ts = new Touch[0];
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), pd = new HashSet<KeyCode>(), pu = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static Touch[] touches => (Touch[])ts.Clone();
		public static int touchCount => ts.Length;
		public static bool GetKey(KeyCode k) => held.Contains(k);
		public static bool GetKeyDown(KeyCode k) => down.Contains(k);
		public static bool GetKeyUp(KeyCode k) => up.Contains(k);
		public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
		public static void SetTouches(params Touch[] t) => ts = t ?? new Touch[0];
		public static void PressKey(KeyCode k) { held.Add(k); pd.Add(k); }
		public static void ReleaseKey(KeyCode k) { if (held.Remove(k)) pu.Add(k); }
		internal static void Frame() { down.Clear(); down.UnionWith(pd); pd.Clear(); up.Clear(); up.UnionWith(pu); pu.Clear(); }
		internal static void Clear() { ts = new Touch[0]; foreach (var s in new[] { held, down, up, pd, pu }) s.Clear(); mousePosition = default; }
	}

	/// <summary>The host types into <c>last</c> (the keyboard Open returned last): set text, then done = true.</summary>
	public class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard last;
		public string text; public bool done;
		public static TouchScreenKeyboard Open(string text) => last = new TouchScreenKeyboard { text = text };
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, orthographicSize = 5;
		public bool orthographic;
		public static Camera main => EngineLoop.comps.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
		// pixels per world unit at distance 1 (perspective) or anywhere (orthographic)
		float F => Screen.height / 2f / (orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2));
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var t = transform; var v = Quaternion.Inverse(t.rotation) * (p - t.position); float k = orthographic ? F : F / v.z;
			return new Vector3(Screen.width / 2f + v.x * k, Screen.height / 2f + v.y * k, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float k = orthographic ? 1 / F : s.z / F;
			return transform.position + transform.rotation * new Vector3((s.x - Screen.width / 2f) * k, (s.y - Screen.height / 2f) * k, s.z);
		}
		public Ray ScreenPointToRay(Vector3 s) => orthographic ? new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.forward)
			: new Ray(transform.position, transform.rotation * new Vector3(s.x - Screen.width / 2f, s.y - Screen.height / 2f, F));
	}

	/// <summary>Parameters, states and clip events: AddClipEvent(key, frames, message, arg) makes a bool parameter
	/// (or trigger, or state given to Play/CrossFade) named key, when it becomes true, send message (with arg) to
	/// the animator's gameObject after that many frames.</summary>
	public class Animator : Behaviour
	{
		Dictionary<string, float> ps = new Dictionary<string, float>();
		List<(string k, int n, string m, object a)> ev = new List<(string, int, string, object)>();
		List<(int f, string m, object a)> pend = new List<(int, string, object)>();
		internal override void Cloned() { ps = new Dictionary<string, float>(ps); ev = ev.ToList(); pend = new List<(int, string, object)>(); }
		public void AddClipEvent(string key, int frames, string message, object arg = null) => ev.Add((key, frames, message, arg));
		public void SetBool(string n, bool v) { bool w = GetBool(n); ps[n] = v ? 1 : 0; if (v && !w) Fire(n); }
		public bool GetBool(string n) => GetFloat(n) != 0;
		public void SetFloat(string n, float v) => ps[n] = v;
		public float GetFloat(string n) => ps.TryGetValue(n, out var v) ? v : 0;
		public void SetInteger(string n, int v) => ps[n] = v;
		public int GetInteger(string n) => (int)GetFloat(n);
		/// <summary>
		/// The duration is ignored and the state starts at once through Play. Unity blends from the
		/// current state over the given time.
		/// </summary>
		public void CrossFade(string s, float d, int layer = -1, float t = 0) => Play(s);
		public void Play(string s, int layer = -1, float t = 0) { Fire(s); int i = s.LastIndexOf('.'); if (i >= 0) Fire(s.Substring(i + 1)); }
		void Fire(string k) { foreach (var e in ev) if (e.k == k) pend.Add((Time.frameCount + e.n, e.m, e.a)); }
		internal void Tick()
		{
			if (!isActiveAndEnabled) { pend.Clear(); return; }
			var d = pend.FindAll(x => x.f <= Time.frameCount); pend.RemoveAll(x => x.f <= Time.frameCount);
			foreach (var x in d) go.Send(x.m, x.a);
		}
	}

	public class Renderer : Component
	{
		public bool castShadows = true, useLightProbes;
		Material m; bool own;
		// As in Unity, the renderer's own copy is made on first access.
		public Material material { get { if (!own) { m = m == null ? new Material((Shader)null) : new Material(m); own = true; } return m; } set { m = value; own = true; } }
		internal override void Cloned() => own = false;
	}
	public class SkinnedMeshRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		Vector3[] ps = new Vector3[0];
		public int positionCount { get => ps.Length; set => Array.Resize(ref ps, value); }
		public void SetVertexCount(int n) => positionCount = n;
		public void SetPosition(int i, Vector3 v) => ps[i] = v;
		internal override void Cloned() { base.Cloned(); ps = (Vector3[])ps.Clone(); }
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> all = new Dictionary<string, Shader>();
		/// <summary>
		/// An unknown name always creates and caches a new Shader, so this never returns null.
		/// Unity's Shader.Find returns null when no shader has that name.
		/// </summary>
		public static Shader Find(string n) => all.TryGetValue(n, out var s) ? s : all[n] = new Shader { name = n };
	}
	public class Material : Object
	{
		public Shader shader; public Texture mainTexture; public Color color = Color.white;
		public Material(Shader s) => shader = s;
		public Material(Material m) { shader = m.shader; mainTexture = m.mainTexture; color = m.color; name = m.name; }
		/// <summary>
		/// The value is thrown away, so it cannot be read back. Unity stores it on the material.
		/// </summary>
		public void SetFloat(string n, float f) { }
	}
	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture { public Texture2D(int w, int h) { width = w; height = h; } }

	public class AudioClip : Object { }
	public class AudioListener : Behaviour { }
	public class AudioSource : Behaviour
	{
		/// <summary>
		/// The body is empty, so no sound plays. Unity plays the clip once at the given volume.
		/// </summary>
		public void PlayOneShot(AudioClip c, float v = 1) { }
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Play and Stop have empty bodies here, so particle emission never changes. In Unity they
		/// start and stop the system.
		/// </summary>
		public void Play(bool withChildren = true) { }
		public void Stop(bool withChildren = true) { }
	}

	public static class RenderSettings { public static Color ambientLight; }
	public static class LightmapSettings { public static LightProbes lightProbes; }
	public class LightProbes : Object { }
}
