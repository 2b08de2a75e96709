// Stand-in for the JSONObject class bundled with Soomla (global namespace): a JSON tree with the members the
// game calls (parse, GetField, str, [int], Count, compact ToString). Text that is not JSON gives a null node.
using System.Collections;
using System.Collections.Generic;

public class JSONObject
{
	readonly object value;

	internal JSONObject(object value, bool wrap)
	{
		this.value = value;
	}

	public JSONObject(Dictionary<string, string> dic)
	{
		var obj = new Dictionary<string, object>();
		if (dic != null)
		{
			foreach (var kv in dic) obj[kv.Key] = kv.Value;
		}
		value = obj;
	}

	public JSONObject(string str)
	{
		object v;
		value = JsonText.TryParse(str, out v) ? v : null;
	}

	public static JSONObject Create(string val)
	{
		return new JSONObject(val);
	}

	public JSONObject GetField(string name)
	{
		var obj = value as Dictionary<string, object>;
		object v;
		if (obj == null || name == null || !obj.TryGetValue(name, out v)) return null;
		return new JSONObject(v, true);
	}

	public string str
	{
		get { return value as string; }
	}

	public JSONObject this[int index]
	{
		get
		{
			var list = value as List<object>;
			if (list != null) return new JSONObject(list[index], true);
			var obj = value as Dictionary<string, object>;
			if (obj != null)
			{
				int i = 0;
				foreach (var kv in obj)
				{
					if (i++ == index) return new JSONObject(kv.Value, true);
				}
			}
			return null;
		}
	}

	public int Count
	{
		get
		{
			var c = value as ICollection;
			return c != null ? c.Count : 0;
		}
	}

	public override string ToString()
	{
		return JsonText.Write(value);
	}
}
