/*
 * Runs a loading screen built from the Prefab/Loading_scence_Root resource. Static entry points
 * create the prefab, set the target scene name and whether the progress bar shows, then start a
 * coroutine. One coroutine loads the scene by name. The other first opens an asset bundle, taken
 * from the persistent-data cache if present and otherwise from streaming assets, and then loads
 * the scene. Both hold scene activation until async progress reaches 0.9, updating the slider
 * every 0.3 seconds, while a repeating invoke animates the label's dots every 0.33 seconds.
 */
using UnityEngine;using System.IO;
using System.Collections;
using System.Collections.Generic;

public class ScenceLoading : MonoBehaviour
{
    /// <summary>
    /// Appended to the scene name to form the bundle file name, so "Level1" becomes
    /// "Level1.unity3d" inside the platform folder.
    /// </summary>
    public static string ScenceExtensionName = ".unity3d";

    private UILabel _label;
    private UI2DSprite _bg;

    /// <summary>
    /// Tick counter for the dot animation; it only grows, and the label uses ticks % 4.
    /// </summary>
    private int ticks = 0;
    private UISlider _processBar;

    private string jumpTarget;
    private GameObject from;

    void Awake()
    {
        // These child paths must exist in the prefab, because Find returns null for a missing
        // child and the GetComponent call would then throw.
        _label = gameObject.transform.Find("Container/TextLabel").GetComponent<UILabel>();
        _bg = gameObject.transform.Find("bg").GetComponent<UI2DSprite>();
        _processBar = gameObject.transform.Find("ProcessBar").GetComponent<UISlider>();
    }

    void Start()
    {
        // Starts the dot animation at once and repeats it every 0.33 seconds for as long as the
        // panel exists.
        InvokeRepeating("Loading", 0.0f, 0.33f);
    }

    /// <summary>
    /// Any platform other than the four listed keeps the initial "ios_scence" value, so that value
    /// is the fallback folder.
    /// </summary>
    public static string GetMojoByPlatform()
    {
        string mojo = "ios_scence";
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXEditor
            )
        {
            mojo = "ios_scence";
        }
        else if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.WindowsEditor
            )
        {
            mojo = "android_scence";
        }
        return mojo;
    }

    public void setAlpha(float alpha)
    {
        _bg.alpha = alpha;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setProcess(float process)
    {
        _processBar.value = process;
    }

    public float addProcess(float vol)
    {
        _processBar.value += vol;
        return _processBar.value;
    }


    void Loading()
    {
        ticks++;
        string str = "Loading";
        // Adds 0 to 3 dots, cycling each tick: with ticks = 5, 5 % 4 = 1 gives "Loading.".
        for (int i = 0; i < ticks % 4; i++)
        {
            str = str + ".";
        }
        _label.text = str;
    }

    /// <summary>
    /// Same as the three-argument overload, with the progress bar shown.
    /// </summary>
    public static void Loading(GameObject from, string to)
    {
        Loading(from, to, true);
    }

    /// <summary>
    /// Instantiate runs Awake, so the child references exist before setBar is called. jumpTarget
    /// must be set before StartWork because the coroutine reads it.
    /// </summary>
    public static void Loading(GameObject from, string to, bool hasProcessBar)
    {
        GameObject loadingPanel = (GameObject)Instantiate(Resources.Load("Prefab/Loading_scence_Root"));
        ScenceLoading loadingScence = loadingPanel.GetComponent<ScenceLoading>();
        loadingScence.jumpTarget = to;
        loadingScence.setBar(hasProcessBar);
        loadingScence.from = from;
        loadingScence.StartWork();
    }

    /// <summary>
    /// Builds the same panel as a plain mask, with no target scene and no coroutine, and returns it
    /// so the caller can remove it.
    /// </summary>
    public static GameObject CreateLoadingMask(float bgAlpha)
    {
        GameObject loadingPanel = (GameObject)Instantiate(Resources.Load("Prefab/Loading_scence_Root"));
        ScenceLoading loadingScence = loadingPanel.GetComponent<ScenceLoading>();
        loadingScence.setAlpha(bgAlpha);
        loadingScence.setBar(false);
        
        return loadingPanel;

    }

    public static GameObject CreateLoadingMask()
    {
        return CreateLoadingMask(1.0f);
    }

    public void StartWork()
    {        
        StartCoroutine("StartToLoadNewScence");
    }

    IEnumerator StartToLoadStreamScence()
    {
        // With jumpTarget "Level1" on Android this gives "android_scence/Level1.unity3d".
        string mojo = GetMojoByPlatform() + "/" + jumpTarget + ScenceExtensionName;
        WWW w = null;
        try
        {
            string localFile = Application.streamingAssetsPath + "/" + mojo;
            string cacheFile = Application.persistentDataPath + "/" + mojo;
            string targetFile = "file://";
            LoggerHelper.Log("Local File: " + localFile);
            LoggerHelper.Log("Cache File:" + cacheFile);
            // A copy in persistentDataPath takes precedence over the copy shipped in streaming
            // assets.
            if (File.Exists(cacheFile))
            {
                targetFile = targetFile + cacheFile;
            }
            else
            {
                targetFile = targetFile + localFile;
            }
            
            w = new WWW(targetFile);
            
        }
        catch (System.Exception err)
        {
            Debug.LogError(err);
        }
        
        yield return w;

        if(w.error != null)
        {
            new UITips(gameObject).show("Error", w.error.Normalize());
            Debug.LogError(w.error);            
            w.Dispose();
        }
        else if (w != null && w.isDone)
        {
            //load sucessfully
            AssetBundle loaded = w.assetBundle;
            var opt = Application.LoadLevelAsync(jumpTarget);
            // While activation is held, progress stops at 0.9, so the loop ends there instead of
            // waiting for 1.
            opt.allowSceneActivation = false;
            while (opt.progress < 0.9f)
            {
                setProcess(opt.progress);
                yield return new WaitForSeconds(0.3f);
            }
            opt.allowSceneActivation = true;
            w.Dispose();
            loaded.Unload(false);
            // Frees assets that nothing references any more after the switch.
            Resources.UnloadUnusedAssets();
        }
                
    }

    IEnumerator StartToLoadNewScence()
    {
        var opt = Application.LoadLevelAsync(jumpTarget);
        opt.allowSceneActivation = false;
        // The slider tops out just below 0.9: once progress reaches 0.9 the loop exits before
        // setProcess runs again.
        while (opt.progress < 0.9f)
        {
            LoggerHelper.Log(opt.progress.ToString());
            setProcess(opt.progress);
            yield return new WaitForSeconds(0.3f);
        }
        opt.allowSceneActivation = true;
        Resources.UnloadUnusedAssets();
    }

    public void setBar(bool state)
    {
        _processBar.gameObject.SetActive(state);
    }

    /// <summary>
    /// Unlike Loading, this goes through the asset-bundle coroutine and leaves the source object
    /// null.
    /// </summary>
    public static void LoadStreamU3dScence(string scenceName, bool hasProcessBar)
    {
        GameObject loadingPanel = (GameObject)Instantiate(Resources.Load("Prefab/Loading_scence_Root"));
        ScenceLoading loadingScence = loadingPanel.GetComponent<ScenceLoading>();
        loadingScence.jumpTarget = scenceName;
        loadingScence.setBar(hasProcessBar);
        loadingScence.from = null;
        loadingScence.LoadStreamScence();
    }


    void LoadStreamScence()
    {
        StartCoroutine("StartToLoadStreamScence");
    }


    /// <summary>
    /// Returns full paths of every file beneath path, depth first, with a folder's own files before
    /// those of its subfolders. A missing path makes GetFiles throw DirectoryNotFoundException.
    /// </summary>
    static string[] GetAllFiles(string path)
    {
        DirectoryInfo theFolder = new DirectoryInfo(path);
        FileInfo[] thefileInfo = theFolder.GetFiles();
        List<string> fileNames = new List<string>();

        foreach (FileInfo NextFile in thefileInfo)  //遍历文件
        {
            fileNames.Add(NextFile.FullName);
            Debug.Log("GET ALL FILES: " + NextFile.FullName);
        }


        DirectoryInfo[] directoryInfo = theFolder.GetDirectories();
        //遍历文件夹
        foreach (DirectoryInfo NextFolder in directoryInfo)
        {
            string[] CurrentFile = GetAllFiles(NextFolder.FullName);

            foreach (var file in CurrentFile)
            {
                fileNames.Add(file);
            }
        }
        return fileNames.ToArray();
    }


    
    
    
}
