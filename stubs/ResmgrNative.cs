// Stand-in for the hot-fix resource manager (ResmgrNative, with its version list LocalVersion): a
// small downloader over HTTP. A version list, "version.txt" on the server (under the address given
// to BeginInit) and in persistentDataPath, names one file a line: "path group size hash".
// BeginInit reads the server's list; GetNeedDownloadRes names the files of the wanted groups whose
// hash differs from the local list; Download fetches a file on a runner thread and hands its bytes
// to the callback. Every callback runs on the main thread, from Update(). A failed download is
// reported to its callback and tried again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>A version list: each file's group, size and hash, by path.</summary>
public class LocalVersion
{
	public const string FileName = "version.txt";

	public class ResInfo
	{
		public string path;
		public string group;
		public int size;
		public string hash;
		/// <summary>The downloaded bytes, while the callback runs.</summary>
		public byte[] data;

		public void Download(Action<ResInfo, Exception> onDown, bool updateVersion)
		{
			ResmgrNative.Instance.AddTask(this, onDown, updateVersion);
		}

		public override string ToString() { return path + " " + group + " " + size + " " + hash; }
	}

	public Dictionary<string, ResInfo> files = new Dictionary<string, ResInfo>();

	public static LocalVersion Parse(string text)
	{
		LocalVersion v = new LocalVersion();
		foreach (string line in text.Split('\n')) {
			string[] f = line.Trim().Split(' ');
			if (f.Length == 4)
				v.files[f[0]] = new ResInfo { path = f[0], group = f[1], size = int.Parse(f[2]), hash = f[3] };
		}
		return v;
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		foreach (ResInfo r in files.Values)
			sb.Append(r).Append('\n');
		return sb.ToString();
	}
}

public class ResmgrNative
{
	/// <summary>The progress of the downloads since Clear(): files and bytes.</summary>
	public class TaskState
	{
		public int taskcount;
		public int donecount;
		public int tasksize;
		public int downloadsize;
		public float per() { return tasksize > 0 ? (float)downloadsize / tasksize : taskcount > 0 ? (float)donecount / taskcount : 0f; }
		public void Clear() { taskcount = donecount = tasksize = downloadsize = 0; }
		public override string ToString() { return "正在更新资源 " + donecount + "/" + taskcount + "（" + downloadsize + "/" + tasksize + " 字节）"; }
	}

	class Task
	{
		public LocalVersion.ResInfo info;
		public Action<LocalVersion.ResInfo, Exception> onDown;
		public bool updateVersion;
	}

	static ResmgrNative instance;
	public static ResmgrNative Instance { get { return instance ?? (instance = new ResmgrNative()); } }
	public TaskState taskState = new TaskState();
	public LocalVersion local = new LocalVersion();
	public LocalVersion server = new LocalVersion();

	readonly object gate = new object();
	readonly Queue<Task> tasks = new Queue<Task>();
	readonly Queue<Action> calls = new Queue<Action>();
	string url;
	int threads = 1;
	int runners;
	int pending;
	Action onFinish;

	static string LocalPath { get { return Path.Combine(Application.persistentDataPath, LocalVersion.FileName); } }

	/// <summary>
	/// Reads the local list (none when checkVersion is false, so every file counts as needed) and,
	/// on a worker thread, the server's list of the given groups; onInit gets the error, if any.
	/// </summary>
	public void BeginInit(string url, Action<Exception> onInit, List<string> groups, int threads, bool checkVersion)
	{
		this.url = url;
		this.threads = Math.Max(1, threads);
		lock (gate) {
			tasks.Clear();
			calls.Clear();
		}
		pending = 0;
		onFinish = null;
		local = checkVersion && File.Exists(LocalPath) ? LocalVersion.Parse(File.ReadAllText(LocalPath)) : new LocalVersion();
		new Thread(() => {
			Exception err = null;
			try {
				LocalVersion all = LocalVersion.Parse(Encoding.UTF8.GetString(Fetch(LocalVersion.FileName)));
				LocalVersion wanted = new LocalVersion();
				foreach (LocalVersion.ResInfo r in all.files.Values)
					if (groups.Contains(r.group))
						wanted.files[r.path] = r;
				server = wanted;
			} catch (Exception e) {
				err = e;
			}
			Post(() => onInit(err));
		}) { IsBackground = true }.Start();
	}

	/// <summary>The server's files of the groups that the local list lacks or holds with another hash.</summary>
	public List<LocalVersion.ResInfo> GetNeedDownloadRes(List<string> groups)
	{
		List<LocalVersion.ResInfo> need = new List<LocalVersion.ResInfo>();
		foreach (LocalVersion.ResInfo r in server.files.Values) {
			LocalVersion.ResInfo have;
			if (groups.Contains(r.group) && !(local.files.TryGetValue(r.path, out have) && have.hash == r.hash))
				need.Add(r);
		}
		return need;
	}

	internal void AddTask(LocalVersion.ResInfo info, Action<LocalVersion.ResInfo, Exception> onDown, bool updateVersion)
	{
		pending++;
		taskState.taskcount++;
		taskState.tasksize += info.size;
		lock (gate) {
			tasks.Enqueue(new Task { info = info, onDown = onDown, updateVersion = updateVersion });
			if (runners < threads) {
				runners++;
				new Thread(Run) { IsBackground = true }.Start();
			}
		}
	}

	/// <summary>The downloads waiting for a runner.</summary>
	public int GetTaskCount() { lock (gate) return tasks.Count; }

	public int GetRunnerCount() { lock (gate) return runners; }

	/// <summary>Calls onFinish from Update() once every download has been handed to its callback.</summary>
	public void WaitForTaskFinish(Action onFinish) { this.onFinish = onFinish; }

	/// <summary>Runs the callbacks that are due; call it from the main thread.</summary>
	public void Update()
	{
		while (true) {
			Action call;
			lock (gate) {
				if (calls.Count == 0)
					break;
				call = calls.Dequeue();
			}
			call();
		}
		if (onFinish != null && pending == 0) {
			Action f = onFinish;
			onFinish = null;
			f();
		}
	}

	void Run()
	{
		while (true) {
			Task t;
			lock (gate) {
				if (tasks.Count == 0) {
					runners--;
					return;
				}
				t = tasks.Dequeue();
			}
			try {
				byte[] data = Fetch(t.info.path);
				Post(() => Done(t, data));
			} catch (Exception e) {
				Post(() => t.onDown(t.info, e));
				Thread.Sleep(2000);
				lock (gate) tasks.Enqueue(t);
			}
		}
	}

	void Done(Task t, byte[] data)
	{
		taskState.donecount++;
		taskState.downloadsize += data.Length;
		t.info.data = data;
		t.onDown(t.info, null);
		t.info.data = null;
		if (t.updateVersion) {
			local.files[t.info.path] = t.info;
			File.WriteAllText(LocalPath, local.ToString());
		}
		pending--;
	}

	byte[] Fetch(string path)
	{
		using (WebClient client = new WebClient())
			return client.DownloadData(url + path);
	}

	void Post(Action call)
	{
		lock (gate) calls.Enqueue(call);
	}
}
