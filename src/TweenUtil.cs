/*
 * Slides a GameObject horizontally by one screen width by starting TweenPosition components. Those
 * components are grouped by tweenGroup: 11 slides in from the right and 12 slides out to the left.
 * Each method first caches the screen width scaled to a 720-unit height. It then restarts matching
 * tweens already on the object and adds a new one only when a group is missing. Reused tweens keep
 * their stored from, to and duration, so the duration argument affects only newly added ones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TweenUtil : MonoBehaviour
{
	/// <summary>
	/// 0 means the width is not computed yet. setScreenWidth fills it on first use, and later calls
	/// keep that value.
	/// </summary>
	public static int screenWidth = 0;
	public static int screenHeight = 720;
	public static void setScreenWidth() {
		if(screenWidth == 0) {
			// Width in units where the screen height is 720: a 1920x1080 screen gives
			// ceil(1920*720/1080) = 1280.
			screenWidth = (int)Math.Ceiling(Screen.width * 720.0f/Screen.height);
		}
	}

    /**瞬间移动到屏幕右边*/
    public static void JumpToRight(GameObject go)
    {
		setScreenWidth();
        go.transform.localPosition = new Vector3(screenWidth, 0, 0);
    }

    /**先向屏幕左边滚出，再从屏幕右边滚回，此为同一个GameObject，拥有两个TweenPosition函数，使用 TweenPosition 的 tweenGroup 来区分*/
    public static void TweenRightInAndOut(GameObject go, float duration)
    {
		setScreenWidth();
        // Groups still to find. Each is removed at its first match, so only the first component
        // per group is restarted, and any group left over is created below. Unlike TweenRightIn,
        // tweens of other groups stay enabled.
        List<int> list = new List<int>();
        list.Add(11);
        list.Add(12);

        TweenPosition[] tps = go.GetComponents<TweenPosition>();
        for (int i = 0; i < tps.Length; i++)
        {
            if (list.Contains(tps[i].tweenGroup))
            {
                tps[i].ResetToBeginning();
                tps[i].PlayForward();
                list.Remove(tps[i].tweenGroup);
            }
        }

        if (list.Count != 0)
        {
            if (list.Contains(11)) {
                TweenPosition tp1 = go.AddComponent<TweenPosition>();
                tp1.from = new Vector3(screenWidth, 0, 0);
                tp1.to = Vector3.zero;
                tp1.duration = duration;
                // Delaying the new slide-in by duration lets the group-12 slide-out finish first.
                tp1.delay = duration;
                tp1.tweenGroup = 11;
                tp1.PlayForward();
            }

            if (list.Contains(12)) {
                TweenPosition tp2 = go.AddComponent<TweenPosition>();
                tp2.from = Vector3.zero;
                tp2.to = new Vector3(-screenWidth, 0, 0);
                tp2.duration = duration;
                tp2.tweenGroup = 12;
                tp2.PlayForward();
            }
        }
    }

    /**从右边滚入，使用 TweenPosition 的 tweenGroup ＝ 11*/
    public static void TweenRightIn(GameObject go, float duration)
    {
		setScreenWidth();
        bool E11 = true;
        TweenPosition[] tps = go.GetComponents<TweenPosition>();
        // Every other tween on the object is disabled so it stops moving the object while the
        // slide-in plays.
        for (int i = 0; i < tps.Length; i++)
        {
            if (tps[i].tweenGroup == 11)
            {
                E11 = false;
                tps[i].enabled = true;
                tps[i].ResetToBeginning();
                tps[i].PlayForward();
            }
            else {
                tps[i].enabled = false;
            }
        }

        // No group-11 tween existed, so one is added. With duration 0.3 it waits 0.3 s and arrives
        // at 0.6 s.
        if (E11)
        {
            TweenPosition tp1 = go.AddComponent<TweenPosition>();
            tp1.from = new Vector3(screenWidth, 0, 0);
            tp1.to = Vector3.zero;
            tp1.duration = duration;
            tp1.delay = duration;
            tp1.tweenGroup = 11;
            tp1.PlayForward();
        }
    }

    /**向左边滚出，使用 TweenPosition 的 tweenGroup ＝ 12*/
    public static void TweenLeftOut(GameObject go, float duration)
    {
		setScreenWidth();
        // Mirrors TweenRightIn for group 12: other tweens are disabled, and a new slide-out is
        // added only when none exists.
        bool E12 = true;
        TweenPosition[] tps = go.GetComponents<TweenPosition>();
        for (int i = 0; i < tps.Length; i++)
        {
            if (tps[i].tweenGroup == 12)
            {
                E12 = false;
                tps[i].enabled = true;
                tps[i].ResetToBeginning();
                tps[i].PlayForward();
            }
            else {
                tps[i].enabled = false;
            }
        }

        if (E12)
        {
            TweenPosition tp1 = go.AddComponent<TweenPosition>();
            tp1.from = Vector3.zero;
            tp1.to = new Vector3(-screenWidth, 0, 0);
            tp1.duration = duration;
            // The new slide-out moves at once, as in TweenRightInAndOut.
            tp1.delay = 0f;
            tp1.tweenGroup = 12;
            tp1.PlayForward();
        }
    }
}
