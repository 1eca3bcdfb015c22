/*
 * Tests the launcher, the sign-in paths and the message boxes that carry requests. Launch starts a
 * fresh phone up to Welcome, and SignIn adds the dev sign-in up to the login button. Reply feeds a
 * raw reply line straight to MessageHandler in the form command, serial number, code and JSON
 * body, so a test can answer a request held by a Box without any network.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class SignInTests
{
	/// <summary>A new phone started through the launcher, up to Welcome.</summary>
	static void Launch()
	{
		// Fresh precedes the launcher scene, and a tenth of a second after Welcome lets its UI
		// finish starting.
		Play.Fresh();
		Play.Do("scene GameLanucher");
		Assert.True(Play.Until(() => Engine.LoadedLevelName == "Welcome"));
		Play.Wait(0.1f);
	}

	/// <summary>Launch, then the dev sign-in, up to the login button.</summary>
	static void SignIn()
	{
		Launch();
		Play.Do("call \"UI Root\" LoginDev");
		// The login button becomes active only once the dev sign-in has an account.
		Assert.True(Play.Until(() => Play.Find("UI Root/LoginServer/login_button").activeSelf));
	}

	static void Reply(string line)
	{
		// The line goes to the handler as UTF-8 bytes, as a reply from the socket would.
		MessageHandler.Handler(new Message(Encoding.UTF8.GetBytes(line)));
	}

	/// <summary>A message box on Welcome holding the request, not sent.</summary>
	static TelsavanSocket Box(MessageStructure request)
	{
		// The box is made on Welcome's UI root and holds the request without sending it, so only
		// replies fed through Reply reach it.
		TelsavanSocket box = TelsavanSocket.MakeSocketMessageBox(Play.Find("UI Root"));
		box.AddMessage(request);
		return box;
	}

	[Fact]
	public void FirstStartCopiesTheDatabaseAndReachesWelcome()
	{
		Launch();
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Swordman.sqlite")));
		// The dev button shows on Welcome after a normal first start.
		Assert.True(Play.Find("UI Root/LoginServer/dev_button").activeSelf);

		// Without the bundled database the start stops at the error tip and opens no database.
		string bundled = Path.Combine(Application.streamingAssetsPath, "Swordman.sqlite");
		// Fresh clears the copy from the first launch before the bundled file is moved away.
		Play.Fresh();
		File.Move(bundled, bundled + ".away");
		try
		{
			Play.Do("scene GameLanucher");
			Assert.True(Play.Until(() => GameObject.Find("Anchor/Title") != null));
			// Two more seconds let any late copy happen before the checks.
			Play.Wait(2);
		}
		finally { File.Move(bundled + ".away", bundled); }
		Assert.Equal("Error", GameObject.Find("Anchor/Title").GetComponent<UILabel>().text);
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Swordman.sqlite")));
	}

	[Fact]
	public void WithNoNetworkTheLauncherShowsItsTip()
	{
		Play.Fresh();
		// The launcher reads this reachability first and stops on its network tip without going on
		// to Welcome.
		Application.internetReachability = NetworkReachability.NotReachable;
		Play.Do("scene GameLanucher");
		Assert.True(Play.Until(() => GameObject.Find("Anchor/Title") != null));
		Assert.Equal("网络错误", GameObject.Find("Anchor/Title").GetComponent<UILabel>().text);
		Assert.Equal("GameLanucher", Engine.LoadedLevelName);
	}

	[Fact]
	public void TheServerListShowsTheLocalServerAndARowChoosesIt()
	{
		SignIn();
		Server local = ServerDao.getServer(1);
		// Server 1 in the local table points at the test GameServer on this machine.
		Assert.Equal("127.0.0.1:" + GameServer.Port, local.ip + ":" + local.port);
		string row = "UI Root/LoginServer/server_list/list_scroll/list_grid/ServerLabel(Clone)";
		Play.Do("call \"UI Root\" showServerList");
		Assert.Equal(local.name, Play.Text(row + "/name_label"));
		Play.Do("call \"" + row + "\" selectServer");
		// Choosing a row closes the list and writes that server's name on the login screen.
		Assert.False(Play.Find("UI Root/LoginServer/server_list").activeSelf);
		Assert.Equal(local.name, Play.Text("UI Root/LoginServer/server_label/name_label"));
	}

	[Fact]
	public void TheDevSignInGetsAnAccount()
	{
		SignIn();
		Assert.False(UserInfo.isUidNull());
		// The dev sign-in records SSO channel 2.
		Assert.Equal(2, UserInfo.getSSOChannel());
		Assert.Equal("测试用户", Play.Text("UI Root/Acc/Anchor/Label"));

		// The server closing the connection ends the receive thread; the next request connects again.
		SocketManager.GetInstance().send(string.Empty, "i999");
		Assert.True(Play.Until(() => !SocketManager.GetInstance().isConnect() && !SocketManager.thread.IsAlive, 2));
		// Clearing uid makes the second sign-in observable; it has to connect again first, since
		// the socket is closed.
		UserInfo.uid = null;
		Play.Do("call \"UI Root\" LoginDev");
		Assert.True(Play.Until(() => !UserInfo.isUidNull()));
	}

	[Fact]
	public void EnteringTheServerLoadsTheNewPlayerAndOpensRegister()
	{
		SignIn();
		UIProgressBar bar = Play.Find("UI Root/Loading/LoadingBar").GetComponent<UIProgressBar>();
		Play.Do("call \"UI Root\" tryLogin");
		// The box's removal shows every request it carried has been answered.
		Assert.True(Play.Until(() => Swordman.Instance.Uid == UserInfo.uid && GameObject.Find("TelsavanSocketBox(Clone)") == null));
		Play.Wait(0.5f);
		// Half a second later the bar stands at five of six loading steps, compared to three
		// decimal places.
		Assert.Equal(5f / 6, bar.value, 3);
		Assert.True(Play.Until(() => Engine.LoadedLevelName == "Register"));
	}

	[Fact]
	public void TheDeviceAccountSignsInToTheSameAccountEachTime()
	{
		Launch();
		// TryLogin1 signs in with the device account from the welcome scene.
		Play.Do("scene GameWelcome", "call \"UI Root\" TryLogin1");
		Assert.True(Play.Until(() => !UserInfo.isUidNull()));
		string uid = UserInfo.uid;
		UserInfo.uid = null;
		Play.Do("call \"UI Root\" TryLogin1");
		Assert.True(Play.Until(() => !UserInfo.isUidNull()));
		Assert.Equal(uid, UserInfo.uid);
		// The SSO id is the device's identifier, which is why the same device gets the same uid
		// again.
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, UserInfo.getSSOID());
	}

	[Fact]
	public void ANewCharacterTakesTheTypedNameIsKeptByTheServerAndTheNextEntryGoesToTheHub()
	{
		// On a phone set to another language the texts are the Chinese ones, the only table.
		Application.systemLanguage = SystemLanguage.English;
		// Clearing TextResource's cached instance makes it load again under the English setting.
		typeof(TextResource).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		SignIn();
		Play.Do("call \"UI Root\" tryLogin");
		Assert.True(Play.Until(() => Engine.LoadedLevelName == "Register"));
		const string name = "新侠客";
		// Switching the character once to the right selects the school shown below, stored as 3.
		Play.Do("wait 0.1", "call \"UI Root\" ChangeChar \"UI Root/ChoosePlayer/Right\"", "type \"UI Root/Input_Name\" " + name);
		Assert.Equal("峨眉", Play.Text("UI Root/ChoosePlayer/School/Label"));
		Assert.NotEqual("", Play.Text("UI Root/ChoosePlayer/Des/Label"));
		Application.systemLanguage = SystemLanguage.Chinese;
		Play.Do("call \"UI Root\" StartToGame");
		Assert.True(Play.Until(() => Engine.LoadedLevelName == "GameMaster"));

		// Resetting the client's player means the next entry has to load the saved character from
		// the server.
		Swordman.Reset();
		Play.Do("scene Welcome", "call \"UI Root\" tryLogin");
		Assert.True(Play.Until(() => Engine.LoadedLevelName == "GameMaster"));
		Assert.Equal(name, Swordman.Instance.ScreemName);
		Assert.Equal("3", Swordman.Instance.School);
	}

	[Fact]
	public void ASignInReplyThatFailsItsChecksRaisesTheResendPromptAndSetsNothing()
	{
		Launch();
		MessageStructure groupRequest = SwordmanCommand.UserLoginGroup(), serverRequest = SwordmanCommand.UserLoginServer();
		TelsavanSocket group = Box(groupRequest), server = Box(serverRequest);
		// Each reply is addressed by its request's serial number; both bodies fail the handler's
		// checks, so each box keeps its message and the group box shows resend.
		Reply("UserLoginGroup " + groupRequest.sn + " 0 {\"ret\":\"1\",\"uid\":\"1\",\"rc4\":\"k\"}");
		Reply("UserLoginServer " + serverRequest.sn + " 0 {\"ret\":\"0\",\"n\":\"x\",\"token\":\"t\"}");
		Assert.True(Play.Until(() => group.transform.Find("resend").gameObject.activeSelf));
		Assert.True(UserInfo.isUidNull());
		Assert.True(UserInfo.isTokenNull());
		Assert.Equal(1, group.GetMessageCount());
		Assert.Equal(1, server.GetMessageCount());
	}

	[Fact]
	public void AReplyForAnUnknownSerialNumberLeavesTheBoxWaiting()
	{
		Launch();
		MessageStructure request = SwordmanCommand.GetPlayerInfo();
		TelsavanSocket box = Box(request);
		bool finished = false;
		box.AddOnFinished(() => finished = true);
		// The unknown serial number 999999 matches no box, so nothing finishes.
		Reply("GetPlayerInfo 999999 0 {\"ret\":\"0\"}");
		Play.Wait(0.3f);
		Assert.False(finished);
		Reply("GetPlayerInfo " + request.sn + " 0 {\"ret\":\"0\"}");
		Assert.True(Play.Until(() => finished));
		// The finished box is destroyed, and Unity's equality then compares a destroyed object
		// equal to null.
		Assert.True(box == null);
	}

	[Fact]
	public void AServerErrorRaisesTheResendPrompt()
	{
		Launch();
		// Here tryLogin runs after Launch alone, with no sign-in before it.
		Play.Do("call \"UI Root\" tryLogin");
		GameObject box = GameObject.Find("TelsavanSocketBox(Clone)");
		Assert.True(Play.Until(() => box.transform.Find("resend").gameObject.activeSelf));
		// While resend shows, the sending area is hidden, and no token is set.
		Assert.False(box.transform.Find("sending_area").gameObject.activeSelf);
		Assert.True(UserInfo.isTokenNull());
	}
}
