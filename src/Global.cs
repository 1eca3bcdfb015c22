using System;
using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>Settings and helpers the whole game shares: the build flag, the last server, time and JSON.</summary>
public class Global
{
	/// <summary>A developer build: the dev sign-in is shown and logs are written.</summary>
	public static bool DEV = true;

	public static int LAST_SERVER = 0;

	/// <summary>The server's clock less this device's, in seconds, from the last reply that told it.</summary>
	public static volatile int ServerTimeOffset = 0;

	/// <summary>This device's time, in seconds since 1970.</summary>
	public static int getTimestamp()
	{
		return (int)Common.GetUnixTime();
	}

	/// <summary>The server's time, in seconds since 1970.</summary>
	public static int getServerTimestamp()
	{
		return getTimestamp() + ServerTimeOffset;
	}

	public static DateTime getDateTime(int timestamp)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp).ToLocalTime();
	}

	public static string getTimeData(int timestamp)
	{
		return getDateTime(timestamp).ToString("yyyy-MM-dd HH:mm");
	}

	/// <summary>This device's id, for the sign-in with a local account.</summary>
	public static string GetUC()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static bool JsonDataContainsKey(JsonData data, string key)
	{
		return data != null && data.IsObject && ((IDictionary)data).Contains(key);
	}

	public static int BinarySearch(int[] values, int key)
	{
		return GameUtils.binarySearch(values, key);
	}
}
