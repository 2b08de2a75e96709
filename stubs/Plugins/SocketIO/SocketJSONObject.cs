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
		if (string.IsNullOrWhiteSpace(json)) { return; }
		int pos = 0;
		SocketJSONObject parsed;
		try { parsed = Parse(json, ref pos); }
		catch (System.Exception) { return; }
		type = parsed.type; list = parsed.list; keys = parsed.keys; text = parsed.text;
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

	static void Quote(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') { sb.Append("\\u").Append(((int)c).ToString("x4")); }
					else { sb.Append(c); }
					break;
			}
		}
		sb.Append('"');
	}

	static void SkipSpace(string s, ref int p) { while (p < s.Length && char.IsWhiteSpace(s[p])) { p++; } }

	static SocketJSONObject Parse(string s, ref int p)
	{
		SkipSpace(s, ref p);
		char c = s[p];
		if (c == '{')
		{
			SocketJSONObject o = new SocketJSONObject(Type.OBJECT);
			p++;
			SkipSpace(s, ref p);
			if (s[p] == '}') { p++; return o; }
			while (true)
			{
				SkipSpace(s, ref p);
				string key = ParseString(s, ref p);
				SkipSpace(s, ref p);
				p++; // ':'
				o.AddField(key, Parse(s, ref p));
				SkipSpace(s, ref p);
				if (s[p++] == '}') { return o; }
			}
		}
		if (c == '[')
		{
			SocketJSONObject a = new SocketJSONObject(Type.ARRAY);
			p++;
			SkipSpace(s, ref p);
			if (s[p] == ']') { p++; return a; }
			while (true)
			{
				a.Add(Parse(s, ref p));
				SkipSpace(s, ref p);
				if (s[p++] == ']') { return a; }
			}
		}
		if (c == '"') { return Str(ParseString(s, ref p)); }
		if (string.CompareOrdinal(s, p, "true", 0, 4) == 0) { p += 4; return Bool(true); }
		if (string.CompareOrdinal(s, p, "false", 0, 5) == 0) { p += 5; return Bool(false); }
		if (string.CompareOrdinal(s, p, "null", 0, 4) == 0) { p += 4; return new SocketJSONObject(Type.NULL); }
		int start = p;
		while (p < s.Length && "+-0123456789.eE".IndexOf(s[p]) >= 0) { p++; }
		if (p == start) { throw new System.FormatException("bad JSON at " + p); }
		return Num(s.Substring(start, p - start));
	}

	static string ParseString(string s, ref int p)
	{
		StringBuilder sb = new StringBuilder();
		p++; // opening quote
		while (s[p] != '"')
		{
			char c = s[p++];
			if (c != '\\') { sb.Append(c); continue; }
			char e = s[p++];
			switch (e)
			{
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u': sb.Append((char)int.Parse(s.Substring(p, 4), NumberStyles.HexNumber)); p += 4; break;
				default: sb.Append(e); break;
			}
		}
		p++; // closing quote
		return sb.ToString();
	}
}
