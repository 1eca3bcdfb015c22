/*
 * Converts between numeric text and numbers for data kept as strings. It parses with empty meaning
 * zero, adds or subtracts and formats the result back, compares against a number, and splits or
 * joins comma-separated lists. The GetIntValue, GetLongValue and GetFloatValue parsers sit under
 * most other methods, so their rules on null, empty and malformed text hold throughout. Float text
 * is read and written with the invariant culture so values round-trip on any device. The class
 * also formats a count of seconds as clock-style time.
 */
using System;

public class StringUtils
{

    /// <summary>
    /// Null or empty gives 0. Any other text goes to int.Parse, which throws on non-numeric or
    /// out-of-range text rather than returning 0.
    /// </summary>
    public static int GetIntValue(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return 0;
        }
        return int.Parse(s);
    }

    public static long GetLongValue(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return 0;
        }
        return long.Parse(s);
    }

	
	/// <summary>
	/// Matches without regard to case by calling ToLower on both sides. An empty source gives
	/// false, and a null target or element throws when ToLower is called on it. The loop keeps
	/// running after a match.
	/// </summary>
	public static  bool IsInArray(string target, string[] source) 
	{
		bool b = false;
		foreach (string s in source) { 
			if(target.ToLower().Equals(s.ToLower())){
				b = true;
			}
		}
		return b;
	}   
   
    public static float GetFloatValue(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return 0;
        }
        // Every "f" is removed, so "1.5f" parses as 1.5. Data writes a dot for the decimals on
        // every device, whatever its culture.
        return float.Parse(s.Replace("f", string.Empty), System.Globalization.CultureInfo.InvariantCulture);
    }

    public static string IncreaseIntValue(string s, int i) {
        int v = GetIntValue(s) + i;
        return v.ToString();
    }

    /// <summary>
    /// Round-trips through text: "5" and 3 give "8", then 8.
    /// </summary>
    public static int IncreaseIntValueToInt(string s, int i) {
        return GetIntValue(IncreaseIntValue(s, i));
    }

    public static int DecreaseIntValueToInt(string s, int i) {
        return GetIntValue(DecreaseIntValue(s, i));
    }

    public static string DecreaseIntValue(string s, int i)
    {
        int v = GetIntValue(s) - i;
        return v.ToString();
    }

    /// <summary>
    /// Formats with the invariant culture so the result parses back through GetFloatValue: "1.5"
    /// plus 0.25 gives "1.75".
    /// </summary>
    public static string IncreaseFloatValue(string s, float i) {
        float v = GetFloatValue(s) + i;
        return v.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static string DecreaseFloatValue(string s, float i) {
        float v = GetFloatValue(s) - i;
        return v.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static int[] StringToIntArray(string source)
    {
        return StringToIntArray(source, ',');
    }

    public static float[] StringToFloatArray(string source)
    {
        return StringToFloatArray(source, ',');
    }
	
	/// <summary>
	/// Joins with commas and no trailing comma: {"a","b","c"} gives "a,b,c". An empty array gives
	/// an empty string.
	/// </summary>
	public static string ArrayToString(string[] x) {
		string result = string.Empty;
		int length = x.Length;
		for(int i=0;i<length;i++) {
			if(i == length -1) {
				result += x[i];
			}
			else {
				result = result + x[i] + ",";
			}
		}
        return result;
	}
	
	
	
	public static string ArrayToString(int[] x) {
		string result = string.Empty;
		int length = x.Length;
		for(int i=0;i<length;i++) {
			if(i == length -1) {
				result += x[i];
			}
			else {
				result = result + x[i] + ",";
			}
		}
        return result;
	}

    /// <summary>
    /// Each piece keeps its index. Empty pieces are skipped and stay 0, so "1,,3" gives {1, 0, 3}
    /// and an empty source gives {0}. A whitespace-only piece trims to empty and also reads as 0.
    /// </summary>
    public static float[] StringToFloatArray(string source, char delimiter)
    {
        string[] subStrings = source.Split(delimiter);
        float[] array = new float[subStrings.Length];
        for (int i = 0; i < subStrings.Length; i++)
        {
            if (string.IsNullOrEmpty(subStrings[i]))
            {
                continue;
            }
            array[i] = GetFloatValue(subStrings[i].Trim());
        }
        return array;
    }

    /// <summary>
    /// Follows the same rules as the float version: " 4, ,6" gives {4, 0, 6}. A null source throws
    /// on Split.
    /// </summary>
    public static int[] StringToIntArray(string source, char delimiter)
    {
        string[] subStrings = source.Split(delimiter);
        int[] array = new int[subStrings.Length];
        for (int i = 0; i < subStrings.Length; i++)
        {
            if (string.IsNullOrEmpty(subStrings[i]))
            {
                continue;
            }
            array[i] = GetIntValue(subStrings[i].Trim());
        }
        return array;
    }
    /**
     * 把时间统一由秒转换为时分秒的格式输出
     * pram: sec 秒数
     * pram: showZero 是否补零显示 01:05 or 1:5
    */
    public static string GetTimeFromSecond(int sec, bool showZero)
    {
        // Hours appear only when non-zero, while minutes always appear. 3725 gives "01:02:05" with
        // showZero and "1:2:5" without; 65 gives "01:05" or "1:5".
        string texts = string.Empty;
        int seconds = sec;
        int hours = seconds / 3600;
        if (hours > 0)
        {
            if (showZero && hours < 10)
            {
                texts = texts + "0";
            }
            texts = texts + hours.ToString() + ":";
        }
        seconds = seconds % 3600;

        // Zero minutes always print as "00:" whatever showZero says, so 5 seconds without showZero
        // gives "00:5".
        int minutes = seconds / 60;
        if (minutes > 0)
        {
            if (showZero && minutes < 10)
            {
                texts = texts + "0";
            }
            texts = texts + minutes.ToString() + ":";
        }
        else
            texts = texts + "00:";
        seconds = seconds % 60;
        if (showZero && seconds < 10)
        {
            texts = texts + "0";
        }
        texts = texts + seconds.ToString();
        return texts;
    }

    /// <summary>
    /// Every square bracket is removed, not only the outer pair, so "[1,[2],3]" flattens to {1, 2,
    /// 3}.
    /// </summary>
    public static int[] ParseArray(string array)
    {
        string s = array.Replace("[", string.Empty);
        s = s.Replace("]", string.Empty).Trim();
        return StringToIntArray(s);
    }

    /// <summary>
    /// Empty text counts as 0, so IsLessThenIntValue("", 1) is true.
    /// </summary>
    public static bool IsLessThenIntValue(string s, int t)
    {
        if (GetIntValue(s) < t)
        {
            return true;
        }
        return false;
    }

    public static bool IsLargerThenIntValue(string s, int t)
    {
        if (GetIntValue(s) > t)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns 1, 0 or -1 by comparing the parsed value with t. Text that fails to parse throws
    /// instead of being compared.
    /// </summary>
    public static int CompareToIntValue(string s, int t)
    {
        int sv = GetIntValue(s);
        if (sv > t)
        {
            return 1;
        }
        else if (sv == t)
        {
            return 0;
        }
        return -1;
    }

    public static bool IsLessThenLongValue(string s, long t)
    {
        if (GetLongValue(s) < t)
        {
            return true;
        }
        return false;
    }

    public static bool IsLargerThenLongValue(string s, long t)
    {
        if (GetLongValue(s) > t)
        {
            return true;
        }
        return false;
    }

    public static int CompareToLongValue(string s, long t)
    {
        long sv = GetLongValue(s);
        if (sv > t)
        {
            return 1;
        }
        else if (sv == t)
        {
            return 0;
        }
        return -1;
    }

    public static bool IsLessThenFloatValue(string s, float t)
    {
        if (GetFloatValue(s) < t)
        {
            return true;
        }
        return false;
    }

    public static bool IsLargerThenFloatValue(string s, float t)
    {
        if (GetFloatValue(s) > t)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// If either side is NaN, neither test holds and -1 is returned.
    /// </summary>
    public static int CompareToFloatValue(string s, float t)
    {
        float sv = GetFloatValue(s);
        if (sv > t)
        {
            return 1;
        }
        else if (sv == t)
        {
            return 0;
        }
        return -1;
    }
}
