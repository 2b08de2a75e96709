// Stand-in for the Unity SocketIO asset: its JSON tree class (SocketJSONObject, global namespace), with the
// members the game calls. ToString() writes compact JSON: numbers bare, strings quoted, so that
// int.Parse(x.GetField(k).ToString()) and x.GetField(k).str work as the game uses them.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class SocketJSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	Type type;
	List<SocketJSONObject> list;
	List<string> keys;
	string text; // STRING: the text; NUMBER: the literal as written

	public SocketJSONObject(Type t)
	{
		type = t;
		if (t == Type.ARRAY || t == Type.OBJECT) { list = new List<SocketJSONObject>(); }
		if (t == Type.OBJECT) { keys = new List<string>(); }
	}

	/// <summary>Parses JSON text; empty or unreadable text gives a NULL object (which turns into an
	/// OBJECT on AddField, or an ARRAY on Add).</summary>
	public SocketJSONObject(string json) : this(Type.NULL)
	{
		object value;
		if (string.IsNullOrWhiteSpace(json) || !JsonText.TryParse(json, out value)) { return; }
		SocketJSONObject parsed = From(value);
		type = parsed.type; list = parsed.list; keys = parsed.keys; text = parsed.text;
	}

	// A tree of the shared JSON reader's values (JsonText) as SocketJSONObjects.
	static SocketJSONObject From(object v)
	{
		if (v == null) { return new SocketJSONObject(Type.NULL); }
		if (v is string) { return Str((string)v); }
		if (v is bool) { return Bool((bool)v); }
		if (v is IDictionary<string, object>)
		{
			SocketJSONObject o = new SocketJSONObject(Type.OBJECT);
			foreach (KeyValuePair<string, object> e in (IDictionary<string, object>)v) { o.AddField(e.Key, From(e.Value)); }
			return o;
		}
		if (v is List<object>)
		{
			SocketJSONObject a = new SocketJSONObject(Type.ARRAY);
			foreach (object e in (List<object>)v) { a.Add(From(e)); }
			return a;
		}
		return Num(JsonText.Write(v));
	}

	static SocketJSONObject Str(string s) { SocketJSONObject o = new SocketJSONObject(Type.STRING); o.text = s ?? string.Empty; return o; }
	static SocketJSONObject Num(string literal) { SocketJSONObject o = new SocketJSONObject(Type.NUMBER); o.text = literal; return o; }
	static SocketJSONObject Bool(bool b) { SocketJSONObject o = new SocketJSONObject(Type.BOOL); o.text = b ? "true" : "false"; return o; }

	public string str { get { return type == Type.STRING ? text : null; } }

	public int Count { get { return list == null ? 0 : list.Count; } }

	public SocketJSONObject this[int index] { get { return list[index]; } }

	public SocketJSONObject this[string name] { get { return GetField(name); } }

	public static implicit operator bool(SocketJSONObject o) { return (object)o != null; }

	public SocketJSONObject GetField(string name)
	{
		if (keys == null) { return null; }
		int i = keys.IndexOf(name);
		return i < 0 ? null : list[i];
	}

	public bool HasField(string name) { return keys != null && keys.Contains(name); }

	public void RemoveField(string name)
	{
		if (keys == null) { return; }
		int i = keys.IndexOf(name);
		if (i >= 0) { keys.RemoveAt(i); list.RemoveAt(i); }
	}

	public void Add(SocketJSONObject obj)
	{
		if (list == null) { type = Type.ARRAY; list = new List<SocketJSONObject>(); }
		list.Add(obj ?? new SocketJSONObject(Type.NULL));
	}
	public void Add(string val) { Add(Str(val)); }
	public void Add(int val) { Add(Num(val.ToString(CultureInfo.InvariantCulture))); }
	public void Add(long val) { Add(Num(val.ToString(CultureInfo.InvariantCulture))); }
	public void Add(float val) { Add(Num(val.ToString("R", CultureInfo.InvariantCulture))); }
	public void Add(bool val) { Add(Bool(val)); }

	public void AddField(string name, SocketJSONObject obj)
	{
		if (keys == null) { type = Type.OBJECT; list = new List<SocketJSONObject>(); keys = new List<string>(); }
		keys.Add(name);
		list.Add(obj ?? new SocketJSONObject(Type.NULL));
	}
	public void AddField(string name, string val) { AddField(name, Str(val)); }
	public void AddField(string name, int val) { AddField(name, Num(val.ToString(CultureInfo.InvariantCulture))); }
	public void AddField(string name, long val) { AddField(name, Num(val.ToString(CultureInfo.InvariantCulture))); }
	public void AddField(string name, float val) { AddField(name, Num(val.ToString("R", CultureInfo.InvariantCulture))); }
	public void AddField(string name, bool val) { AddField(name, Bool(val)); }

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		Write(sb);
		return sb.ToString();
	}

	void Write(StringBuilder sb)
	{
		switch (type)
		{
			case Type.NULL: sb.Append("null"); break;
			case Type.NUMBER:
			case Type.BOOL: sb.Append(text); break;
			case Type.STRING: Quote(sb, text); break;
			case Type.ARRAY:
				sb.Append('[');
				for (int i = 0; i < list.Count; i++) { if (i > 0) { sb.Append(','); } list[i].Write(sb); }
				sb.Append(']');
				break;
			case Type.OBJECT:
				sb.Append('{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) { sb.Append(','); }
					Quote(sb, keys[i]);
					sb.Append(':');
					list[i].Write(sb);
				}
				sb.Append('}');
				break;
		}
	}

	static void Quote(StringBuilder sb, string s) { sb.Append(JsonText.Write(s)); }
}
