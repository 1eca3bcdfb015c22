using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using LitJson;

/// <summary>
/// Handles each reply line from the game server, on the socket's receive thread: it checks the
/// sign-in replies, writes the state the reply carries, then tells the message boxes, on the main
/// thread, with "comm.process.bar" (COMM.SENDED with the serial number and the reply's ret, or
/// COMM.ERROR).
/// A reply line is "command sn code {json}"; code 0 is success. The json's "p" holds the
/// player's values by Swordman field name, and "st" the server's clock.
/// </summary>
public class MessageHandler
{
	public static void Handler(Message message)
	{
		string line = message.getData().Trim();
		if (line.Length == 0) {
			return;
		}
		string[] head = line.Split(new char[] { ' ' }, 4);
		if (head.Length < 3) {
			LoggerHelper.Log("Unreadable reply: " + line);
			return;
		}
		string command = head[0];
		string sn = head[1];
		JsonData body;
		try {
			body = head.Length > 3 ? JsonMapper.ToObject(head[3]) : new JsonData();
		} catch (Exception e) {
			LoggerHelper.Log("Unreadable reply: " + line + " " + e.Message);
			return;
		}
		if (Global.JsonDataContainsKey(body, "st")) {
			Global.ServerTimeOffset = (int)body["st"] - Global.getTimestamp();
		}

		string error = head[2] == "0" ? null : "code " + head[2];
		if (error == null) {
			try {
				error = Write(command, body);
			} catch (Exception e) {
				LoggerHelper.LogException(e);
				error = e.Message;
			}
		}
		if (error != null) {
			LoggerHelper.Log("Reply " + command + " failed: " + error);
			Broadcast("COMM.ERROR", sn, error);
			return;
		}
		Broadcast("COMM.SENDED", sn, Ret(body));
	}

	static void Broadcast(string eventType, string sn, string ret)
	{
		ApplicationInit.Post(delegate {
			if (Messenger.IsListenerExist("comm.process.bar")) {
				Messenger.Broadcast<string, string, string>("comm.process.bar", eventType, sn, ret);
			}
		});
	}

	/// <summary>A text ret as it is, any other value as its JSON.</summary>
	static string Ret(JsonData body)
	{
		if (!Global.JsonDataContainsKey(body, "ret") || body["ret"] == null) {
			return string.Empty;
		}
		JsonData ret = body["ret"];
		return ret.IsString ? (string)ret : ret.ToJson();
	}

	/// <summary>Writes what the reply carries; returns an error text for a refused sign-in.</summary>
	static string Write(string command, JsonData body)
	{
		string error = null;
		switch (command) {
		case "GetSystemUpdateMessage":
			GameLanucher.GameVersion = (int)body["gv"];
			GameLanucher.ResourceVersion = (int)body["rv"];
			GameLanucher.PreUpdateSQL = Global.JsonDataContainsKey(body, "sql") ? (string)body["sql"] : string.Empty;
			WriteServers(body);
			break;
		case "UserLoginGroup":
			error = AuthCommandHandler.runTask(1, body);
			if (error == null) {
				UserInfo.uid = body["uid"].ToString();
				UserInfo.rc4 = body["rc4"].ToString();
				if (Global.JsonDataContainsKey(body, "acc")) {
					Welcome.acc = (string)body["acc"];
				}
				WriteServers(body);
			}
			break;
		case "UserLoginServer":
			error = AuthCommandHandler.runTask(2, body);
			break;
		case "GetPlayerInfo":
		case "GetResouceInfo":
		case "GetGearsInfo":
		case "GetEquipmentInfo":
			Welcome.retCount++;
			break;
		case "OfflineBattle":
			if (Global.JsonDataContainsKey(body, "reward")) {
				Swordman.Instance.OfflineReward = body["reward"];
				GameMaster.BorcastGameMaster(GameMaster.MasterResponse.OfflineBattle);
			}
			break;
		case "GetFlashNew":
			for (int i = 0; i < body["ret"].Count; i++) {
				Swordman.Instance.FlashNews.Enqueue(JsonMapper.ToObject<FlashNews>(body["ret"][i].ToJson()));
			}
			break;
		case "MailInfo":
			foreach (JsonData mail in body["mails"]) {
				if (MailDao.getIdByGift(mail["giftId"].ToString()) == 0) {
					MailDao.add(mail);
				}
			}
			break;
		case "SendIosIapReceipt":
			PaymentDao.removeTradeRecord(body["id"].ToString());
			break;
		case "alchemyStatus":
		case "alchemy":
		case "alchemyUseCash":
			Alchemy.result = new TelsavanJson(body["ret"]);
			break;
		}
		if (error == null && Global.JsonDataContainsKey(body, "p")) {
			WritePlayer(body["p"]);
			// The hub redraws and checks the level (dropped outside the hub).
			GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
			GameMaster.BorcastGameMaster(GameMaster.MasterResponse.CheckGameLevel);
		}
		return error;
	}

	static void WriteServers(JsonData body)
	{
		if (!Global.JsonDataContainsKey(body, "servers")) {
			return;
		}
		string[] records = new string[body["servers"].Count];
		for (int i = 0; i < records.Length; i++) {
			records[i] = (string)body["servers"][i];
		}
		ServerDao.initServer(records);
	}

	/// <summary>Sets each Swordman field the object names to its value.</summary>
	static void WritePlayer(JsonData values)
	{
		Swordman player = Swordman.Instance;
		foreach (DictionaryEntry entry in (IDictionary)values) {
			FieldInfo field = typeof(Swordman).GetField((string)entry.Key);
			if (field == null) {
				LoggerHelper.Log("Reply names no player field " + entry.Key);
				continue;
			}
			field.SetValue(player, Convert((JsonData)entry.Value, field.FieldType));
		}
	}

	static object Convert(JsonData v, Type type)
	{
		if (v == null) {
			return null;
		}
		if (type == typeof(JsonData)) {
			return v;
		}
		if (type == typeof(string)) {
			return v.IsString ? (string)v : v.ToJson();
		}
		if (type == typeof(int)) {
			return v.IsInt ? (int)v : StringUtils.GetIntValue(v.ToString());
		}
		if (type == typeof(List<Gear>)) {
			List<Gear> gears = new List<Gear>();
			for (int i = 0; i < v.Count; i++) {
				Gear g = Gear.RecoverFromCode((string)v[i]);
				if (g != null) {
					gears.Add(g);
				}
			}
			return gears;
		}
		return JsonMapper.ToObject(v.ToJson(), type);
	}
}
