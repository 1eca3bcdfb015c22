/*
 * Instantiates prefabs from Resources and attaches them under a parent given directly, by name, or
 * defaulting to the object named "UI Root". It then resets their local position and scale.
 */
using UnityEngine;

public class UILoader {

    public const string PREFAB_ROOT = "SangoExPrefab/";

    public UILoader() {
    }

    public static GameObject load(string uri) {
        return load(uri, GameObject.Find("UI Root"));
    }

    /// <summary>
    /// 使用对象名称加载
    /// </summary>
    public static GameObject load(string uri, string parentName) {
        return load(uri, GameObject.Find(parentName));
    }

    /// <summary>
    /// 使用GameObject加载
    /// </summary>
    public static GameObject load(string uri, GameObject parent) {
        // The cast requires uri to name a GameObject prefab; if no parent is found, the instance
        // is left unparented.
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load(uri));
        if (parent != null) {
            go.transform.parent = parent.transform;
        }

        go.transform.localPosition = new Vector3(0f, 0f, 0f);
        go.transform.localScale = new Vector3(1f, 1f, 1f);
        return go;
    }

    /// <summary>
    /// 深度从上到下，0 - 1000
    /// </summary>
    public static GameObject load(string uri, GameObject parent, int depth) {
        GameObject go = load(uri, parent);

        // The prefab root must carry a UIWidget.
        go.GetComponent<UIWidget>().depth = depth;
        return go;
    }

}
