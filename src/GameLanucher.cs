/*
 * Runs app start-up: on first launch it copies the bundled database from streaming assets into
 * persistent storage, then checks the network and asks the server for version data. Start must
 * call Init before CheckFristRun, because the first-run test reads _FileList[0], which Init adds.
 * When the socket finishes, CheckUpdateComplete compares the static GameVersion and
 * ResourceVersion with local config. It then exits, downloads hotfix resources or loads the
 * Welcome scene. While downloading, CheckUpdateState polls ResmgrNative on a repeating invoke,
 * drives the progress bar and gives up after a long stall.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;

public class GameLanucher : MonoBehaviour
{

	/// <summary>
	/// This class only reads these, in CheckUpdateComplete. Left at 0, GameVersion fails the &gt; 1
	/// test, and ResourceVersion wins only against a negative stored resource_version.
	/// </summary>
	public static volatile int ResourceVersion = 0;
	public static volatile int GameVersion = 0;
	public static volatile string PreUpdateSQL;
	private UILabel _UpateState;
	private string UpdateServerAddress = "http://update.example/hotfix/ios/";

	private GameObject _studio_logo;

	private GameObject _ProcessPanel;

	private UISlider _processbar;

	/// <summary>
	/// Lets OnUpdateStart find and destroy the loading mask that CheckUpdateComplete created.
	/// </summary>
	private string _MaskName = string.Empty;

	/// <summary>
	/// Counts consecutive CheckUpdateState ticks with no change in downloaded size; DownloadSize
	/// holds the size from the tick before.
	/// </summary>
	private int ZooKeeper = 0;

	private int DownloadSize = 0;

	/// <summary>
	/// Each entry starts with a slash so it can be appended to both the source and the target
	/// folder path.
	/// </summary>
	private ArrayList _FileList = new ArrayList ();

	private string _DataBasePath = string.Empty;



	void Awake()
	{

		_studio_logo

			= this.gameObject.transform.Find ("studio_logo").gameObject;



		_ProcessPanel

			= this.gameObject.transform.Find ("Update_Process_Panel").gameObject;



		_UpateState = this.gameObject.transform.Find ("Update_Process_Panel/p/state_label")

			.GetComponent<UILabel> ();



		_processbar = _ProcessPanel.GetComponentInChildren<UISlider> ();
		
	}



	// Use this for initialization

	void Start ()
	{
		
		_ProcessPanel.SetActive (false);
		
		GameObject _AC = (GameObject)GameObject.Instantiate (Resources.Load ("Prefab/AudioCenter"));
		
		DontDestroyOnLoad (_AC);
		
		Init ();

		CheckFristRun ();

	}



	public void CheckFristRun ()
	{

		// Only the first listed file is tested; if it is present, the copy is skipped and start-up
		// moves straight on.
		if (!File.Exists (Application.persistentDataPath + _FileList [0])) {

			Debug.Log ("File Sysytem Is Not SYNCed.");

			StartCoroutine ("Sync");
			
			this.gameObject.transform.Find("FristRunning/Label").gameObject.SetActive(true);

		} else {

			RemoveStudioLogo ();

		}

	}

	void Init ()
	{

		_DataBasePath = Application.streamingAssetsPath;

		_FileList.Add ("/Swordman.sqlite");

		Swordman.Reset();

	}

	// Update is called once per frame

	void Update ()
	{

	}



	IEnumerator Sync ()
	{

		int count = _FileList.Count;

		for (var i = 0; i < count; i++) {

			String from = _DataBasePath + _FileList [i];	//原始包第一次打开时解包
			
			String to = Application.persistentDataPath + _FileList [i];
			
			if (!File.Exists (to)) {
				
				CheckTargetDir (to);

				// On iPhone the streaming-assets path is a plain file path. The loop breaks after
				// the first copy, which with the single list entry still copies everything.
				if (Application.platform == RuntimePlatform.IPhonePlayer) {

					File.WriteAllBytes (to, File.ReadAllBytes (from));

					NoICoudBackup (to);

					yield return new WaitForSeconds (1f);

					break;

				} else {

					WWW file = new WWW (from);

					yield return file;
				
					if (file.error != null) {

						new UITips (this.gameObject).show ("Error", file.error.Normalize ());

						Debug.LogError (file.error);

						file.Dispose ();

						// Without the database the start goes no further than this tip.
						yield break;

					} else if (file != null && file.isDone) {

						if (from.Contains ("://")) {
							
							File.WriteAllBytes (to, file.bytes);
							
						} else {
							
							File.WriteAllBytes (to, File.ReadAllBytes (from));
							
						}
						
						file.Dispose ();
						
					}

				}

			} else {

				Debug.Log ("Target File is Exist :" + to);

			}
				
		}

		RemoveStudioLogo ();

	}

	void CheckTargetDir (string target)
	{



		Debug.Log (target);



		if (!string.IsNullOrEmpty (target)) {

			// Example with '/' as separator: "/data/app/Swordman.sqlite" splits into "", "data",
			// "app" and the file name. The loop stops before the file name and creates "/data/"
			// and "/data/app/" when they are missing.
			string[] t = target.Split ('/');

			string path = string.Empty;

			for (int i = 0; i < t.Length - 1; i++) {

				path += t [i] + Path.DirectorySeparatorChar;

				if (string.IsNullOrEmpty (path)) 
					continue;
			
				if (!Directory.Exists (path))
					Directory.CreateDirectory (path);

			}

		}

	}
	
	void GotoUpdatePage ()
	{

		Exit ();
	}

	void Exit ()
	{

		Debug.Log ("Exit Application When Game Lanuch.");

		Application.Quit ();
		
	}


	public void RemoveStudioLogo ()
	{
		
		ApplicationInit.Init();
		
		Destroy (_studio_logo);

		// 检查网络连接状态
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			// With no network, the tip's callback is Exit and the return keeps the socket from
			// being opened.
			new UITips ()
				.hiddenButton (true)
					.show ("网络错误", "没有发现可用的网络，请打开网络并确保可访问互联网后再重试。", Exit)
					.hiddenButton (true);
			return;
		}
		TelsavanSocket s = TelsavanSocket.MakeSocketMessageBox (this.gameObject);
		
		s.AddOnFinished(CheckUpdateComplete);
		
		s.SendMessage(SystemCommand.GetSystemUpdateMessage());

	}

	void SystemInfoHandler(String msg,Exception err)
	{
		if (err == null){
			Debug.Log("SERVER INFO:" + msg);
		} else {
			Debug.Log(err.ToString());
		}
	}

	void IosUpgrade ()
	{		
		IosPlugin.RedirectToUpdatePage("APP_STORE_ID_PLACEHOLDER");
		Exit ();
	}

	void CheckUpdateComplete()
	{
		// OnDownloadComplete saves ResourceVersion under this key, so after a finished download
		// the next launch takes the no-update branch unless the server reports a higher version.
		int LocalResource_version = ConfigDao.getIntValue("resource_version");
		// resource is out of date, need to update
		if (GameVersion > 1) {
			new UITips ().hiddenButton(true).show("版本升级", "游戏版本已经升级，请更新。", GotoUpdatePage );
		} else if (ResourceVersion > LocalResource_version) {
			Debug.Log("Start to check hotfix resource list");
			_MaskName = ScenceLoading.CreateLoadingMask(0.75f).name;
			ResmgrNative.Instance.BeginInit(ConfigDao.getStringValue("update_server_address"), OnUpdateStart, GetWantList (), 1, true);
			// Polling starts before BeginInit calls back, so the stall timeout also covers a
			// BeginInit that fails or never answers.
			InvokeRepeating ("CheckUpdateState", .1f, .3f);
		} else {

			LoggerHelper.Log ("客户端无需更新。");
			//检查成功
			JumpToWelcome ();

		}
	}

	List<string> GetWantList ()
	{
		List<string> wantList = new List<string> ();
		string[] updateMojo = ConfigDao.getStringValue ("update_mojo").Split (',');
		foreach (var v in updateMojo) {
			wantList.Add (v);
		}
		return  wantList;
	}

	void OnUpdateStart(Exception err)
	{
		Debug.Log("Start to Update");
		Destroy (GameObject.Find(_MaskName));
		if (err == null) {
			ResmgrNative.Instance.taskState.Clear();
			_ProcessPanel.SetActive(true);
			var need_download = ResmgrNative.Instance.GetNeedDownloadRes (GetWantList());
			foreach (var v in need_download) {
				v.Download (new System.Action<LocalVersion.ResInfo, Exception> (UpdateHandler.FileHandler),true);
			}
			Debug.Log ("Task :" + ResmgrNative.Instance.GetTaskCount () + " | Runner :" + ResmgrNative.Instance.GetRunnerCount ());
			ResmgrNative.Instance.WaitForTaskFinish (OnDownloadComplete);
		} else {
			// The repeating CheckUpdateState keeps running after this error, so its stall timeout
			// later shows the failure tip and exits.
			Debug.Log("Happend Error When Check Hotfix :" + err.Message);
		}


	}

	void OnDownloadComplete()
	{

		ConfigDao.setIntValue("resource_version", ResourceVersion);

		//启动游戏
		//下载解压缩完毕
		StopCheckUpdateState ();

		Debug.Log ("Update Complete");

		JumpToWelcome ();

	}

	void JumpToWelcome()
	{
		//加载Welcome场景
		Application.LoadLevel ("Welcome");

	}

	void StopCheckUpdateState ()
	{

		if (IsInvoking ("CheckUpdateState"))
			CancelInvoke ("CheckUpdateState");

	}

	void CheckUpdateState ()
	{

		this.gameObject.transform.Find("FristRunning/Label").gameObject.SetActive(false);
		
		ResmgrNative.Instance.Update ();

		// 处理超时问题
		if (DownloadSize == ResmgrNative.Instance.taskState.downloadsize) {
			//没有下载动作
			ZooKeeper++;
		} else {
			//开始下载
			ZooKeeper = 0;
			DownloadSize = ResmgrNative.Instance.taskState.downloadsize;
			
		}
		
		// Ticks come every 0.3 s and ZooKeeper must exceed 300 (300 * 0.2 = 60 is not > 60). So
		// the tip appears after 301 ticks without progress, about 90 seconds.
		if ((ZooKeeper * 0.2f) > 60) {
			//服务器没有响应 //网络可能已经丢失
			new UITips ()
				.hiddenButton (true)
					.show ("网络错误", "游戏更新时发生错误，请稍后再尝试。", Exit);
			StopCheckUpdateState ();
			return;
		}

		// The panel turns on only in a successful OnUpdateStart; before that, only the timeout
		// check runs.
		if (!_ProcessPanel.activeSelf)
			return;

		_UpateState.text = ResmgrNative.Instance.taskState.ToString ();
		_processbar.value = ResmgrNative.Instance.taskState.per ();

	}

	void NoICoudBackup (string path)
	{

		if (Application.platform == RuntimePlatform.IPhonePlayer) {

			IosPlugin.NoCloud (path);
		}

	}
	
	void CheckResource ()
	{

		UpdateServerAddress = ConfigDao.getStringValue ("update_server_address");

	}
}
