/*
 * Plays a scripted scene from a queue of JSON-encoded steps. SetContent fills the queue and Play
 * starts a 0.1-second repeating tick. On each tick the player either counts down the current
 * step's wait, refitting the background as it does, or takes and runs the next step. A step can
 * show, dim, restore, blink or remove one of two character sprites, show a line or an aside, swap
 * or animate the background, or pause on a tips dialog until NextRundown releases it. When the
 * queue runs out, the object destroys itself and calls the callback given to MakeTheatre.
 */
using System;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

    public class Theatre : MonoBehaviour
    {
        /// <summary>
        /// Milliseconds per tick, used to turn a step's LastSecond into a tick count; it matches
        /// the 0.1-second repeat rate in Play.
        /// </summary>
        private const int RunningInterval = 100;
        public const int LEFT_SIDE = 0;
        public const int RIGHT_SIDE = 1;
        public const int ACTIVE = 0;
        public const int INACTIVE = 1;
        private GameObject _Background;
        private UI2DSprite _BG;
        private UILabel _Lines;
        private UILabel _LeftName;
        private GameObject _Aside;
        private GameObject _LeftNameFrame;
        private GameObject _MaskButton;
        private GameObject _LeftCharacter;
        private GameObject _RightCharacter;

        private GameObject TheatreCamera;
        private GameObject _LinesFrame;
        /// <summary>
        /// Ticks left before the next step is taken; at zero or below, the next tick runs the next
        /// step.
        /// </summary>
        private volatile int TimeCount;
        /// <summary>
        /// Pending steps, each a JSON string for one Rundown, consumed from the front.
        /// </summary>
        private ArrayList Content;
        private Action afterAction;
        /// <summary>
        /// Loads the Theatre prefab from Resources and returns its component; passing true for
        /// withoutCamera turns off the prefab's own camera, and PlayEnd is stored to run once
        /// playback ends.
        /// </summary>
        public static Theatre MakeTheatre(GameObject parent, bool withoutCamera, Action PlayEnd)
        {
            GameObject go = Instantiate(Resources.Load("Prefab/Theatre")) as GameObject;
            Theatre a = go.GetComponent<Theatre>();
            if (withoutCamera)
            {
                a.RemoveInHouseCamera();
            }
            a.afterAction = PlayEnd;
            return a;
        }

        /// <summary>
        /// Looks up the child objects by fixed hierarchy paths, so the prefab must keep these paths
        /// or the lookups fail here.
        /// </summary>
        void Awake()
        {
            TheatreCamera=gameObject.transform.Find("Camera").gameObject;
            _Background = gameObject.transform.Find("BG/bg_pic").gameObject;
            _BG = _Background.GetComponent<UI2DSprite>();
            _LeftNameFrame=gameObject.transform.Find("Lines/frame/Name_Left").gameObject;
            _LeftName=_LeftNameFrame.GetComponentInChildren<UILabel>();
            _Lines=gameObject.transform.Find("Lines/frame/LinesText").GetComponent<UILabel>();
            _LeftCharacter = gameObject.transform.Find("Character/LeftCharacter").gameObject;
            _RightCharacter = gameObject.transform.Find("Character/RightCharacter").gameObject;
            _Aside = gameObject.transform.Find("Lines/Aside").gameObject;
            _LinesFrame = gameObject.transform.Find("Lines/frame").gameObject;
            _MaskButton=gameObject.transform.Find("Interacter/Bt").gameObject;
        }
		// Use this for initialization
		void Start ()
        {
            // Clears any background picture and hides the characters, name frame, lines frame and
            // aside, so the scene starts empty until the first step.
            _BG.sprite2D = null;
            HideAll();
        }

        /// <summary>
        /// Expects a JSON array whose items are themselves JSON strings for Rundown objects, as
        /// produced by MakeDemoContent; it must run before Play, since RundownPlayer reads Content.
        /// </summary>
        public void SetContent(string content)
        {
            LoggerHelper.Log("Reciver Content: " + content);
            Content = JsonMapper.ToObject<ArrayList>(content);
        }

        public void Play()
        {
            // Calls RundownPlayer at once and then every 0.1 seconds until the queue is empty.
            InvokeRepeating("RundownPlayer", 0, 0.1f);
        }

        /// <summary>
        /// Step timing example: LastSecond 2000 gives TimeCount 20, so 20 ticks count down and the
        /// following tick (about 2.1 seconds later) runs the next step; LastSecond 0 runs the next
        /// step on the very next tick.
        /// </summary>
        void RundownPlayer()
        {
            if (TimeCount <= 0)
            {
                // An empty queue stops the repeating call before JumpOver destroys the object, so
                // no tick runs after teardown.
                if (Content.Count == 0)
                {
                    CancelInvoke("RundownPlayer");
                    JumpOver();
                    return;
                }
                // Each queue item is parsed a second time, here from its JSON string into a
                // Rundown.
                Rundown r = JsonMapper.ToObject<Rundown>(Content[0].ToString());
                Content.RemoveAt(0);
                Content.TrimToSize();
                RunCommand(r);
            }
            else
            {
                RenewBgPostion();
                TimeCount--;
            }
        }

        public void HideAll()
        {
            _LeftNameFrame.SetActive(false);
            _LeftCharacter.SetActive(false);
            _RightCharacter.SetActive(false);
            _Aside.SetActive(false);
            _LinesFrame.SetActive(false);
        }

        public void HideGameObject(GameObject o)
        {
            o.SetActive(false);
        }

        /// <summary>
        /// Sets the aside text on its Label child, then restarts the aside's alpha tween from its
        /// start so each new aside fades in again.
        /// </summary>
        public void ShowAside(string aside)
        {
            UILabel label = _Aside.transform.FindChild("Label").GetComponent<UILabel>();
            label.text = aside;
            TweenAlpha a = _Aside.GetComponent<TweenAlpha>();
            _Aside.SetActive(true);
            a.ResetToBeginning();
            a.PlayForward();
            
        }

        /// <summary>
        /// A null step sets the countdown to zero, so the next tick moves straight on.
        /// </summary>
        public void RunCommand(Rundown r)
        {
            if (r != null)
            {
                // LastSecond / RunningInterval is integer division, so it truncates before
                // rounding: 2050 gives 20 ticks, and any value under 100 gives 0.
                TimeCount = Mathf.RoundToInt(r.LastSecond/RunningInterval);
            }
            else
            {
                TimeCount = 0;
                return;
            }
            
            // Step types: 0 show, 1 dim, 2 restore, 3 remove a character, 4 speak, 5 to 7
            // background effects, 8 blink a character, 9 hide the name, 11 and 12 show and hide
            // the lines frame; unknown types only apply the shared fields below.
            switch (r.Type)
            {
                case 0:
                    ShowCharacter(r.Character,r.CharacterPostion,r.CharacterState);
                    break;
                case 1:
                    InactiveCharacter(r.CharacterPostion);
                    break;
                case 4:
                    SpeakLine(r.CharacterPostion,r.Lines);
                    break;
                case 2:
                    ActiveCharacter(r.CharacterPostion);
                    break;
                case 3:
                    RemoveCharacter(r.CharacterPostion);
                    break;
                case 5:
                    BGEffect(1);
                    break;
                case 6:
                    BGEffect(2);
                    break;
                case 7:
                    BGEffect(3);
                    break;
                case 8:
                    CharacterBlink(r.CharacterPostion);
                    break;
                case 9:
                    HiddenNames(r.CharacterPostion);
                    break;
                case 11:
                    _LinesFrame.SetActive(true);
                    break;
                case 12:
                    _LinesFrame.SetActive(false);
                    break;
                // Holds the countdown at int.MaxValue so the ticks keep counting down but never
                // reach the next step; the tips dialog's callback, NextRundown, resets it to zero.
                // Returning here skips the shared fields below.
                case 13:
                    TimeCount = int.MaxValue;
                    new UITips(gameObject).hiddenButton(true).show(r.Character, r.CharacterName, NextRundown);
                    return;
                default: break;
            }

            // These fields apply after every step type except 13, so a single step can also change
            // the background, aside, line and speaker name.
            if (!String.IsNullOrEmpty(r.Background))
            {
                SetupBackgroundPIC(r.Background);
            }
            if (!String.IsNullOrEmpty(r.Aside))
            {
                ShowAside(r.Aside);
            }
            if(!String.IsNullOrEmpty(r.Lines))
            {
                SpeakLine(r.CharacterPostion, r.Lines);
            }
            // Whatever the step's position, the name always goes to the single left-side name
            // frame.
            if(!String.IsNullOrEmpty(r.CharacterName))
            {
                _LeftName.text = r.CharacterName;
                _LeftNameFrame.SetActive(true);
            }
        }
        
        public void RunCommand(string rundown)
        {
            RunCommand(JsonMapper.ToObject<Rundown>(rundown));
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so the callback below still runs in this
        /// call; unloading unused assets lets the scene's sprites be freed.
        /// </summary>
        public void JumpOver()
        {
            GameObject.Destroy(gameObject);
            Resources.UnloadUnusedAssets();
            if (afterAction != null)
            {
                afterAction.Invoke();               
                LoggerHelper.Log("Theatre Player Over");
            }
            else
            {
                LoggerHelper.Log("Treatre End without any callback.");
            }
        }

        /// <summary>
        /// Position must be LEFT_SIDE or RIGHT_SIDE; removing the left character also hides the
        /// name frame.
        /// </summary>
        void RemoveCharacter(int postion)
        {
            if (postion == LEFT_SIDE)
            {
                _LeftCharacter.SetActive(false);    
                _LeftNameFrame.SetActive(false);
            }
            else if (postion == RIGHT_SIDE)
            {
                _RightCharacter.SetActive(false);
            }
            else
            {
                Debug.Log("Postion Error, Should be 0 or 1, but is " + postion);
                return;
            }
        }

        /// <summary>
        /// Restores a dimmed character: resets its scale tween and returns its tint to white, the
        /// reverse of InactiveCharacter.
        /// </summary>
        void ActiveCharacter(int postion)
        {
            UI2DSprite character;
            TweenScale tweens;
            if (postion == LEFT_SIDE)
            {
                character = _LeftCharacter.GetComponent<UI2DSprite>();
                tweens = _LeftCharacter.GetComponent<TweenScale>();
            }
            else if (postion == RIGHT_SIDE)
            {
                character = _RightCharacter.GetComponent<UI2DSprite>();
                tweens = _RightCharacter.GetComponent<TweenScale>();
            }
            else
            {
                Debug.Log("Postion Error, Should be 0 or 1, but is " + postion);
                return;
            }
            tweens.PlayReverse();
            tweens.ResetToBeginning();
            character.color=Color.white;
        }

        /// <summary>
        /// Hides the only name frame; the position is not consulted.
        /// </summary>
        void HiddenNames(int postion)
        {
            _LeftNameFrame.SetActive(false);
        }

        /// <summary>
        /// Marks a character as not speaking by tinting it gray and playing its scale tween forward
        /// from the start.
        /// </summary>
        void InactiveCharacter(int postion)
        {
            UI2DSprite character;
            TweenScale tweens;
            if (postion == LEFT_SIDE)
            {
                character = _LeftCharacter.GetComponent<UI2DSprite>();
                tweens = _LeftCharacter.GetComponent<TweenScale>();
            }
            else if (postion == RIGHT_SIDE)
            {
                character = _RightCharacter.GetComponent<UI2DSprite>();
                tweens = _RightCharacter.GetComponent<TweenScale>();
            }
            else
            {
                Debug.Log("Postion Error, Should be 0 or 1, but is " + postion);
                return;
            }
            tweens.ResetToBeginning();
            tweens.PlayForward();
            character.color = Color.gray;
        }

        void Update()
        {
     
        }

        /// <summary>
        /// Any position other than LEFT_SIDE selects the right character.
        /// </summary>
        void CharacterBlink(int postion)
        {
            UI2DSprite s;
            if (postion == LEFT_SIDE)
            {
                s=_LeftCharacter.GetComponent<UI2DSprite>();
            }
            else
            {
                s=_RightCharacter.GetComponent<UI2DSprite>();
            }
            StartCoroutine("BlinkSprite", s);
        }

        /// <summary>
        /// Effect 1 restarts the background's position tween, 2 restarts its scale tween, and 3
        /// blinks the background sprite.
        /// </summary>
        void BGEffect(int effectID)
        {
            switch (effectID)
            {
                case 1:
                    TweenPosition tweenMove = _Background.GetComponent<TweenPosition>();
                    tweenMove.ResetToBeginning();
                    tweenMove.PlayForward();
                    tweenMove.ResetToBeginning();
            break;
                case 2:
                    TweenScale tweenScale = _Background.GetComponent<TweenScale>();
                    tweenScale.ResetToBeginning();
                    tweenScale.PlayForward();
                    tweenScale.ResetToBeginning();
            break;
                case 3:
                    StartCoroutine("BlinkSprite",_BG);
            break;
                default: break;
            }
        }

        /// <summary>
        /// Alternates white and black for 15 steps of 0.1 seconds (8 white, 7 black, about 1.5
        /// seconds), then puts back the tint the sprite had when the blink began.
        /// </summary>
        IEnumerator BlinkSprite(UI2DSprite sp)
        {
            Color org = sp.color;
            for (int i = 0; i < 15; i++)
            {
                if (i % 2 == 0)
                {
                    sp.color=Color.white;
                }
                else
                {
                    sp.color=Color.black;
                }

                //切换频率
                yield return new WaitForSeconds(0.1f);
            }
            sp.color = org;
        }

        public void RemoveInHouseCamera()
        {
            TheatreCamera.SetActive(false);
        }

        /// <summary>
        /// Resets the tint to white, refits the size and queues the sprite from the background
        /// folder through nextSprite.
        /// </summary>
        public void SetupBackgroundPIC(string bgName)
        {
            _BG.color=Color.white;
            Sprite sp=SpriteUtil.GetSprite("background/" + bgName);
            RenewBgPostion();
            _BG.nextSprite = sp;
        }

        /// <summary>
        /// Stretches the background to the screen's width in UI units and keeps a 4:3 shape: with a
        /// 16:9 screen and an activeHeight of 720, the width is 1280 and the height is 960. Each
        /// waiting tick calls this, so the size follows screen changes.
        /// </summary>
        void RenewBgPostion()
        {

            Sprite sp = _BG.sprite2D;

            UIWidget widegt = _Background.GetComponent<UIWidget>();
            float nowratio = (1f * Screen.width / Screen.height);
            float picratio = 1.3333334f;
            //缩放缩放这个对象  设置成全屏
            widegt.width = Mathf.RoundToInt(nowratio * gameObject.GetComponent<UIRoot>().activeHeight);
            widegt.height = Mathf.RoundToInt(widegt.width / picratio);
        }

        /// <summary>
        /// Any position other than LEFT_SIDE selects the right character; the sprite is loaded from
        /// the Character folder and its tint reset to white.
        /// </summary>
        void ShowCharacter(String character, int postion, int state)
        {
            GameObject c;
            if (postion == LEFT_SIDE)
            {
                c = _LeftCharacter;
            }
            else
            {
                c = _RightCharacter;
            }
            c.SetActive(true);
            UI2DSprite s = c.GetComponent<UI2DSprite>();
            s.color = Color.white;
            s.nextSprite = SpriteUtil.GetSprite("Character/" + character);
        }

        /// <summary>
        /// Opens the lines frame and sets the text; the position is not used.
        /// </summary>
        void SpeakLine(int postion, String lines)
        {
            _LinesFrame.SetActive(true);
            _Lines.text = lines;
        }
        /// <summary>
        /// Releases a step 13 pause: a zero countdown lets the next tick run the next step, and the
        /// mask button is hidden for one second by ToNextRun.
        /// </summary>
        public void NextRundown()
        {
            TimeCount = 0;
            _MaskButton.SetActive(false);
            StartCoroutine("ToNextRun");
            
        }
        IEnumerator ToNextRun()
        {
            yield return new WaitForSeconds(1.0f);
            _MaskButton.SetActive(true);
            
        }

        /// <summary>
        /// Builds a sample script as a JSON array of JSON strings, the format SetContent and
        /// RundownPlayer expect, running through most step types and ending with a type 13 tips
        /// pause.
        /// </summary>
        public static String MakeDemoContent()
        {
            ArrayList a=new ArrayList ();
            Rundown r;
            r = new Rundown();
            r.Type = 11;
            r.Background = "deathwing";
            r.Aside = "从前，有这样两个奇葩。";
            r.LastSecond = 2000;
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 0;
            r.Character = "sister2";
            r.CharacterName = "紫薇";
            r.CharacterPostion = Theatre.LEFT_SIDE;
            r.LastSecond = 1000;
            r.Lines = "尔康，我们被超越了……";
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 0;
            r.Character = "sister2";
            r.CharacterPostion = Theatre.RIGHT_SIDE;
            r.LastSecond = 0;
            r.CharacterName = "尔康";
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 1;
            r.CharacterPostion = Theatre.RIGHT_SIDE;
            r.LastSecond = 3000;
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 1;
            r.CharacterPostion = Theatre.LEFT_SIDE;
            r.LastSecond = 0;
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 2;
            r.CharacterPostion = Theatre.RIGHT_SIDE;
            r.LastSecond = 0;
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 4;
            r.Lines = "紫薇，我跟你说老实话，我不准备放你走。";
            r.CharacterPostion = Theatre.RIGHT_SIDE;
            r.LastSecond = 3000;
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 4;
            r.Lines = "紫薇，我要定了你，可是如何要你，是我现在最大的难题。";
            r.CharacterPostion = Theatre.RIGHT_SIDE;
            r.LastSecond = 0;
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 7;
            r.LastSecond = 3000;
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 8;
            r.CharacterPostion = Theatre.LEFT_SIDE;
            r.LastSecond = 3000;
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 1;
            r.CharacterPostion = Theatre.RIGHT_SIDE;
            r.LastSecond = 0;
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 2;
            r.CharacterPostion = Theatre.LEFT_SIDE;
            r.LastSecond = 0;
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 4;
            r.Lines = "我为你最后一个理由留下。";
            r.CharacterPostion = Theatre.LEFT_SIDE;
            r.LastSecond = 10000;
            a.Add(JsonMapper.ToJson(r));

            r = new Rundown();
            r.Type = 13;
            r.Character = "Game Over";
            r.CharacterName = "故事到这里还没有结束，但是Demo已经结束了。";
            r.LastSecond = 1000;
            a.Add(JsonMapper.ToJson(r));

            return JsonMapper.ToJson(a);
        }
    

    }

    /// <summary>
    /// One script step. LitJson serialises it through its public properties, so their names are the
    /// JSON keys; LastSecond is in milliseconds, and CharacterPostion takes LEFT_SIDE or
    /// RIGHT_SIDE.
    /// </summary>
    public class Rundown
    {
        public Rundown()
        {
            
        }

        public int Type { get; set;}
        public String Character { get; set; }
        public String CharacterName { get; set; }
        public int CharacterPostion { get; set; }
        public int CharacterState { get; set; }
        public int LastSecond { get; set; }
        public String Lines { get; set; }
        public String Aside { get; set; }
        public String Background { get; set; }
        
        public String ToJsonString()
        {
            return JsonMapper.ToJson(this);
        }
    }
