/*
 * Shows a short text message: MakeToast instantiates the toast prefab under the UI root of a given
 * object and sets its label. After a delay it plays the object's TweenAlpha in reverse and
 * destroys the object when that tween finishes.
 */
using UnityEngine;

public class TelsavanToast : MonoBehaviour {
    private UILabel _Text;

    // Use this for initialization
    void Awake() {
        // Awake runs inside Instantiate, so the label is found before MakeToast calls SetupText.
        _Text = gameObject.transform.Find("msg").GetComponent<UILabel>();
    }

    private void Start() {
        // The toast starts fading one second after it appears, unless ChangeFadeOff has already
        // set its own timer.
        if (!IsInvoking("FadeOff")) {
            Invoke("FadeOff", 1f);
        }
    }

    // Update is called once per frame
    void Update() {

    }

    public void SetupText(string text) {
        _Text.text = text;
    }

    public static void MakeToast(string msg, GameObject parent) {
        GameObject Root = NGUITools.GetRoot(parent);
        GameObject go = UILoader.load("Prefab/Toast", Root);
        go.GetComponent<TelsavanToast>().SetupText(msg);
    }

    public static void MakeToast(string msg, GameObject parent, float lastSecond) {
        GameObject Root = NGUITools.GetRoot(parent);
        GameObject go = UILoader.load("Prefab/Toast", Root);
        TelsavanToast toast = go.GetComponent<TelsavanToast>();
        toast.ChangeFadeOff(lastSecond);
        toast.SetupText(msg);
    }

    /// <summary>
    /// Runs before Start, so Start sees this pending invoke and keeps the custom delay.
    /// </summary>
    private void ChangeFadeOff(float second) {
        CancelInvoke("FadeOff");
        Invoke("FadeOff", second);
    }

    private void FadeOff() {
        TweenAlpha ta = gameObject.GetComponent<TweenAlpha>();
        ta.SetOnFinished(Exit);
        ta.PlayReverse();
    }

    private void Exit() {
        Destroy(gameObject);
    }


}
