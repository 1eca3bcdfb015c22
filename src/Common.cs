using System;
using System.Threading;

/// <summary>Time and serial numbers for the message boxes; safe on the socket's receive thread.</summary>
public class Common
{
	private static int serial;

	/// <summary>Seconds since 1970, UTC.</summary>
	public static long GetUnixTime()
	{
		return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	/// <summary>A serial number no other message of this run has.</summary>
	public static string GetSNInShort()
	{
		return Interlocked.Increment(ref serial).ToString();
	}
}
