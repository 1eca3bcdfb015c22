// Stand-in for the hot-fix resource manager (ResmgrNative, LocalVersion).
using System;
using System.Collections.Generic;

public class LocalVersion
{
	public class ResInfo
	{
		public void Download(Action<ResInfo, Exception> onDown, bool updateVersion) { throw new NotImplementedException(); }
	}
}

public class ResmgrNative
{
	public class TaskState
	{
		public int downloadsize;
		public float per() { throw new NotImplementedException(); }
		public void Clear() { throw new NotImplementedException(); }
	}

	static ResmgrNative instance;
	public static ResmgrNative Instance { get { return instance ?? (instance = new ResmgrNative()); } }
	public TaskState taskState = new TaskState();

	public void BeginInit(string url, Action<Exception> onInit, List<string> groups, int threads, bool checkVersion) { throw new NotImplementedException(); }
	public void Update() { throw new NotImplementedException(); }
	public List<LocalVersion.ResInfo> GetNeedDownloadRes(List<string> groups) { throw new NotImplementedException(); }
	public int GetTaskCount() { throw new NotImplementedException(); }
	public int GetRunnerCount() { throw new NotImplementedException(); }
	public void WaitForTaskFinish(Action onFinish) { throw new NotImplementedException(); }
}
