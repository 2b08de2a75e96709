// Stand-in for the Unity engine (UnityEngine): Resources (blank placeholder prefabs and assets) and PlayerPrefs (kept in a file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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
			if (path == null) return null;
			string file = ResourceFile(path);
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
		// A prefab file holds what the prefab's serialized event lists hold, one entry a line:
		// "<child path, or . for the root> <Component>.<list field> <Component on the root>.<method>";
		// and the objects of the root's array fields, one element a line in order: "<child path> <Component>.<array field>"
		// (the same line names the object of a field that is no array); "<child path>" alone: an object the prefab holds
		// that the code reaches by position (GetChild); "<child path> <Component>.<property> <value>": a property's value
		// (e.g. a tween that waits to be started: TweenPosition.enabled false).
		static void ApplyPrefab(GameObject g, string file)
		{
			foreach (string line in File.ReadAllLines(file))
			{
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0 || w.Length > 3 || w[0].StartsWith("#")) continue;
				if (w.Length == 1) { g.transform.Find(w[0]); continue; }
				string[] field = w[1].Split('.');
				GameObject child = w[0] == "." ? g : g.transform.Find(w[0]).gameObject;
				if (w.Length == 2)
				{
					Component owner = g.GetComponent(Engine.FindBehaviourType(field[0]));
					System.Reflection.FieldInfo f = owner.GetType().GetField(field[1]);
					Type et = f.FieldType.GetElementType();
					if (et == null) { f.SetValue(owner, f.FieldType == typeof(GameObject) ? child : (object)child.GetComponent(f.FieldType)); continue; }
					Array old = (Array)f.GetValue(owner) ?? Array.CreateInstance(et, 0);
					Array arr = Array.CreateInstance(et, old.Length + 1);
					old.CopyTo(arr, 0);
					arr.SetValue(et == typeof(GameObject) ? child : (object)child.GetComponent(et), old.Length);
					f.SetValue(owner, arr);
					continue;
				}
				if (w[2].IndexOf('.') < 0)
				{
					Component vc = child.GetComponent(Engine.FindBehaviourType(field[0]));
					System.Reflection.PropertyInfo p = vc.GetType().GetProperty(field[1]);
					p.SetValue(vc, Convert.ChangeType(w[2], p.PropertyType, CultureInfo.InvariantCulture));
					continue;
				}
				string[] method = w[2].Split('.');
				Component c = child.GetComponent(Engine.FindBehaviourType(field[0]));
				IList list = (IList)c.GetType().GetField(field[1]).GetValue(c);
				list.Add(Activator.CreateInstance(list.GetType().GetGenericArguments()[0], g.GetComponent(Engine.FindBehaviourType(method[0])), method[1]));
			}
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
		public static Object[] LoadAll(string path) { return new Object[0]; }
		public static Object[] LoadAll(string path, Type type) { return (Object[])Array.CreateInstance(type, 0); }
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
