/*
 * Runs the title and login screen. Start begins the login through the SDK and shows the dev button
 * only when Global.DEV is set. ShowLoginServer fills in the last saved server. tryLogin sends the
 * game-server login and starts the progress bar. On success, OnLoginGameServerComplete saves the
 * credentials and sends the player info requests, then GetInfo saves the server. No sooner than 3
 * timestamp units after loading began, doGo moves to the Register scene for a player whose School
 * is 0, or to GameMaster otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Welcome : MonoBehaviour {

	WWW w;

	ArrayList updateList;
	
	bool startUpdate = false;

	int downloadRecord = 0;

	float downloadProcess = 0;

	GameObject _bg;

    GameObject _weiboLogin;
    GameObject _tencentLogin;
    GameObject _devLogin;
    GameObject _LoginServerPanel;

    SocketManager _socket;

    private bool listInit = false;

    private TweenScale _accTs;

    private UIProgressBar _loadingBar;

    private long checkStamp = System.DateTime.Now.Ticks;

    /// <summary>
    /// Denominator of the progress bar: 6 from tryLogin, then reset to the queued message count
    /// plus 2.
    /// </summary>
    private int _retMax;

    /// <summary>
    /// doGo is delayed until Global.getTimestamp reaches this value, which startLoading sets to its
    /// start plus 3.
    /// </summary>
    private int _MinTimestemp;

    /// <summary>
    /// Numerator of the progress bar. It is public static, so code outside this class may change
    /// it.
    /// </summary>
    public static volatile int retCount;

    /// <summary>
    /// Account text that ShowLoginServer copies into the Acc label.
    /// </summary>
    public static volatile string acc = string.Empty;

	void  Awake (){
        ApplicationInit.Init();
        ApplicationInit.uiRoot = gameObject;
        _bg = GameObject.Find("welcome_bg");
        _socket = SocketManager.GetInstance();
        _LoginServerPanel = transform.Find("LoginServer").gameObject;           
	}

	void  Start (){
        _accTs = transform.Find("Acc/Anchor").GetComponent<TweenScale>();
        _loadingBar = transform.Find("Loading/LoadingBar").GetComponent<UIProgressBar>();




		LoginGroup();

        if (Global.DEV)
        {
            transform.Find("LoginServer/dev_button").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("LoginServer/dev_button").gameObject.SetActive(false);
        }


        AudioCentre.INSTANCE.PlayBackgroundMusic("main_title");
	}

   
    public void LoginDev()
    {
        UserInfo.setSSOChannel(2);
        // UnityEngine.Random's int overload excludes the maximum, so the dev ID is an 8-digit
        // number from 10000000 to 99999998.
        UserInfo.setSSOID(Random.Range(10000000, 99999999).ToString());

        UserInfo.setName("测试用户");

        // Base time to which a login reply's tvaild is later added.
        UserInfo.tokenVaild = Time.realtimeSinceStartup;

        UserInfo.save();

        TelsavanSocket.SendSingleMessage(gameObject, SwordmanCommand.UserLoginGroup(), ShowLoginServer);
    }


    public void LoginGroup()
    {

        LJSDK.Instance.Login("login");
    }

    public void ShowLoginServer()
    {
        Transform _loginTrans = gameObject.transform.Find("LoginServer");

        _loginTrans.gameObject.SetActive(true);
        _loginTrans.Find("login_button").gameObject.SetActive(true);

        Server server = ServerDao.getServer(PlayerPrefs.GetInt("global.server.id"));

        if(server.id != 0)
        {
            _loginTrans.Find("server_label").gameObject.SetActive(true);
            _loginTrans.Find("server_label/name_label").gameObject.GetComponent<UILabel>().text = server.name;
            _loginTrans.Find("server_label/status_label").gameObject.GetComponent<UILabel>().text = ServerDao.getServerStatus(server.status);
        }
        gameObject.transform.Find("Acc/Anchor/Label").GetComponent<UILabel>().text = acc;
    }

    public void showAcc()
    {
        transform.Find("Acc").gameObject.SetActive(true);
        // Clears any hideAcc that closeAcc added, so opening the panel does not hide it again. It
        // also keeps the callbacks from piling up over repeated open and close.
        _accTs.onFinished.Clear();
        _accTs.enabled = true;
        _accTs.PlayForward();
        _accTs.ResetToBeginning();
    }

    public void closeAcc()
    {
        _accTs.onFinished.Add(new EventDelegate(hideAcc));
        _accTs.PlayReverse();
        _accTs.ResetToBeginning();
    }

    private void hideAcc()
    {
        transform.Find("Acc").gameObject.SetActive(false);
    }

	public void tryLogin(){

        TelsavanSocket ys = TelsavanSocket.MakeSocketMessageBox(gameObject);
     
        ys.AddOnFinished(OnLoginGameServerComplete);

        ys.SendMessage(SwordmanCommand.UserLoginServer());

        UserInfo.tokenVaild = Time.realtimeSinceStartup;
		showAcc();

        // The bar starts at 1 of 6, about 0.17.
        retCount = 1;
        _retMax = 6;
        startLoading();
	}

    private void OnLoginGameServerComplete()
    {
        UserInfo.setName(UserInfo.name);
        UserInfo.setToken(UserInfo.token);
        UserInfo.setRc4Code(UserInfo.rc4);

        UserInfo.save();

        LoggerHelper.Log("Login Game Server Complete");
		
        TelsavanSocket ys = TelsavanSocket.MakeSocketMessageBox(gameObject);
        

        ys.AddMessage(SwordmanCommand.GetPlayerInfo());
        ys.AddMessage(SwordmanCommand.GetResouceInfo());
        ys.AddMessage(SwordmanCommand.GetGearsInfo());
        ys.AddMessage(SwordmanCommand.GetEquipmentInfo());


        // If GetMessageCount reports the four messages, the bar's denominator becomes 6.
        _retMax = ys.GetMessageCount() +  2;

        ys.SendMessageWithAction(GetInfo);
    }

    public void GetInfo(string act, System.Exception err)
    {
        if (err == null)
        {
            Server server = ServerDao.getServerByIp(_socket.getIp(), _socket.getPort());
            Global.LAST_SERVER = server.id;

            PlayerPrefs.SetInt("global.server.id", Global.LAST_SERVER);
            PlayerPrefs.Save();

            // The remaining wait, in getTimestamp units, is handed to Invoke as seconds. A minimum
            // 3 ahead with 1 already passed gives a 2-second delay.
            int remainTimestamp = _MinTimestemp - Global.getTimestamp();

            if (remainTimestamp > 0)
            {
                Invoke("doGo",remainTimestamp);
            }
            else
            {
                doGo();
            }
           
        }
        else
        {
            // On failure the account panel closes, the loading UI hides and bar updates stop, so
            // tryLogin can run again.
            closeAcc();
            transform.Find("Loading").gameObject.SetActive(false);
            CancelInvoke("checkLoading");
        }
    }

    private void doGo()
    {

        // Advances the bar and redraws it at once, and loads the next scene one second later.
        retCount++;
        checkLoading();

        Invoke("nextScence",1.0f);
    }

    private void nextScence()
    {
        if (StringUtils.GetIntValue(Swordman.Instance.School) == 0)
        {
            ScenceLoading.Loading(gameObject,"Register");
        }
        else
        {
            Server server = ServerDao.getServer(Global.LAST_SERVER);

            // Reports the chosen server and player details to the SDK before the game scene loads.
            LJSDK.Instance.setExtData("enterServer", Swordman.Instance.Uid, Swordman.Instance.ScreemName, int.Parse(Swordman.Instance.Lv), server.id, server.name, int.Parse(Swordman.Instance.Coin), int.Parse(Swordman.Instance.Vip), Swordman.Instance.Guild);

            ScenceLoading.Loading(gameObject,"GameMaster");
        }
    }

    private void startLoading()
    {
        transform.Find("Loading").gameObject.SetActive(true);
        // Redraws the bar every 0.1 s until GetInfo reports an error and cancels it.
        InvokeRepeating("checkLoading", 0.1f, 0.1f);
        _MinTimestemp = Global.getTimestamp() + 3;

    }

    private void checkLoading()
    {
        // The 1.0f turns this into float division: 3 of 6 gives 0.5, where integer division would
        // give 0.
        _loadingBar.value = (retCount * 1.0f)/_retMax;
    }

    private void Out()
    {
        LoggerHelper.Log("try to quit");
        Application.Quit();
    }

    public void showServerList()
    {
        GameObject _loginServer = _LoginServerPanel;

        _loginServer.SetActive(true);
        _loginServer.transform.Find("login_button").gameObject.SetActive(true);
        
        _loginServer.transform.Find("server_label").gameObject.SetActive(false);
        _loginServer.transform.Find("server_list").gameObject.SetActive(true);
        // The list is built once; later calls only switch panel visibility.
        if(!listInit)
        {
            listInit = true;

            Dictionary<int, Server> list = ServerDao.getServerList();
            int lastId = 0;
            if(PlayerPrefs.HasKey("global.server.id"))
            {
                lastId = PlayerPrefs.GetInt("global.server.id");

                // The last-server row is filled only when a saved id is non-zero and still in the
                // list; otherwise lastId goes back to 0.
                if (lastId != 0 && list.ContainsKey(lastId))
                {
                    _loginServer.transform.Find("server_list/bg_last/last_label").gameObject.GetComponent<ServerList>().id = list[lastId].id;
                    _loginServer.transform.Find("server_list/bg_last/last_label/name_label").gameObject.GetComponent<UILabel>().text = list[lastId].name;
                    _loginServer.transform.Find("server_list/bg_last/last_label/status_label").gameObject.GetComponent<UILabel>().text = ServerDao.getServerStatus(list[lastId].status);
                }
                else
                {
                    lastId = 0;
                }
            }

            GameObject root = _loginServer.transform.Find("server_list/list_scroll/list_grid").gameObject;
            
            foreach(KeyValuePair<int, Server> item in list)
            {
                GameObject obj = UILoader.load("Prefab/ServerLabel", root);
                obj.GetComponent<ServerList>().id = item.Value.id;
                obj.transform.Find("name_label").gameObject.GetComponent<UILabel>().text = item.Value.name;
                obj.transform.Find("status_label").gameObject.GetComponent<UILabel>().text = ServerDao.getServerStatus(item.Value.status);
            }
            // With no last server, its row is hidden and the title and scroll area are re-anchored
            // to fill the space. The grid is laid out again and the scrollbar is set to its start.
            if (lastId == 0)
            {
                _loginServer.transform.Find("server_list/bg_last").gameObject.SetActive(false);

                _loginServer.transform.Find("server_list/title_all").gameObject.GetComponent<UISprite>().SetAnchor(_loginServer.transform.Find("server_list").gameObject, 133, 440, -133, -20);
                _loginServer.transform.Find("server_list/list_scroll").gameObject.GetComponent<UIPanel>().SetAnchor(_loginServer.transform.Find("server_list").gameObject, 0, 20, 0, -80);
                _loginServer.transform.Find("server_list/list_scroll/list_grid").gameObject.GetComponent<UIGrid>().repositionNow = true;
                _loginServer.transform.Find("server_list/list_bar").gameObject.GetComponent<UIScrollBar>().value = 0f;
            }
        }
    }
}
