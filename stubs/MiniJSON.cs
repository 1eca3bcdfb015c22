// Stand-in for the public MiniJSON script (its older variant): decodes JSON text into Hashtable,
// ArrayList, string, double, bool and null.
using System.Collections;
using System.Globalization;
using System.Text;

public class MiniJSON
{
	/// <summary>The value the text holds, or null when it is not JSON.</summary>
	public static object jsonDecode(string json)
	{
		if (json == null) return null;
		int i = 0;
		bool ok = true;
		object value = Parse(json, ref i, ref ok);
		return ok ? value : null;
	}

	static void Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

	static object Parse(string s, ref int i, ref bool ok)
	{
		Skip(s, ref i);
		if (i >= s.Length) { ok = false; return null; }
		char c = s[i];
		if (c == '{')
		{
			Hashtable table = new Hashtable();
			i++;
			Skip(s, ref i);
			if (i < s.Length && s[i] == '}') { i++; return table; }
			while (ok)
			{
				Skip(s, ref i);
				string key = i < s.Length && s[i] == '"' ? ParseString(s, ref i, ref ok) : null;
				Skip(s, ref i);
				if (key == null || i >= s.Length || s[i] != ':') { ok = false; break; }
				i++;
				table[key] = Parse(s, ref i, ref ok);
				Skip(s, ref i);
				if (i < s.Length && s[i] == ',') { i++; continue; }
				if (i < s.Length && s[i] == '}') { i++; break; }
				ok = false;
			}
			return table;
		}
		if (c == '[')
		{
			ArrayList list = new ArrayList();
			i++;
			Skip(s, ref i);
			if (i < s.Length && s[i] == ']') { i++; return list; }
			while (ok)
			{
				list.Add(Parse(s, ref i, ref ok));
				Skip(s, ref i);
				if (i < s.Length && s[i] == ',') { i++; continue; }
				if (i < s.Length && s[i] == ']') { i++; break; }
				ok = false;
			}
			return list;
		}
		if (c == '"') return ParseString(s, ref i, ref ok);
		if (string.CompareOrdinal(s, i, "true", 0, 4) == 0) { i += 4; return true; }
		if (string.CompareOrdinal(s, i, "false", 0, 5) == 0) { i += 5; return false; }
		if (string.CompareOrdinal(s, i, "null", 0, 4) == 0) { i += 4; return null; }
		int start = i;
		while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
		double d;
		if (i == start || !double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { ok = false; return null; }
		return d;
	}

	static string ParseString(string s, ref int i, ref bool ok)
	{
		StringBuilder sb = new StringBuilder();
		i++;
		while (i < s.Length && s[i] != '"')
		{
			char c = s[i++];
			if (c != '\\') { sb.Append(c); continue; }
			if (i >= s.Length) break;
			char e = s[i++];
			switch (e)
			{
				case 'n': sb.Append('\n'); break;
				case 't': sb.Append('\t'); break;
				case 'r': sb.Append('\r'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u':
					if (i + 4 > s.Length) { ok = false; return null; }
					sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
					i += 4;
					break;
				default: sb.Append(e); break;
			}
		}
		if (i >= s.Length) { ok = false; return null; }
		i++;
		return sb.ToString();
	}
}
