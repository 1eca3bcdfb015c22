/*
 * Holds player data in two independent places: volatile static fields for the current session, and
 * PlayerPrefs keys read and written by the get/set methods. Setting a PlayerPrefs value does not
 * update the matching field, and isUidNull, isRC4Null and isTokenNull read the fields. Unset keys
 * read as 0 or an empty string.
 */
using UnityEngine;

public class UserInfo {

	//玩家玩家UID
	public volatile static string uid;

	public volatile static string name = string.Empty;
	//玩家玩家RC4
	public volatile static string rc4;

	public volatile static string token;
	//玩家玩家TOKEN过期时间-实际是时间点
	public volatile static float tokenVaild;

	/// <summary>
	/// Not followed by Save here; PlayerPrefs writes it at the next Save from any setter or save(),
	/// or on application quit.
	/// </summary>
	public static void SetStoryStep(int step) {
		PlayerPrefs.SetInt("Story.Mode", step);
	}

	public static int GetStoryStep() {
		return PlayerPrefs.GetInt("Story.Mode");
	}

    public enum PlayerState {
        FRIST_TIME_SHOW_MAP_LIST = 1,
        STORY_MODE_STEP = 2
    }

    /// <summary>
    /// Keys use the enum's number, e.g. STORY_MODE_STEP is stored under "PlayerState.2".
    /// </summary>
    public static void SetPlayerState(PlayerState state, bool b) {
        if (b) {
            PlayerPrefs.SetInt("PlayerState." + (int)state, 1);
        } else {
            PlayerPrefs.SetInt("PlayerState." + (int)state, 0);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// True only when the stored value is 1; an unset key gives false.
    /// </summary>
    public static bool CheckPlayerLocalState(PlayerState state) {
        return PlayerPrefs.GetInt("PlayerState." + (int)state) == 1;
    }

    public static string getToken() {
        return PlayerPrefs.GetString("userinfo.sso.token");
    }

    public static void setToken(string token) {
        PlayerPrefs.SetString("userinfo.sso.token", token);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stored inverted: enabled writes 0, so an unset key reads as enabled.
    /// </summary>
    public static void SetPushState(bool state) {
        if (state) {
            PlayerPrefs.SetInt("PushState", 0);
        } else {
            PlayerPrefs.SetInt("PushState", 1);
        }
        PlayerPrefs.Save();
    }
    public static bool getPushState() {
        int state = PlayerPrefs.GetInt("PushState");
        if (state == 0) {
            return true;
        }
        return false;
    }

    public static string getRc4Code() {
        return PlayerPrefs.GetString("userinfo.sso.rc4");
    }
    public static void setRc4Code(string rc4) {
        PlayerPrefs.SetString("userinfo.sso.rc4", rc4);
        PlayerPrefs.Save();
    }

    public static string getSSOID() {
        return PlayerPrefs.GetString("userinfo.sso.id");
    }
    public static void setSSOID(string ssoid) {
        PlayerPrefs.SetString("userinfo.sso.id", ssoid);
        PlayerPrefs.Save();
    }
    public static string getName() {
        return PlayerPrefs.GetString("userinfo.name");
    }
    public static void setName(string name) {
        PlayerPrefs.SetString("userinfo.name", name);
        PlayerPrefs.Save();
    }
    public static string getInvID() {
        return PlayerPrefs.GetString("userinfo.sso.invID");
    }
    /// <summary>
    /// Like setSSOChannel, no Save here; see SetStoryStep.
    /// </summary>
    public static void setInvID(string id) {
        PlayerPrefs.SetString("userinfo.sso.invID", id);
    }
    public static int getSSOChannel() {
        return PlayerPrefs.GetInt("userinfo.sso.channel");
    }
    public static void setSSOChannel(int channel) {
        PlayerPrefs.SetInt("userinfo.sso.channel", channel);
    }

    /// <summary>
    /// Checks the stored id, not a field.
    /// </summary>
    public static bool isSSOIDNull() {
        return string.IsNullOrEmpty(getSSOID());
    }
    public static void save() {
        PlayerPrefs.Save();
    }


    public static string getPushToken() {
        return string.Empty;
    }

    public static void setUid(string uid) {
        PlayerPrefs.SetString("userinfo.uid", uid);
        PlayerPrefs.Save();
    }

    public static string getUid() {
        return PlayerPrefs.GetString("userinfo.uid");
    }

	/// <summary>
	/// Reads the uid field, which setUid does not change.
	/// </summary>
	public static bool isUidNull() {
		return string.IsNullOrEmpty(uid);
	}

	public static bool isRC4Null() {
		return string.IsNullOrEmpty(rc4);
	}

	public static bool isTokenNull() {
		return string.IsNullOrEmpty(token);
	}

	/// <summary>
	/// True once Time.realtimeSinceStartup has passed tokenVaild, e.g. realtime 120 against
	/// tokenVaild 100.
	/// </summary>
	public static bool isTokenVaild() {
		return tokenVaild < Time.realtimeSinceStartup;
	}

}
