// Stand-in for the Unity engine (UnityEngine): GameObject — components, activation, tags, Find, SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_comps = new List<Component>();
		internal Transform m_tr;
		internal bool m_active = true;
		internal bool m_asset;      // a loaded prefab root: never in the scene, gets no messages
		internal bool m_keep;       // DontDestroyOnLoad
		internal bool m_lenient;    // placeholder: missing children/components are made on request
		internal int m_autoDepth;   // how many field-filled placeholder levels above this one
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_asset = asset;
			m_tr = new Transform();
			m_tr.m_go = this;
			m_comps.Add(m_tr);
			if (!asset) Engine.AddRoot(this);
		}

		public Transform transform { get { return m_tr; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
		public bool CompareTag(string t) { return m_tag == t; }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_tr; ; t = t.m_parent)
				{
					GameObject g = t.m_go;
					if (g.m_destroyed || !g.m_active) return false;
					if (t.m_parent == null) return !g.m_asset;
				}
			}
		}
		public void SetActive(bool value)
		{
			if (m_destroyed || m_active == value) return;
			m_active = value;
			Engine.Sync(this);
		}

		public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component Find(Type type)
		{
			foreach (Component c in m_comps) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		// A placeholder makes a missing component on request.
		internal Component FindOrMake(Type type)
		{
			Component c = Find(type);
			if (c == null && m_lenient && !m_destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
				c = AddComponent(type);
			return c;
		}
		/// <summary>
		/// On an object whose m_lenient is set, a missing component is added and returned instead
		/// of null. Unity returns null when the object has no such component.
		/// </summary>
		public Component GetComponent(Type type) { return FindOrMake(type); }
		public Component GetComponent(string type)
		{
			foreach (Component c in m_comps) if (c.GetType().Name == type) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)FindOrMake(typeof(T)); }
		public T[] GetComponents<T>()
		{
			List<T> l = new List<T>();
			foreach (Component c in m_comps) if (!c.m_destroyed && c is T t) l.Add(t);
			return l.ToArray();
		}
		public Component[] GetComponents(Type type)
		{
			List<Component> l = new List<Component>();
			foreach (Component c in m_comps) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c);
			return l.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (GameObject g in Engine.Subtree(this))
				if (includeInactive || g.activeInHierarchy)
				{
					Component c = g.Find(typeof(T));
					if (c != null) return (T)(object)c;
				}
			// When no searched object in the subtree has a T, this falls back to FindOrMake on
			// this object, which can create one. Unity returns null here.
			return (T)(object)FindOrMake(typeof(T));
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> l = new List<T>();
			foreach (GameObject g in Engine.Subtree(this))
				if (includeInactive || g.activeInHierarchy)
					foreach (Component c in g.m_comps) if (!c.m_destroyed && c is T t) l.Add(t);
			return l.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_tr; t != null; t = t.m_parent)
			{
				Component c = t.m_go.Find(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true); }
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, false); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, true); }
		void BroadcastMessage(string methodName, object value, bool hasArg)
		{
			foreach (GameObject g in Engine.Subtree(this))
				if (g.activeInHierarchy) Engine.SendMessage(g, methodName, value, hasArg);
		}

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int i = path.IndexOf('/');
				string first = i < 0 ? path : path.Substring(0, i);
				foreach (GameObject r in Engine.RootList)
					if (r.name == first && r.activeInHierarchy)
					{
						if (i < 0) return r;
						Transform t = r.m_tr.FindPath(path.Substring(i + 1), false);
						if (t != null && t.m_go.activeInHierarchy) return t.m_go;
					}
				return null;
			}
			foreach (GameObject r in Engine.RootList)
				foreach (GameObject g in Engine.Subtree(r))
					if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
	}
}
