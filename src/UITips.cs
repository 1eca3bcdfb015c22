/*
 * Wraps one instance of the Tips dialog prefab: the constructor loads it and finds its two
 * buttons. show or showParam fill the title and content, attach any callbacks plus close to both
 * buttons, and grow the border for long content. Setters return the same object for chaining, and
 * close destroys the dialog. The static helpers build a one-button notice.
 */
using UnityEngine;
using System;

public class UITips {

	private GameObject _tips;
	private UIButton _leftButton;
	private UIButton _rightButton;

	private UISprite _showButton;

	/// <summary>
	/// Shared by every instance, so dialogs are named TIPS0, TIPS1 and so on.
	/// </summary>
	private static int _count = 0;

	private int height  = 120;
	
	/// <summary>
	/// checkHeight inside show replaces this height when the content needs more than 3 lines.
	/// </summary>
	public static void SimpleTips(string title,string content,int height) {
		UITips tips = new UITips();
		tips.setHeight(height);
		tips.show(title,content);
	}


	public static void ErrorTips(string errorCode) {
		UITips tips = new UITips();
		tips.setHeight(200);
		tips.show("错误","出现错误，代码："+errorCode);
	}


	public UITips() {
		// With no parent given, the dialog goes under the object named "UI Root".
		_tips = UILoader.load("Prefab/UI/Tips");
		init();
	}

	public UITips(GameObject parent) {
		_tips = UILoader.load("Prefab/UI/Tips",parent);
		init();
	}

	public UITips(string parent) {
		_tips = UILoader.load("Prefab/UI/Tips",parent);
		init();
	}

	private void init() {
		_tips.name = "TIPS" + _count++;
		_leftButton = _tips.transform.Find("Anchor/ButtonLeft").GetComponent<UIButton>();
		_rightButton = _tips.transform.Find("Anchor/ButtonRight").GetComponent<UIButton>();
	}

	public GameObject getGameObject() {
		return this._tips;
	}

	public UITips show(string title,string content,EventDelegate.Callback leftClick,EventDelegate.Callback rightClick) {
		_tips.transform.Find("Anchor/Title").GetComponent<UILabel>().text = title;
		_tips.transform.Find("Anchor/Content").GetComponent<UILabel>().text = content;
		// Callbacks are added to onClick ahead of close.
		if (leftClick != null)
			EventDelegate.Add(_leftButton.onClick,leftClick);
		if (rightClick != null) 
			EventDelegate.Add(_rightButton.onClick,rightClick);

		EventDelegate.Add(_leftButton.onClick,close);
		EventDelegate.Add(_rightButton.onClick,close);

		checkHeight(content);
		return this;
	}

	public UITips showParam(string title,string content,EventDelegate leftClick,EventDelegate rightClick) {
		_tips.transform.Find("Anchor/Title").GetComponent<UILabel>().text = title;
		_tips.transform.Find("Anchor/Content").GetComponent<UILabel>().text = content;

		if (leftClick != null)
			_leftButton.onClick.Add(leftClick);
		if (rightClick != null) 
			_rightButton.onClick.Add(rightClick);

		EventDelegate.Add(_leftButton.onClick,close);
		EventDelegate.Add(_rightButton.onClick,close);
		checkHeight(content);
		return this;
	}

	public void checkHeight(string content) {
		//大于14个字一行，大于3行，多出的一行40高
		int line = (int)Math.Ceiling(content.Length / 14F);
		// Example: 50 characters give ceil(50/14) = 4 lines, so setHeight(160); up to 42
		// characters the height is left alone.
		if (line > 3) {
			setHeight(line * 40);
		}
	}


	public UITips showParam(string title,string content,EventDelegate rightClick) {
		return showParam(title,content,null,rightClick);
	}

	public UITips show(string title,string content,EventDelegate.Callback rightClick) {
		return show(title,content,null,rightClick);
	}

	/// <summary>
	/// Removes the left button, so only the right one remains and its click just closes.
	/// </summary>
	public UITips show(string title,string content) {
		hiddenButton(true);
		show(title,content,null,null);
		return this;
	}

	public UITips setDepth(int depth) {
		_tips.GetComponent<UIPanel>().depth = depth;
		return this;
	}

	/// <summary>
	/// Same as the two-argument show, with the right button relabeled.
	/// </summary>
	public UITips show(string title,string content,string button) {
		hiddenButton(true);
		setRightButton(button);
		show(title,content,null,null);
		return this;
	}


	/// <summary>
	/// Destroys one button and records the other's sprite in _showButton.
	/// </summary>
	public UITips hiddenButton(bool isLeft) {
		if (isLeft) {
			UnityEngine.Object.Destroy(_leftButton.gameObject);
			_showButton = _rightButton.GetComponent<UISprite>();
		}else {
			UnityEngine.Object.Destroy(_rightButton.gameObject);
			_showButton = _leftButton.GetComponent<UISprite>();
		}
		return this;
	}

	public UITips setLeftButton(string str) {
		if (_leftButton != null && !string.IsNullOrEmpty(str)){
			_leftButton.transform.Find("Label").GetComponent<UILabel>().text = str;
		}
		return this;
	}

	public UITips setLeftButton(EventDelegate.Callback callback) {
		if (_leftButton != null && callback != null) {
			EventDelegate.Add(_leftButton.onClick,callback);
		}
		return this;
	}

	public UITips setRightButton(EventDelegate.Callback callback) {
		if (_rightButton != null && callback != null) {
			EventDelegate.Add(_rightButton.onClick,callback);
		}
		return this;
	}

	public UITips setRightButton(string str) {
		if (_rightButton != null && !string.IsNullOrEmpty(str)) {
			_rightButton.transform.Find("Label").GetComponent<UILabel>().text = str;
		}
		return this;
	}

	/// <summary>
	/// Both buttons call close, but the null check makes any later call do nothing.
	/// </summary>
	public void close() {
		if (_tips != null) {
			_leftButton = null;
			_rightButton = null;
			UnityEngine.Object.Destroy(_tips);
			_tips = null;
		}
	}

	/// <summary>
	/// Clamped to at least 60; the border is 480 wide and 80 taller, e.g. 120 gives 480x200.
	/// </summary>
	public UITips setHeight(int h) {
		if( h<60){
			h = 60;
		}
		this.height = h;
		_tips.transform.Find("Anchor/Border").gameObject.GetComponent<UISprite>().SetDimensions(480,80 + this.height);
		return this;
	}


}
