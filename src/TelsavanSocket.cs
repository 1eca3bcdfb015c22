/*
 * Shows a box while commands sent through SocketManager await replies. AddMessage stamps each
 * command with a serial number and keeps it in messages; a "COMM.SENDED" event carrying that
 * number through Messenger removes it. Once none are left, the next CheckError tick runs Goodbye,
 * which fires the finish delegates, passes the last reply to the response callback and destroys
 * the box. Errors or a long silence swap in the resend area, and TryReSend sends every pending
 * command again. The static helpers create a box under a parent and send one message; the silent
 * sends skip the box entirely.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//与服务器进行通讯的消息框
// 包含发送的消息LIST
public class TelsavanSocket : MonoBehaviour
{ 
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    GameObject _sendArea;
    GameObject _resendArea;   
    /// <summary>
    /// Time of the last reply or resend, from Common.GetUnixTime; CheckTimeOut compares it with
    /// now.
    /// </summary>
    long lastComm = 1;
    int step = 1;
    /// <summary>
    /// Pending commands keyed by serial number; an entry leaves only when its reply arrives, so
    /// every resend covers all unanswered ones.
    /// </summary>
    Dictionary<string, string> messages;
    string _prefabName;
    List<EventDelegate> preRunEvent;
    bool HappendError = false;
    bool ShouldGoodBye = false;
    int _ErrorTime = 0;
    System.Action<string, System.Exception> _RespAction;  
    /// <summary>
    /// Reply text of the most recently answered message, which Goodbye hands to the callback.
    /// </summary>
    string _SingleRet = null;
	
    private static Dictionary<string, int> fh;
	
	
    void Start()
    {
        // Start runs after the static helpers have already sent, so the timeout is measured from
        // here rather than from the send.
        lastComm = Common.GetUnixTime();
        _sendArea.SetActive(true);
        if (!IsInvoking("CheckTimeOut"))
        {
            InvokeRepeating("CheckTimeOut", 0.1f, 1.0f);
        }
        if (!IsInvoking("CheckError"))
        {
			//检查错误，异常，确定断开链接
            InvokeRepeating("CheckError",0.1f, 0.1f);
        }
    }


    // Update is called once per frame
    void Update()
    {
    }


    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }
    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }

    // A box destroyed before its replies came, with its screen or scene, stops listening.
    void OnDestroy()
    {
        Messenger.RemoveListener<string, string, string>("comm.process.bar", MessengeReciver);
    }

    void Awake()
    {
        _prefabName = gameObject.name;
        _sendArea = gameObject.transform.Find("sending_area").gameObject;
        _resendArea = gameObject.transform.Find("resend").gameObject;
        SocketManager socketObject = SocketManager.GetInstance();
		//收到网络套接字的回调函数，用于收到返回信息
        Messenger.AddListener<string, string, string>("comm.process.bar", MessengeReciver);
        // Created here because the static helpers call AddMessage straight after creating the box,
        // and AddMessage needs this dictionary.
        messages = new Dictionary<string, string>();
    }

	///网络通讯回调函数
    /// <summary>
    /// eventType 表示事件类型
    /// mid 表示消息id，唯一的
    /// ret表示消息返回值
    /// </summary>
    public  void MessengeReciver(string eventType, string mid, string ret)
    { 
        switch(eventType)
        {
            case "COMM.SENDED":
                MessageLabor(mid, ret);
			break;
            case "COMM.ERROR":
                HappendError = true;

                // The error is passed to the response callback only after more than 3 resends, and
                // only once: no later error or reply calls it again. Earlier errors only raise the
                // resend prompt.
                if (_RespAction != null && _ErrorTime > 3)
                {
                    _RespAction(null, new System.Exception("通讯异常。"));
                    _RespAction = null;
                }
                GameMaster.BorcastGameMaster(GameMaster.MasterResponse.NetWorkError);
			break;
            default:
			break;
        }

    }
    private  void MessageLabor(string mid, string ret)
    {
        lastComm = Common.GetUnixTime();
        // Every box on the channel receives every reply, so ids missing from this box's dictionary
        // are ignored here; COMM.ERROR in MessengeReciver, by contrast, reaches all boxes.
        if (messages.ContainsKey(mid))
        {

            if (messages != null)
            {
                messages.Remove(mid);
                if (_RespAction != null)
                {
                    // Only the latest reply's text is kept, so with several messages the callback
                    // sees the one answered last.
                    _SingleRet = ret;
                }
            }
        }
        else { return; }
        if (messages == null || messages.Count == 0)
        {
            // Goodbye is not called here but on the next CheckError tick, within 0.1 s.
            ShouldGoodBye = true;
        }
    }

    public void AddMessage(MessageStructure msg)
    {
		//发送信息，自定义格式信息，并添加一个序列号
        string serialNumber = Common.GetSNInShort(); 
        // The serial number is set before toCommand, so the command text carries the id that a
        // reply's mid must match.
        msg.sn = serialNumber;
        // Dictionary.Add throws if Common.GetSNInShort returns a number that is still pending.
        messages.Add(serialNumber, msg.toCommand());
    }
    public void SendMessage(MessageStructure msg)
    {
        AddMessage(msg);
        SendMessages();
    }
    public void SendMessages()
    {
        SocketManager socketObject = SocketManager.GetInstance();
        // Keys are copied first; each call sends every pending command again, not only the newest.
        List<string> sendList = new List<string>(messages.Keys);
        for (int i = 0; i < sendList.Count; i++)
        {
            string pKey = sendList[i];
            socketObject.send(messages[pKey]);
            LoggerHelper.Log("Send Msg:" + messages[pKey]);
        }
    }
    /// <summary>
    /// 安静的发送一个请求，不等待请求返回
    /// </summary>
    /// <param name="msg">Message.</param>
    public static void SendMessageSilently(MessageStructure msg)
    {
        SendMessageSilently(msg.toCommand());
    }

    /// <summary>
    /// No box, serial number or timer is involved, so nothing waits for or matches a reply.
    /// </summary>
    public static void SendMessageSilently(String msg)
    {
        SocketManager socketObject = SocketManager.GetInstance();
        socketObject.send(msg);
        LoggerHelper.Log("Send a silently msg:" + msg);
    }

    public void SetBGAlpha(float alpha)
    {
        UI2DSprite bg = gameObject.transform.Find("bg").GetComponent<UI2DSprite>();
        // A negative alpha leaves the background unchanged.
        if (alpha >= 0) { bg.alpha = alpha; }
    }

    public static TelsavanSocket MakeSocketMessageBox(string parent)
    {
        GameObject pObj = GameObject.Find(parent);
        return MakeSocketMessageBox(pObj); 
    }
    public static TelsavanSocket MakeSocketMessageBox(GameObject parent)
    {
        // An active prefab has its Awake run inside Instantiate, so the listener and messages
        // dictionary exist before the caller's AddMessage.
        GameObject newObj = Instantiate(Resources.Load("Prefab/TelsavanSocketBox")) as GameObject;
        newObj.transform.parent = parent.transform;
        newObj.transform.localScale = Vector3.one;
        return newObj.GetComponent<TelsavanSocket>();
    }
    public static void SendSingleMessage(GameObject parent, MessageStructure msg, System.Action<string, System.Exception> resp)
    {
        TelsavanSocket msgBox = MakeSocketMessageBox(parent);
        msgBox.AddMessage(msg);
        msgBox.SendMessageWithCallBack(parent , msg , resp); 
    }
    public static void SimpleMessageWithCallBack(GameObject parent, MessageStructure msg, System.Action<string, System.Exception> resp)
    {
        TelsavanSocket msgBox = MakeSocketMessageBox(parent);
        msgBox.AddMessage(msg); 
        // Hiding the background and frame and blanking the sending text makes the box invisible
        // while it waits, though the resend area can still appear.
        msgBox.gameObject.transform.Find("bg").gameObject.SetActive(false);
        msgBox.gameObject.transform.Find("frame").gameObject.SetActive(false);
        msgBox.gameObject.transform.Find("sending_area").GetComponent<UILabel>().text = string.Empty;
        msgBox.SendMessageWithCallBack(parent, msg, resp);
    }
    public static void SendSingleMessage(GameObject parent, MessageStructure msg, EventDelegate.Callback del)
    {
        TelsavanSocket msgBox = MakeSocketMessageBox(parent);
        msgBox.AddMessage(msg);
        // The callback runs through onFinished in Goodbye, once every reply has arrived.
        if (del != null) { msgBox.AddOnFinished(del); }
        msgBox.SendMessages();
    }

    private void SendMessageWithCallBack(GameObject parent, MessageStructure msg, System.Action<string, System.Exception> Response)
    {
        _RespAction = Response;
        SendMessages();        
    }

    public void SendMessageWithAction(System.Action<string, System.Exception> Response)
    {
        _RespAction = Response;
        SendMessages();        
    }
    public int GetMessageCount()
    {
        return messages.Count;
    }

    void ShowReCommunication()
    {
        _sendArea.SetActive(false);
        _resendArea.SetActive(true);
        // Cleared so CheckError does not redo the swap each tick; the timeout path still calls
        // this every second until TryReSend moves lastComm.
        HappendError = false;
    }
    public void TryReSend()
    {
        _sendArea.SetActive(true);
        _resendArea.SetActive(false);
        SendMessages();
        lastComm = Common.GetUnixTime();
        // _ErrorTime reaches 4 on the fourth resend, and from then on an error goes to the
        // callback.
        _ErrorTime++;
    }

    //检查错误，异常
    void CheckError()
    {
        if (ShouldGoodBye)
        {
            //后事
            Goodbye();
        }
        if (HappendError)
        {
            ShowReCommunication();
        }
    }
    void Goodbye()
    {
        Messenger.RemoveListener<string, string, string>("comm.process.bar", MessengeReciver);
        CancelInvoke("CheckTimeOut");
		//断开异常检查链接
        CancelInvoke("CheckError");
        if (onFinished.Count > 0)
        {
            // The list is swapped out before running, so delegates that a callback adds land in
            // the new list and are not run by this Goodbye.
            preRunEvent = onFinished;
            onFinished = new List<EventDelegate>();
            EventDelegate.Execute(preRunEvent);
        }
        // On success the callback gets the stored reply text and a null exception.
        if (_RespAction != null) { _RespAction(_SingleRet, null); }
        gameObject.SetActive(false);

            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
    }
    void CheckTimeOut()
    {
        long t = Common.GetUnixTime();
        // Silence longer than 30 by Common.GetUnixTime since Start, the last reply or the last
        // TryReSend shows the resend area, and this repeats each second until lastComm moves.
        if (t - lastComm > 30)
        {

            ShowReCommunication();
        }
    }

}

// DashBoard imports this namespace; TelsavanSocket and TelsavanToast are its classes, kept global.
namespace XFramework { }
