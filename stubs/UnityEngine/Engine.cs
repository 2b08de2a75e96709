// Stand-in for the Unity engine (UnityEngine): the player loop — not a Unity type. Engine drives frames, messages,
// coroutines, Invoke timers, destroys, scene loads, Instantiate copies and placeholder objects for the player and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every frame advances time by exactly this much, however much real time passes; Unity
		/// measures each frame's real duration.
		/// </summary>
		public const float Step = 1f / 30f;
		const int MaxAutoDepth = 3;
		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly List<GameObject> s_roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_cos = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
		static readonly List<Action> s_posted = new List<Action>();
		static readonly List<Task> s_tracked = new List<Task>();
		static readonly List<AsyncOperation> s_sceneOps = new List<AsyncOperation>();
		static string s_pendingScene;
		static string s_persistent;
		internal static double s_time, s_unscaled;
		internal static float s_timeScale = 1f;
		internal static string s_levelName = "";

		class InvokeEntry { public MonoBehaviour b; public string name; public double at; public float rate; public bool dead; }
		enum Phase { Fixed, Normal, End }

		// ---- driver API ----
		public static event Action<string> SceneLoaded;
		public static int FrameCount { get; private set; }
		public static bool QuitRequested { get; internal set; }
		public static int ExceptionCount { get; private set; }
		public static Exception LastException { get; private set; }
		// Optional folder holding Resources text files ("Data/X" -> <folder>/Data/X.txt|.csv|.bytes|.xml|.json).
		public static string ResourcesPath { get; set; }
		public static string PersistentDataPath
		{
			get
			{
				// By default this is a PersistentData folder beside the running program, created
				// on every read, not Unity's per-user platform folder.
				if (s_persistent == null) s_persistent = System.IO.Path.Combine(AppContext.BaseDirectory, "PersistentData");
				System.IO.Directory.CreateDirectory(s_persistent);
				return s_persistent;
			}
			set { s_persistent = value; PlayerPrefs.s_loadedFrom = null; }
		}
		public static IEnumerable<GameObject> Roots { get { return s_roots.FindAll(g => !g.m_destroyed); } }
		internal static List<GameObject> RootList { get { return s_roots.FindAll(g => !g.m_destroyed); } }

		public static void Post(Action a) { lock (s_posted) s_posted.Add(a); }
		// Work started off the main thread that the next frame waits for (so runs repeat exactly).
		public static void Track(Task t) { lock (s_tracked) s_tracked.Add(t); }

		public static void Reset()
		{
			foreach (GameObject r in s_roots) foreach (GameObject g in Subtree(r)) Kill(g);
			foreach (Object o in Resources.s_cache.Values) if (o is GameObject g) foreach (GameObject x in Subtree(g)) Kill(x); else if (o != null) o.m_destroyed = true;
			Resources.s_cache.Clear();
			s_roots.Clear(); s_behaviours.Clear(); s_cos.Clear(); s_invokes.Clear(); s_destroys.Clear(); s_sceneOps.Clear();
			lock (s_posted) s_posted.Clear();
			lock (s_tracked) s_tracked.Clear();
			s_pendingScene = null; s_levelName = "";
			s_time = s_unscaled = 0; s_timeScale = 1f; FrameCount = 0;
			QuitRequested = false; ExceptionCount = 0; LastException = null;
			Random.InitState(0);
			PlayerPrefs.s_loadedFrom = null;
			Application.s_callbacks.Clear();
		}
		static void Kill(GameObject g)
		{
			g.m_destroyed = true;
			foreach (Component c in g.m_comps) c.m_destroyed = true;
		}

		public static void Frame()
		{
			FrameCount++;
			// What the player's clicks destroyed between frames goes first, at the end of the frame the click belongs to.
			RunDestroys();
			List<Action> posted;
			lock (s_posted) { posted = new List<Action>(s_posted); s_posted.Clear(); }
			foreach (Action a in posted) Guard(a);
			Task[] tracked;
			lock (s_tracked) { tracked = s_tracked.ToArray(); s_tracked.Clear(); }
			if (tracked.Length > 0) try { Task.WaitAll(tracked, 60000); } catch (Exception) { }
			LoadPendingScene();
			s_unscaled += Step;
			s_time += Step * s_timeScale;
			RunStarts();
			MonoBehaviour[] bs = s_behaviours.ToArray();
			// FixedUpdate, Physics.Contacts and fixed-phase coroutines run at most once a frame,
			// and not at all while the time scale is zero. Unity instead runs the fixed step as
			// many times as Time.fixedDeltaTime fits into the elapsed time, which may be zero or
			// several times a frame.
			if (s_timeScale > 0)
			{
				Each(bs, "FixedUpdate");
				Physics.Contacts(bs);
				RunCoroutines(Phase.Fixed);
			}
			Each(bs, "Update");
			RunCoroutines(Phase.Normal);
			RunInvokes();
			Clips.Run();
			Each(bs, "LateUpdate");
			// Called once a frame here; Unity calls OnGUI several times a frame, once for each GUI
			// event such as layout and repaint.
			Each(bs, "OnGUI");
			RunCoroutines(Phase.End);
			RunDestroys();
			LoadPendingScene();
		}
		// Start for the behaviours that became active since; a frame runs them before its updates, and so before
		// the input its updates deliver.
		public static void RunStarts()
		{
			s_behaviours.RemoveAll(b => b.m_destroyed);
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (!b.m_started && !b.m_destroyed && b.isActiveAndEnabled) { b.m_started = true; Call(b, "Start"); }
		}
		static void Each(MonoBehaviour[] bs, string msg)
		{
			foreach (MonoBehaviour b in bs)
				if (b.m_started && !b.m_destroyed && b.isActiveAndEnabled) Call(b, msg);
		}
		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / Step - 1e-4);
			for (int i = 0; i < n; i++) Frame();
		}
		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			double end = s_unscaled + maxSeconds - 1e-6;
			while (!done())
			{
				if (s_unscaled >= end) return false;
				Frame();
			}
			return true;
		}
		// A blank placeholder object named name, carrying the project's MonoBehaviour class of that name if there is one.
		public static GameObject Placeholder(string name) { return Placeholder(name, false); }
		internal static GameObject Placeholder(string name, bool asset)
		{
			GameObject g = new GameObject(name, asset);
			g.m_lenient = true;
			Type t = FindBehaviourType(name);
			if (t != null) g.AddComponent(t);
			return g;
		}
		public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }
		public static void Focus(bool focused) { SendToAll("OnApplicationFocus", focused); }
		// A Unity message (OnApplicationPause/Focus/Quit, ...) to every active behaviour.
		public static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (!b.m_destroyed && b.isActiveAndEnabled) CallByName(b, message, arg, arg != null, false);
		}

		// ---- roots and hierarchy ----
		internal static void AddRoot(GameObject g) { if (!g.m_asset && !g.m_destroyed) s_roots.Add(g); }
		internal static void RemoveRoot(GameObject g) { s_roots.Remove(g); }
		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> l = new List<GameObject>();
			Stack<Transform> st = new Stack<Transform>();
			st.Push(root.m_tr);
			while (st.Count > 0)
			{
				Transform t = st.Pop();
				l.Add(t.m_go);
				for (int i = t.m_children.Count - 1; i >= 0; i--) st.Push(t.m_children[i]);
			}
			return l;
		}
		internal static IEnumerable<Object> SceneObjects(Type type, bool all)
		{
			List<GameObject> tops = RootList;
			if (all) foreach (Object o in Resources.s_cache.Values) if (o is GameObject g && !g.m_destroyed) tops.Add(g);
			foreach (GameObject r in tops)
				foreach (GameObject g in Subtree(r))
				{
					if (!all && !g.activeInHierarchy) continue;
					if (type.IsInstanceOfType(g)) yield return g;
					foreach (Component c in g.m_comps.ToArray()) if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
				}
		}
		internal static Transform MakeChild(Transform parent, string name, int depth)
		{
			GameObject g = new GameObject(name);
			g.m_lenient = true;
			g.m_autoDepth = depth;
			g.layer = parent.m_go.layer;
			g.m_tr.SetParent(parent, false);
			return g.m_tr;
		}

		// ---- components and messages ----
		internal static Component AddComponent(GameObject g, Type type)
		{
			if (g == null || g.m_destroyed || type == null) return null;
			if (type == typeof(Transform)) return g.m_tr;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && req != type && !req.IsAbstract && g.Find(req) == null) AddComponent(g, req);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); return null; }
			c.m_go = g;
			g.m_comps.Add(c);
			if (c is MonoBehaviour mb) { s_behaviours.Add(mb); SyncComponent(mb); }
			return c;
		}
		// Brings every behaviour under root in line with its object's activity: Awake, OnEnable, OnDisable (and an
		// Animation that plays automatically starts its clip).
		internal static void Sync(GameObject root)
		{
			if (root == null || root.m_destroyed) return;
			foreach (GameObject g in Subtree(root))
				if (!g.m_destroyed)
					foreach (Component c in g.m_comps.ToArray())
					{
						if (c is MonoBehaviour mb) SyncComponent(mb);
						else if (c is Animation an) an.SyncActive();
					}
		}
		internal static void SyncComponent(MonoBehaviour b)
		{
			if (b.m_destroyed || b.m_dying || b.m_inAwake || b.m_go == null) return;
			GameObject g = b.m_go;
			if (g.activeInHierarchy)
			{
				if (!b.m_awoken)
				{
					b.m_awoken = b.m_inAwake = true;
					try { Fill(b); Call(b, "Awake"); }
					finally { b.m_inAwake = false; }
				}
				if (b.m_destroyed || b.m_dying) return;
				bool on = b.m_enabled && g.activeInHierarchy;
				if (on && !b.m_onEnabled) { b.m_onEnabled = true; Call(b, "OnEnable"); }
				else if (!on && b.m_onEnabled) { b.m_onEnabled = false; Call(b, "OnDisable"); }
			}
			else
			{
				StopCoroutines(b, c => true);
				if (b.m_onEnabled) { b.m_onEnabled = false; Call(b, "OnDisable"); }
			}
		}

		static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static MethodInfo[] Methods(Type t, string name)
		{
			if (s_methods.TryGetValue((t, name), out MethodInfo[] ms)) return ms;
			List<MethodInfo> l = new List<MethodInfo>();
			for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(object); x = x.BaseType)
				foreach (MethodInfo m in x.GetMethods(AnyInstance))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) l.Add(m);
			return s_methods[(t, name)] = l.ToArray();
		}
		static MethodInfo Pick(MethodInfo[] ms, object arg, bool hasArg)
		{
			if (hasArg)
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
				}
			foreach (MethodInfo m in ms) if (m.GetParameters().Length == 0) return m;
			if (!hasArg) foreach (MethodInfo m in ms) if (m.GetParameters().Length == 1) return m;
			return null;
		}
		static readonly Dictionary<(Type, string), MethodInfo> s_plain = new Dictionary<(Type, string), MethodInfo>();
		internal static object Call(MonoBehaviour b, string name)
		{
			Type t = b.GetType();
			if (!s_plain.TryGetValue((t, name), out MethodInfo m))
				s_plain[(t, name)] = m = Array.Find(Methods(t, name), x => x.GetParameters().Length == 0);
			return m == null ? null : Invoke(m, b, null);
		}
		internal static object CallByName(MonoBehaviour b, string name, object arg, bool hasArg, bool complain)
		{
			MethodInfo m = Pick(Methods(b.GetType(), name), arg, hasArg);
			if (m == null)
			{
				if (complain) Debug.LogError(string.Format("Method {0} not found on {1}", name, b.GetType().Name));
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new[] { hasArg ? arg : Default(m.GetParameters()[0].ParameterType) };
			return Invoke(m, b, args);
		}
		static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }
		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { LogException(e); }
			return null;
		}
		internal static void SendMessage(GameObject g, string name, object arg, bool hasArg)
		{
			if (g == null || g.m_destroyed) return;
			foreach (Component c in g.m_comps.ToArray())
				if (c is MonoBehaviour b && !b.m_destroyed) CallByName(b, name, arg, hasArg, false);
		}
		static void Guard(Action a)
		{
			try { a(); } catch (Exception e) { LogException(e); }
		}
		internal static void LogException(Exception e)
		{
			ExceptionCount++;
			LastException = e;
			Debug.Emit(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
		}

		// ---- coroutines and Invoke ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner.m_go == null || owner.m_destroyed || !owner.m_go.activeInHierarchy)
			{
				Debug.LogError(string.Format("Coroutine couldn't be started because the game object '{0}' is inactive!", owner.name));
				return null;
			}
			Coroutine co = new Coroutine { m_owner = owner, m_root = routine, m_name = name };
			co.m_stack.Push(routine);
			(owner.m_cos ?? (owner.m_cos = new List<Coroutine>())).Add(co);
			s_cos.Add(co);
			StepCoroutine(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			if (owner.m_cos == null) return;
			foreach (Coroutine c in owner.m_cos.ToArray()) if (which(c)) Finish(c);
		}
		static void Finish(Coroutine co)
		{
			co.m_done = true;
			co.m_owner.m_cos?.Remove(co);
		}
		static void StepCoroutine(Coroutine co)
		{
			co.m_stepFrame = FrameCount;
			co.m_wait = null;
			while (!co.m_done)
			{
				if (co.m_stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); Finish(co); return; }
				if (co.m_done) return;
				if (!more) { co.m_stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator sub) { co.m_stack.Push(sub); continue; }
				if (y is WaitForSeconds w) co.m_resumeAt = s_time + w.m_seconds;
				co.m_wait = y;
				return;
			}
		}
		static bool Ready(Coroutine co, Phase p)
		{
			object y = co.m_wait;
			if (y is WaitForEndOfFrame) return p == Phase.End;
			if (y is WaitForFixedUpdate) return p == Phase.Fixed;
			if (p != Phase.Normal) return false;
			if (y is WaitForSeconds) return s_time >= co.m_resumeAt - 1e-6;
			if (y is WWW www) return www.isDone;
			if (y is AsyncOperation op) return op.isDone;
			if (y is Coroutine c) return c.m_done;
			return true;
		}
		static void RunCoroutines(Phase p)
		{
			foreach (Coroutine co in s_cos.ToArray())
			{
				if (co.m_done) continue;
				MonoBehaviour b = co.m_owner;
				if (b.m_destroyed || b.m_go == null || !b.m_go.activeInHierarchy) { Finish(co); continue; }
				if (p != Phase.End && co.m_stepFrame == FrameCount) continue;
				if (Ready(co, p)) StepCoroutine(co);
			}
			// A coroutine waiting for another that finished later in this pass goes on in the same frame.
			for (bool again = p == Phase.Normal; again; )
			{
				again = false;
				foreach (Coroutine co in s_cos.ToArray())
					if (!co.m_done && co.m_stepFrame != FrameCount && co.m_wait is Coroutine w && w.m_done) { StepCoroutine(co); again = true; }
			}
			s_cos.RemoveAll(c => c.m_done);
		}
		internal static void AddInvoke(MonoBehaviour b, string name, float time, float rate)
		{
			s_invokes.Add(new InvokeEntry { b = b, name = name, at = s_time + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour b, string name)
		{
			foreach (InvokeEntry e in s_invokes) if (e.b == b && (name == null || e.name == name)) e.dead = true;
		}
		internal static bool IsInvoking(MonoBehaviour b, string name)
		{
			return s_invokes.Exists(e => !e.dead && e.b == b && (name == null || e.name == name));
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (e.dead) continue;
				if (e.b.m_destroyed) { e.dead = true; continue; }
				if (s_time < e.at - 1e-6) continue;
				if (e.rate < 0) e.dead = true;
				else e.at += Math.Max(e.rate, Step);
				CallByName(e.b, e.name, null, false, true);
			}
			s_invokes.RemoveAll(e => e.dead);
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object o, float t) { s_destroys.Add(new KeyValuePair<Object, double>(o, s_time + t)); }
		static void RunDestroys()
		{
			List<KeyValuePair<Object, double>> due = s_destroys.FindAll(d => d.Value <= s_time + 1e-6);
			s_destroys.RemoveAll(d => d.Value <= s_time + 1e-6);
			foreach (KeyValuePair<Object, double> d in due) DestroyNow(d.Key);
		}
		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o) || o.m_dying) return;
			if (o is GameObject g) DestroyObject(g);
			else if (o is Transform t) DestroyObject(t.m_go);
			else if (o is Component c)
			{
				c.m_dying = true;
				if (c is MonoBehaviour b) Retire(b);
				c.m_go?.m_comps.Remove(c);
				c.m_destroyed = true;
			}
			else o.m_destroyed = true;
		}
		static void Retire(MonoBehaviour b)
		{
			b.m_dying = true;
			StopCoroutines(b, c => true);
			if (b.m_onEnabled) { b.m_onEnabled = false; Call(b, "OnDisable"); }
			if (b.m_awoken) Call(b, "OnDestroy");
		}
		static void DestroyObject(GameObject g)
		{
			if (g.m_dying) return;
			List<GameObject> all = Subtree(g);
			foreach (GameObject x in all) x.m_dying = true;
			foreach (GameObject x in all)
				foreach (Component c in x.m_comps.ToArray())
					if (c is MonoBehaviour b && !b.m_dying) Retire(b);
			Transform p = g.m_tr.m_parent;
			if (p != null) p.m_children.Remove(g.m_tr);
			else RemoveRoot(g);
			foreach (GameObject x in all) Kill(x);
		}

		// ---- scenes ----
		internal static AsyncOperation LoadScene(string name)
		{
			s_pendingScene = name;
			AsyncOperation op = new AsyncOperation();
			s_sceneOps.Add(op);
			return op;
		}
		static void LoadPendingScene()
		{
			if (s_pendingScene == null) return;
			string name = s_pendingScene;
			s_pendingScene = null;
			foreach (GameObject r in s_roots.ToArray()) if (!r.m_keep && !r.m_destroyed) DestroyObject(r);
			s_levelName = name;
			// A loaded scene holds only this new camera plus the roots kept across loads. No
			// objects are read from the scene, unlike Unity, which builds the scene's saved
			// objects.
			GameObject cam = new GameObject("Main Camera");
			cam.m_lenient = true;
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			foreach (AsyncOperation op in s_sceneOps) op.m_done = true;
			s_sceneOps.Clear();
			Debug.Log("Scene loaded: " + name);
			if (SceneLoaded != null) Guard(() => SceneLoaded(name));
		}

		// ---- Instantiate ----
		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.m_go;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (src == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyObject(src, map, pairs);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			if (!Object.IsNull(parent))
			{
				root.m_tr.m_parent = parent;
				parent.m_children.Add(root.m_tr);
				if (worldStays && pos == null) { root.m_tr.position = src.m_tr.position; root.m_tr.rotation = src.m_tr.rotation; }
			}
			else AddRoot(root);
			if (pos != null) { root.m_tr.position = pos.Value; root.m_tr.rotation = rot.Value; }
			foreach (KeyValuePair<Component, Component> p in pairs) if (p.Value is MonoBehaviour mb) s_behaviours.Add(mb);
			Sync(root);
			return original is GameObject ? root : (Object)map[original];
		}
		static GameObject CopyObject(GameObject s, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject d = new GameObject(s.name, true);
			d.m_asset = false;
			d.m_active = s.m_active;
			d.tag = s.tag;
			d.layer = s.layer;
			d.m_lenient = s.m_lenient;
			d.m_autoDepth = s.m_autoDepth;
			d.m_tr.m_lp = s.m_tr.m_lp; d.m_tr.m_lr = s.m_tr.m_lr; d.m_tr.m_ls = s.m_tr.m_ls;
			map[s] = d;
			map[s.m_tr] = d.m_tr;
			foreach (Component c in s.m_comps)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n;
				try { n = (Component)Activator.CreateInstance(c.GetType(), true); }
				catch (TargetInvocationException e) { LogException(e.InnerException ?? e); continue; }
				n.m_go = d;
				if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
				d.m_comps.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform ch in s.m_tr.m_children)
			{
				if (ch.m_destroyed) continue;
				GameObject dc = CopyObject(ch.m_go, map, pairs);
				dc.m_tr.m_parent = d.m_tr;
				d.m_tr.m_children.Add(dc.m_tr);
			}
			return d;
		}
		static readonly Dictionary<Type, FieldInfo[]> s_copyFields = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] CopyFieldsOf(Type t)
		{
			if (s_copyFields.TryGetValue(t, out FieldInfo[] fs)) return fs;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type x = t; x != null && x != typeof(Object) && x != typeof(Component) && x != typeof(Behaviour)
				&& x != typeof(MonoBehaviour) && x != typeof(Transform) && x != typeof(object); x = x.BaseType)
				foreach (FieldInfo f in x.GetFields(AnyInstance)) if (!f.IsLiteral) l.Add(f);
			return s_copyFields[t] = l.ToArray();
		}
		static bool Serialized(FieldInfo f) { return f.IsPublic && !f.IsNotSerialized || f.IsDefined(typeof(SerializeField), false); }
		/// <summary>
		/// Every instance field is copied, serialized or not. Unity's Instantiate carries over only
		/// serialized fields, so a clone there starts its non-serialized fields from their
		/// initializers, while here value fields take the source's current values.
		/// </summary>
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in CopyFieldsOf(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.GetValue(dst), map, 0, Serialized(f)));
		}
		// Copies one field value: engine objects inside the copy are re-pointed; arrays and lists are copied;
		// the project's [Serializable] classes in serialized fields are copied by value (as a prefab holds them);
		// delegates and other shared objects keep the new component's own initial value when it has one.
		static object CopyValue(object v, object init, Dictionary<object, object> map, int depth, bool serialized)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (map.TryGetValue(v, out object done)) return done;
			if (depth > 8) return v;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), null, map, depth + 1, serialized), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				map[v] = n;
				foreach (object e in (IList)v) n.Add(CopyValue(e, null, map, depth + 1, serialized));
				return n;
			}
			if (v is Delegate) return init;
			if (serialized && (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System"))
			{
				object n = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = n;
				for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
					foreach (FieldInfo f in x.GetFields(AnyInstance))
						if (!f.IsLiteral) f.SetValue(n, CopyValue(f.GetValue(v), null, map, depth + 1, !f.IsNotSerialized));
				return n;
			}
			return init ?? v;
		}

		// ---- placeholders ----
		static Dictionary<string, Type> s_behaviourTypes;
		static int s_assemblyCount;
		internal static Type FindBehaviourType(string name)
		{
			Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
			if (s_behaviourTypes == null || asms.Length != s_assemblyCount)
			{
				s_assemblyCount = asms.Length;
				s_behaviourTypes = new Dictionary<string, Type>();
				foreach (Assembly asm in asms)
				{
					string an = asm.GetName().Name;
					if (asm.IsDynamic || an.StartsWith("System") || an.StartsWith("Microsoft") || an == "netstandard" || an == "mscorlib") continue;
					Type[] ts;
					try { ts = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
					foreach (Type t in ts)
						if (t != null && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
							&& (!s_behaviourTypes.ContainsKey(t.Name) || t.Namespace == null))
							s_behaviourTypes[t.Name] = t;
				}
			}
			return s_behaviourTypes.TryGetValue(name, out Type r) ? r : null;
		}
		static readonly Dictionary<Type, FieldInfo[]> s_fillFields = new Dictionary<Type, FieldInfo[]>();
		// Before Awake on a placeholder: unset serialized fields of object/component type get a blank child named after
		// the field; unset arrays, lists and strings become empty, as a loaded prefab has them.
		static void Fill(MonoBehaviour b)
		{
			GameObject g = b.m_go;
			if (!g.m_lenient || g.m_autoDepth >= MaxAutoDepth) return;
			Type t = b.GetType();
			string an = t.Assembly.GetName().Name;
			if (an == "UnityEngine" || an == "Plugins") return;
			if (!s_fillFields.TryGetValue(t, out FieldInfo[] fs))
			{
				List<FieldInfo> l = new List<FieldInfo>();
				for (Type x = t; x != null && x.Assembly != typeof(Engine).Assembly; x = x.BaseType)
					foreach (FieldInfo f in x.GetFields(AnyInstance))
						if (!f.IsLiteral && !f.IsInitOnly && !f.IsNotSerialized && !f.FieldType.ContainsGenericParameters
							&& (f.IsPublic && !f.IsDefined(typeof(HideInInspector), false) || f.IsDefined(typeof(SerializeField), false)))
							l.Add(f);
				s_fillFields[t] = fs = l.ToArray();
			}
			foreach (FieldInfo f in fs)
			{
				object v = f.GetValue(b);
				if (v != null) continue;
				Type ft = f.FieldType;
				if (ft.IsArray) f.SetValue(b, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(b, Activator.CreateInstance(ft));
				else if (ft == typeof(string)) f.SetValue(b, "");
				else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
				{
					Transform ch = g.m_tr.FindPath(f.Name, false) ?? MakeChild(g.m_tr, f.Name, g.m_autoDepth + 1);
					if (ft == typeof(GameObject)) f.SetValue(b, ch.m_go);
					else if (ft == typeof(Transform)) f.SetValue(b, ch);
					else f.SetValue(b, ch.m_go.Find(ft) ?? ch.m_go.AddComponent(ft));
				}
			}
		}
	}
}
