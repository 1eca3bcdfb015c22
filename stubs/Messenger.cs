// Stand-in for the public Unity "Messenger" event-bus script and its Callback delegates: named
// events with typed listeners, broadcast to every listener of the name.
using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

public static class Messenger
{
	static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	static void Add(string eventType, Delegate handler)
	{
		lock (eventTable)
		{
			Delegate d;
			eventTable.TryGetValue(eventType, out d);
			if (d != null && d.GetType() != handler.GetType())
				throw new InvalidOperationException("Listener for " + eventType + " has the wrong signature: " + handler.GetType().Name + " after " + d.GetType().Name);
			eventTable[eventType] = Delegate.Combine(d, handler);
		}
	}

	static void Remove(string eventType, Delegate handler)
	{
		lock (eventTable)
		{
			Delegate d;
			// Removing a listener from an event name that has no listeners returns quietly here,
			// whereas the public Messenger throws when asked to remove a listener from an event it
			// does not know.
			if (!eventTable.TryGetValue(eventType, out d)) return;
			d = Delegate.Remove(d, handler);
			if (d == null) eventTable.Remove(eventType); else eventTable[eventType] = d;
		}
	}

	static T Get<T>(string eventType) where T : class
	{
		lock (eventTable)
		{
			Delegate d;
			if (!eventTable.TryGetValue(eventType, out d))
				throw new InvalidOperationException("Broadcasting " + eventType + " with no listener");
			T typed = d as T;
			if (typed == null) throw new InvalidOperationException("Broadcasting " + eventType + " with the wrong signature");
			return typed;
		}
	}

	public static bool IsListenerExist(string eventType) { lock (eventTable) return eventTable.ContainsKey(eventType); }
	/// <summary>
	/// This drops every event, while the public Messenger's Cleanup keeps the events marked as
	/// permanent.
	/// </summary>
	public static void Cleanup() { lock (eventTable) eventTable.Clear(); }

	public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
	public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Add(eventType, handler); }

	public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Remove(eventType, handler); }

	public static void Broadcast<T>(string eventType, T arg1) { Get<Callback<T>>(eventType)(arg1); }
	public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) { Get<Callback<T, U, V>>(eventType)(arg1, arg2, arg3); }
}
