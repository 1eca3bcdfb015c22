/*
 * Drives the welcome scene: Start sets the background sprite, and TryLogin1 saves a local user
 * profile. 0.1 s later it sends a group-login command; when that finishes, a failure tip appears
 * if no user id came back.
 */
using UnityEngine;

public class GameWelcome : MonoBehaviour
{

	UI2DSprite bg;

	void Awake ()
	{

		bg = this.gameObject.transform.Find ("bg_panel/bg")
			.GetComponent<UI2DSprite> ();
		
	}
	
	public void TryLogin1 ()
	{



		UserInfo.setSSOChannel (0);
		UserInfo.setSSOID (Global.GetUC ());


		UserInfo.setName ("本机用户");
		UserInfo.save ();
		
		Invoke ("LoginGameGroup", 0.1f);
		
	}

	void LoginGameGroup ()
	{
		TelsavanSocket s = TelsavanSocket.MakeSocketMessageBox (this.gameObject);
		
		s.AddOnFinished (OnLoginGameGroupComplete);
		
		s.SendMessage (SwordmanCommand.UserLoginGroup ());
		
	}
	
	void OnLoginGameGroupComplete ()
	{
		
		if (UserInfo.isUidNull ())
		{
			
			LoggerHelper.Log ("Login Game Group Failed");

			new UITips ().show ("提示","登陆失败！");
			
			return;
		}
		
	}

	// Use this for initialization
	void Start ()
	{
		
		bg.nextSprite = SpriteUtil.GetSprite ("background/welcome_bg");
		
	}

	// Update is called once per frame
	void Update ()
	{

	}

}
