/*
 * Draws a vertical status bar next to a target in UI space, showing a value as the heights of a
 * front and a mid sprite over a back sprite. Setup runs lazily on Start or the first public call;
 * it sizes the bar from the target's sprite and places it with setPos. The animated setValue shows
 * the bar, makes one sprite jump and tweens the other, then hides all three when the tween ends.
 * The other setters only resize while hidden.
 */
using System;
using UnityEngine;

/// <summary>
/// UI状态栏
/// </summary>
[AddComponentMenu("NGUI/Examples/Follow Target")]
public class UIStatusbar : MonoBehaviour {

	public Transform target;

	/// <summary>
	/// Camera to draw the object with.
	/// </summary>

	public Camera gameCamera;

	/// <summary>
	/// Camera to use to determine the position on the screen.
	/// </summary>

	public Camera uiCamera;

	public bool disableIfInvisible = true;

	/// <summary>
	/// When the target has a SpriteRenderer, init replaces both from its texture; onLeft negates
	/// barDistance.
	/// </summary>
	public int barDistance = 55;
	public int barHeight = 150;

	public bool onLeft;

	private Transform mTrans;

	/// <summary>
	/// Divisor for the animated setValue until setMax or setValue(value, max) replaces it.
	/// </summary>
	private int maxValue = 10000;

	private UI2DSprite mSpriteFront;
	private UI2DSprite mSpriteMid;
	private UI2DSprite mSpriteBack;

	private TweenHeight mTweenMid;
	private TweenHeight mTweenFront;


	private int distance;
	private int lastValue;

	private bool mIsShow;

	void Awake() {
		mTrans = transform;
	}

	void Start() {
		if (!mIsShow)
			init();
	}

	private void init() {

		// Set first because setPos and Hide, called below, check it and would otherwise re-enter
		// init.
		mIsShow = true;
		if (target != null) {
			if (gameCamera == null)
				gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);

			if (uiCamera == null)
				uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);

			int barLength;
			if (target.gameObject.GetComponent<SpriteRenderer>() != null) {
				Texture2D tex = target.gameObject.GetComponent<SpriteRenderer>().sprite.texture;
				// Example: a 100x150 texture at unit scale gives barDistance 60, barHeight 150 and
				// width ceil(150/20) = 8; widths below 4 are raised to 4.
				barDistance = (int)(tex.width * target.localScale.x / 2) + 10;
				float size = tex.height * target.localScale.y;
				barHeight = (int)Math.Ceiling(size);
				barLength = (int)Math.Ceiling(size / 20);
			}else {
				barLength = (int)Math.Ceiling(barHeight / 20f);
			}

			if (onLeft) {
				barDistance *= -1;
			}
			setPos();

			if (barLength < 4)
				barLength = 4;

			UI2DSprite[] all = gameObject.GetComponentsInChildren<UI2DSprite>();
			for (int i = 0; i < all.Length; i++) {
				if (all[i].name == "StatusbarFront")
					mSpriteFront = all[i];

				if (all[i].name == "StatusbarBack")
					mSpriteBack = all[i];

				if (all[i].name == "StatusbarMid")
					mSpriteMid = all[i];

			}

			mSpriteBack.SetDimensions(barLength, barHeight);

			// Integer division: for barHeight 150 the front sits at y = -74, then front and mid
			// are made 2 shorter than the back.
			mSpriteFront.gameObject.transform.localPosition = new Vector3(0, barHeight / -2 + 1, 0);
			barHeight -= 2;
			mSpriteFront.height = barHeight;
			mSpriteMid.height = barHeight;

			mTweenMid = mSpriteMid.gameObject.GetComponent<TweenHeight>();
			mTweenFront = mSpriteFront.gameObject.GetComponent<TweenHeight>();

			Hide();
		}else {
			Debug.LogError("Expected to have 'target' set to a valid transform", this);
			enabled = false;
		}

	}

	public void setPos() {
		if (!mIsShow)
			init();
		Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
		// Visible when the camera is orthographic or the point lies in front of it, and, with
		// disableIfInvisible, strictly inside the viewport; otherwise the position stays
		// unchanged.
		bool visible = (gameCamera.isOrthoGraphic || pos.z > 0f) && (!disableIfInvisible || (pos.x > 0f && pos.x < 1f && pos.y > 0f && pos.y < 1f));
		if (visible) {
			transform.position = uiCamera.ViewportToWorldPoint(pos);
			Vector3 rLocalPos = mTrans.localPosition;
			//滚动条大小
			rLocalPos.x = Mathf.FloorToInt(rLocalPos.x) + barDistance;
			rLocalPos.y = Mathf.FloorToInt(rLocalPos.y);
			rLocalPos.z = 0f;
			mTrans.localPosition = rLocalPos;
		}
	}

	/// <summary>
	/// 设置状态条 不带动画-直接设置最大值
	/// </summary>
	public void setMax(int max) {
		if (!mIsShow)
			init();
		Show();
		this.maxValue = max;
		lastValue = max;
		mSpriteMid.height = barHeight;
		mSpriteFront.height = barHeight;

		// Hide follows, so this only resizes; the bar is shown only while an animated setValue
		// runs.
		Hide();
	}

	/// <summary>
	/// 设置状态条 不带动画-直接设置
	/// </summary>
	/// <param name="value">当前数值</param>
	/// <param name="max">最大数值</param>
	public void setValue(int value, int max) {
		if (!mIsShow)
			init();
		Show();
		maxValue = max;
		lastValue = value;
		// Integer math truncates: barHeight 148, value 30 and max 100 give 44; max must be
		// nonzero.
		mSpriteMid.height = barHeight * value / max;
		mSpriteFront.height = barHeight * value / max;

		Hide();
	}

	/// <summary>
	/// 设置状态条 带动画
	/// </summary>
	/// <param name="value">当前数值</param>
	/// <param name="duration">持续时间</param>
	public void setValue(int value, float duration) {
		if (!mIsShow)
			init();

		mTweenFront.gameObject.SetActive(true);
		mTweenMid.gameObject.SetActive(true);
		mSpriteBack.gameObject.SetActive(true);

		// On a rise the mid jumps to the new height and the front tweens up to it; on a fall the
		// front drops at once and the mid tweens down to it.
		if (value > lastValue) {

			mSpriteMid.height = barHeight * value / maxValue;

			mTweenFront.from = mSpriteFront.height;
			mTweenFront.to = mSpriteMid.height;
			mTweenFront.duration = duration;
			mTweenFront.SetOnFinished(Hide);

			mTweenFront.ResetToBeginning();
			mTweenFront.PlayForward();
		}else {
			mSpriteFront.height = barHeight * value / maxValue;

			mTweenMid.from = mSpriteMid.height;
			mTweenMid.to = mSpriteFront.height;
			mTweenMid.duration = duration;
			mTweenMid.SetOnFinished(Hide);

			mTweenMid.ResetToBeginning();
			mTweenMid.PlayForward();
		}
		lastValue = value;
	}

	private void Show() {
		if (!mIsShow)
			init();
		mTweenFront.gameObject.SetActive(true);
		mTweenMid.gameObject.SetActive(true);
		mSpriteBack.gameObject.SetActive(true);
	}

	public void Hide() {
		if (!mIsShow)
			init();
		mTweenFront.gameObject.SetActive(false);
		mTweenMid.gameObject.SetActive(false);
		mSpriteBack.gameObject.SetActive(false);
	}

}
