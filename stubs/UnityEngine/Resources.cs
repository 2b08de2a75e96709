// Stand-in for the Unity engine (UnityEngine): Resources (blank placeholder prefabs and assets) and PlayerPrefs (kept in a file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] s_textExt = { "", ".txt", ".csv", ".bytes", ".xml", ".json" };

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			// A path with nothing behind it still yields a placeholder here (a GameObject, or a
			// TextAsset with no bytes), where Unity's Resources.Load returns null.
			if (path == null) return null;
			string file = ResourceFile(path);
			// With no type asked for, the type is guessed from the path: TextAsset when a file of
			// that name (bare or .txt, .csv, .bytes, .xml, .json) exists or the first folder is
			// Data or Text, Material under Material, otherwise GameObject; Unity instead returns
			// whatever asset is stored at the path.
			if (type == null || type == typeof(Object))
			{
				string top = path.Split('/')[0];
				type = file != null || top == "Data" || top == "Text" ? typeof(TextAsset) : top == "Material" ? typeof(Material) : typeof(GameObject);
			}
			string key = type.FullName + ":" + path;
			if (s_cache.TryGetValue(key, out Object o) && !Object.IsNull(o)) return o;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject g = Engine.Placeholder(name, true);
				if (!string.IsNullOrEmpty(Engine.ResourcesPath) && File.Exists(Path.Combine(Engine.ResourcesPath, path + ".prefab")))
					ApplyPrefab(g, Path.Combine(Engine.ResourcesPath, path + ".prefab"));
				o = type == typeof(GameObject) ? g : g.GetComponent(type);
			}
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
			{
				if (type == typeof(Texture)) type = typeof(Texture2D);
				o = (Object)Activator.CreateInstance(type, true);
				o.name = name;
				if (o is TextAsset ta) ta.m_bytes = file != null ? File.ReadAllBytes(file) : new byte[0];
			}
			else return null;
			s_cache[key] = o;
			return o;
		}
		// A prefab file holds what the prefab's serialized fields hold, one entry a line:
		// "<child path, or . for the root> <Component>.<list field> [<child path>:]<Component>.<method> [<child path>]":
		// an event list entry, the method's component on the root (or on the child before ':'), the last word the
		// object bound to the method's parameter of its type;
		// "<child path> <Component on the child>.<field> <number, true/false, a clip's name or "a text">": the value a
		// serialized field (or the enabled flag, an Animation's clip, a label's text) holds;
		// "<child path> <Component on the root>.<field>": the field holds that child, its Transform or its component
		// of the field's type (an array or list field gets it appended);
		// "<child path> <Component>": a component the prefab carries that nothing asks for by name (colliders);
		// "<child path>": a child the code reaches by position (GetChild), not by name.
		static void ApplyPrefab(GameObject g, string file)
		{
			foreach (string line in File.ReadAllLines(file))
			{
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0 || w.Length > 4 && !w[2].StartsWith("\"") || w[0].StartsWith("#")) continue;
				GameObject child = Child(g, w[0]);
				if (w.Length == 1) continue;
				if (w.Length == 2 && w[1].IndexOf('.') < 0) { child.AddComponent(Engine.FindBehaviourType(w[1]) ?? typeof(Resources).Assembly.GetType("UnityEngine." + w[1])); continue; }
				string[] field = w[1].Split('.');
				if (w.Length == 2) { SetField(g, child, field); continue; }
				bool text = w[2].StartsWith("\"");
				if (text || float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float number) || bool.TryParse(w[2], out bool flag) || w[2].IndexOf('.') < 0)
				{
					Component owner = child.GetComponent(Engine.FindBehaviourType(field[0]) ?? typeof(Resources).Assembly.GetType("UnityEngine." + field[0]));
					FieldInfo nf = owner.GetType().GetField(field[1]);
					PropertyInfo np = nf == null ? owner.GetType().GetProperty(field[1]) : null;
					Type vt = nf != null ? nf.FieldType : np.PropertyType;
					string v = text ? line.Substring(line.IndexOf('"')).Trim().Trim('"') : w[2];
					object value = vt == typeof(AnimationClip) ? new AnimationClip { name = v } : Convert.ChangeType(v, vt, CultureInfo.InvariantCulture);
					if (nf != null) nf.SetValue(owner, value); else np.SetValue(owner, value);
					continue;
				}
				int colon = w[2].IndexOf(':');
				GameObject target = colon < 0 ? g : Child(g, w[2].Substring(0, colon));
				string[] method = w[2].Substring(colon + 1).Split('.');
				Component c = child.GetComponent(Engine.FindBehaviourType(field[0]));
				IList list = (IList)c.GetType().GetField(field[1]).GetValue(c);
				object d = Activator.CreateInstance(list.GetType().GetGenericArguments()[0], target.GetComponent(Engine.FindBehaviourType(method[0])), method[1]);
				if (w.Length == 4) d.GetType().GetField("mParameter", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(d, Child(g, w[3]));
				list.Add(d);
			}
		}
		static GameObject Child(GameObject g, string path) { return path == "." ? g : g.transform.Find(path).gameObject; }
		static void SetField(GameObject g, GameObject child, string[] field)
		{
			Component c = g.GetComponent(Engine.FindBehaviourType(field[0]));
			FieldInfo f = c.GetType().GetField(field[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
			object v = t == typeof(GameObject) ? child : t == typeof(Transform) ? child.transform : (object)child.GetComponent(t);
			if (f.FieldType.IsArray)
			{
				Array old = (Array)f.GetValue(c), n = Array.CreateInstance(t, old == null ? 1 : old.Length + 1);
				if (old != null) old.CopyTo(n, 0);
				n.SetValue(v, n.Length - 1);
				v = n;
			}
			else if (t != f.FieldType) { IList l = (IList)f.GetValue(c) ?? (IList)Activator.CreateInstance(f.FieldType); l.Add(v); v = l; }
			f.SetValue(c, v);
		}
		static string ResourceFile(string path)
		{
			if (string.IsNullOrEmpty(Engine.ResourcesPath)) return null;
			foreach (string ext in s_textExt)
			{
				string f = Path.Combine(Engine.ResourcesPath, path + ext);
				if (File.Exists(f)) return f;
			}
			return null;
		}
		/// <summary>
		/// Both overloads give an empty array here, while Unity returns every asset under the
		/// folder.
		/// </summary>
		public static Object[] LoadAll(string path) { return new Object[0]; }
		public static Object[] LoadAll(string path, Type type) { return (Object[])Array.CreateInstance(type, 0); }
		/// <summary>
		/// Nothing is unloaded here and the operation comes back already done, while Unity frees
		/// assets nothing references any more.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true }; }
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> l = new List<Object>(Engine.SceneObjects(type, true));
			Array a = Array.CreateInstance(type, l.Count);
			for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
			return (Object[])a;
		}
	}

	public static class PlayerPrefs
	{
		internal static string s_loadedFrom;
		static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();

		static string FilePath { get { return Path.Combine(Engine.PersistentDataPath, "playerprefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				string f = FilePath;
				if (s_loadedFrom != f)
				{
					s_loadedFrom = f;
					s_values.Clear();
					if (File.Exists(f))
						foreach (string line in File.ReadAllLines(f, Encoding.UTF8))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) s_values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
				}
				return s_values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else b.Append(c);
			}
			return b.ToString();
		}
		/// <summary>
		/// Each Set, DeleteAll and each DeleteKey that removes a key rewrites the file at once,
		/// where Unity's PlayerPrefs keeps changes in memory until Save or the application quits.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }
		static string Get(string key) { return key != null && Values.TryGetValue(key, out string v) ? v : null; }

		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key) ?? defaultValue; }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in Values) b.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
			File.WriteAllText(FilePath, b.ToString(), new UTF8Encoding(false));
		}
	}
}
