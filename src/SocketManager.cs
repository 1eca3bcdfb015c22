using UnityEngine;
using System.Collections;
using System.Net.Sockets;
using System.Net;
using System;
using System.Collections.Generic;
using System.Threading;
/// <summary>
/// 消息接收处理
/// </summary>
public class SocketManager
{
	private static SocketManager _instance;

	private Socket _socket = null;
	private string _ip;
	private int _port;
	private SocketStatus _status = SocketStatus.Disconnect;
	private Queue<string> _msgList = new Queue<string>();

	/// <summary>
	///  用于接受数据
	/// </summary>
	private byte[] _buff = new byte[1024];

	/// <summary>
	/// 接收线程  
	/// </summary>
	public static Thread thread  = null;
	private List<byte> _recvList = new List<byte>();
	
	/// <summary>
	/// Creating the instance starts connecting at once.
	/// </summary>
	private SocketManager()
	{
		connect();
	}

	/// <summary>
	/// 获取连接管理实例
	/// </summary>
	/// <returns>连接管理实例</returns>
	public static SocketManager GetInstance()
	{
		if (_instance == null){
			_instance = new SocketManager();
		}
		return _instance;
	}


	/// <summary>
	/// 连接服务器回调
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	void connectCompleted(object sender, SocketAsyncEventArgs e)
	{
		
		switch (e.SocketError) {
		case SocketError.Success:
			_status = SocketStatus.Connected;
			LoggerHelper.Log("服务器连接成功");
			thread = new Thread(recv);
			if (!thread.IsAlive) {
				thread.Start();
			}
			// Messages queued while offline go out in their original order once the receive thread
			// has started. The queue is locked, as send fills it from the main thread.
			lock (_msgList) {
				while (_msgList.Count > 0) {
					send(_msgList.Dequeue());
				}
			}
			break;
		case SocketError.TimedOut:
			// A failed connect drops the queued messages instead of keeping them for a retry.
			lock (_msgList) _msgList.Clear();
			_status = SocketManager.SocketStatus.Disconnect;
			LoggerHelper.Log("服务器连接超时");
			break;
		default:
			lock (_msgList) _msgList.Clear();
			_status = SocketManager.SocketStatus.Disconnect;
			LoggerHelper.Log("服务器连接失败");
			break;
		}
	}

	/// <summary>
	/// 连接
	/// </summary>
	public void connect()
	{
		// The first connect uses the stored server if its id and the looked-up server id are both
		// nonzero, otherwise the default. Later connects reuse the last address.
		if (_ip == null) {
			string ip = "203.0.113.77";
			int port = 4103;
			if(PlayerPrefs.HasKey("global.server.id") && PlayerPrefs.GetInt("global.server.id")!=0){
				Server server = ServerDao.getServer(PlayerPrefs.GetInt("global.server.id"));
				if(server.id!=0){
					ip = server.ip;
					port = server.port;
				}
            }
			connect(ip, port);
		} else {
			connect(_ip, _port);
		}
	}

	/// <summary>
	/// 连接
	/// </summary>
	/// <param name="ip">服务器IP</param>
	/// <param name="port">服务器端口</param>
	public void connect(string ip, int port)
	{
		_ip = ip;
		_port = port;

		LoggerHelper.Log("连接服务器 " + ip+":"+port);
		_status = SocketStatus.Connecting;
		// A socket of an earlier connect that failed is let go before the new one.
		if (_socket != null) {
			_socket.Close();
		}
		_socket = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
		SocketAsyncEventArgs socketArgs = new SocketAsyncEventArgs();
		// The address must be a literal IPv4 address, since it is parsed and the socket is
		// InterNetwork.
		socketArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
		socketArgs.UserToken = _socket;
		socketArgs.Completed += connectCompleted;
		_socket.ConnectAsync(socketArgs);
	}

	/// <summary>
	/// 判断连接状态
	/// </summary>
	/// <returns>连接状态</returns>
	public bool isConnect()
	{
		return _status == SocketStatus.Connected;
	}

	/// <summary>
	///  判断连接状态
	/// </summary>
	/// <returns></returns>
	public bool isConnecting()
	{
		return _status == SocketStatus.Connecting;
	}

	/// <summary>
	///  断开连接
	/// </summary>
	public void close()
	{
		if (_socket.Connected) {
			send(string.Empty, "i999");
		}
		_socket.Close();
		lock (_msgList) _msgList.Clear();
		_status = SocketStatus.Disconnect;
	}

	public void send(string msg, string command){
		send(Message.packMessage(msg, command));
	}

	public SocketStatus GetSocketState()
	{
		return _status;
	}

	/// <summary>
	///  发送数据
	/// </summary>
	/// <param name="msg">数据流</param>
	public void send(string msg)
	{
		if (!msg.EndsWith("\n")) {
			msg += "\n";
		}

		// While offline the message waits in the queue, and a connect starts only if none is
		// already under way. A socket the receive thread has just closed can still read as
		// Connected, so the status counts too.
		lock (_msgList) {
			if (!_socket.Connected || _status == SocketStatus.Disconnect) {
				_msgList.Enqueue(msg);
				
				if (!isConnecting()) {	//未连接上，则进行连接
					GetInstance().connect();
				}
				return;
			}
		}

		try {
			if (_socket.Poll(-1, SelectMode.SelectWrite)){
				_socket.Send(System.Text.Encoding.UTF8.GetBytes(msg));
			} else {
				LoggerHelper.Log("数据发送失败");
			}
		} catch (Exception e){
			LoggerHelper.Log("Send Socket Message Error: " + e.Message);
		}
	}

	/// <summary>
	/// 向接收数据队列添加字符
	/// </summary>
	/// <param name="b">字符</param>
	private void insertRecv(byte b)
	{
		_recvList.Add(b);
	}

	/// <summary>
	/// 接收数据
	/// </summary>
	public void recv()
	{
		LoggerHelper.Log("接收线程启动");
        bool flag = true;
		while(flag){
			if (this._socket.Poll(-1, SelectMode.SelectRead)){
				try {
					// Reads at most 10 bytes per call, so one message often spans several reads
					// and its bytes build up in _recvList until a newline arrives. A 25-byte line
					// takes at least three reads.
					int length = this._socket.Receive(_buff, 10, SocketFlags.None);
					if (length != 0) {
						for (int i=0; i<length; i++) {
							// The newline ends a message and is not kept. Each complete line is
							// handled on this receive thread.
							if (_buff[i] == '\n') {
								Message message = new Message(_recvList.ToArray());
								_recvList.Clear();
								LoggerHelper.Log("Socket Recive Message: " + message.getData());
								MessageHandler.Handler(message);
							} else {
								insertRecv(_buff[i]);
							}
						}
					} else {
						// A read of no bytes is the server closing the connection.
						_socket.Close();
						_status = SocketStatus.Disconnect;
						LoggerHelper.Log("服务器断开连接");
					}
				} catch (ObjectDisposedException e) {
					_socket.Close();
					_status = SocketStatus.Disconnect;
					LoggerHelper.Log("服务器断开连接: " + e.Message);
				} catch (SocketException e) {
					_socket.Close();
					_status = SocketStatus.Disconnect;
					LoggerHelper.Log("获取信息出错: " + e.ErrorCode + e.Message);
					GameMaster.BorcastGameMaster(GameMaster.MasterResponse.NetWorkError);
				} catch (Exception e) {
					_socket.Close();
					_status = SocketStatus.Disconnect;
					LoggerHelper.Log("获取信息出错");
					LoggerHelper.LogException(e);
				}
			}

            // Each catch above, and a read of no bytes, closes the socket and marks it disconnected,
            // which ends this loop and the thread; Connected alone can still read true just after.
            if(!_socket.Connected || _status == SocketStatus.Disconnect)
                flag = false;
		}
	}

	public string getIp()
	{
		return _ip;
	}

	public int getPort()
	{
		return _port;
	}

	public enum SocketStatus{
		Disconnect,
		Connected,
		Connecting
	}
}
