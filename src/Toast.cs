/*
 * Shows a short message that pops in and then fades away. MakeToast instantiates the toast prefab
 * under a parent and calls Show, which sets the label and plays the background's scale tween. When
 * that tween finishes, TurnBack adds an alpha tween that waits one second and fades the background
 * out over half a second, and GoodBye then destroys the toast.
 */
using System;
using UnityEngine;

    public class Toast:MonoBehaviour
    {
        private UILabel _text;
        private string text;
        private GameObject _bg;
        
        private float displayTimeInSecond = 2.0f;

        public string Text
        {
            set { text = value; }
            get { return text; }
        }

        public float DisplayTimeInSecond
        {
            set { displayTimeInSecond = value; }
            get { return displayTimeInSecond; }
        }

        

	    // Use this for initialization
        void Awake()
        {
            _text = gameObject.transform.Find("Label").GetComponent<UILabel>();
            _bg = gameObject.transform.Find("bg").gameObject;
	    }

	    // Use this for initialization
	    void Start () {
	
	    }

        /// <summary>
        /// Finds the parent by name with GameObject.Find; if none is found, the reparenting in the
        /// other overload throws.
        /// </summary>
        public static void MakeToast(string parent, string text)
        {
            MakeToast(GameObject.Find(parent), text);
        }

        public static void MakeToast(GameObject parent, string text)
        {
            GameObject go = Instantiate(Resources.Load("Prefab/UI/Toast")) as GameObject;
            Toast toast = go.GetComponent<Toast>();
            go.transform.parent = parent.transform;
            toast.Text=text;
            toast.Show();
        }

        public void Show()
        {
            gameObject.SetActive(true);
            _text.text = Text;
            // Resets the scale to one after reparenting so the toast shows at its own size under
            // the new parent.
            gameObject.transform.localScale=Vector3.one;
            
            TweenScale tween=_bg.GetComponent<TweenScale>();
            tween.duration = 0.4f;
            tween.SetOnFinished(TurnBack);
            tween.PlayForward();
        }

        private void TurnBack()
        {
            // Each toast is shown once, so a new alpha tween is added here, fading from the
            // sprite's current alpha to zero.
            TweenAlpha tween=_bg.AddComponent<TweenAlpha>();
            tween.duration = 0.5f;
            tween.from = _bg.GetComponent<UISprite>().alpha;
            tween.to = 0;
            tween.delay = 1.0f;
            tween.SetOnFinished(GoodBye);
            tween.PlayForward();
        }

        void GoodBye()
        {
            Destroy(gameObject);
        }

	    // Update is called once per frame
	    void Update () {
	
	    }
        /// <summary>
        /// Fixed message texts meant to be passed to MakeToast.
        /// </summary>
        public static class Resource
        {
            public static String NO_NOMENY="没钱啊少年，别搞笑了吧。";
            public static String NO_BUYTIMES="征收次数达到上限，升级VIP可以征收次数。";
        }
    }
