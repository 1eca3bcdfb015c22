/*
 * Holds one lazily created UILoading that shows and closes a single loading overlay loaded from
 * "Prefab/Loading". ShowLoading is separate and instantiates a new scene-transition root on every
 * call, with an optional timed destroy, parent, name and background alpha.
 */
using System;
using UnityEngine;

public class UILoading
{
    //Singleton
    private static UILoading _instance;
    private GameObject _loading;
    private string objectName = string.Empty;

    public UILoading()
    {

    }

    public static UILoading GetInstance()
    {
        if (_instance == null)
        {
            _instance = new UILoading();
        }
        return _instance;
    }

    public GameObject show()
    {
        // An empty objectName marks that no overlay is showing, so repeated calls return the
        // existing object.
        if (string.IsNullOrEmpty(objectName))
        {
            _loading = UILoader.load("Prefab/Loading");
            objectName = _loading.name;
        }
        return _loading;
    }

    public void close()
    {
        if (_loading != null)
        {
            // Clearing the name lets the next show load a fresh overlay.
            objectName = string.Empty;
            GameObject.Destroy(_loading);
            _loading = null;
        }
    }

    /***
     * 显示场景转场动画
     * 
     * parent 父亲节点
     */
    public GameObject ShowLoading(int style, string name , float bgAlpha , float holdTime , GameObject parent)
    {
        GameObject obj = GameObject.Instantiate(Resources.Load("Prefab/Loading_Scence_Root")) as GameObject;
        // With holdTime of zero or less the object stays until something else destroys it.
        if (holdTime > 0)
            GameObject.Destroy(obj, holdTime);
        if (null != parent)
        {
            obj.transform.parent = parent.transform;
        }
        if (!String.IsNullOrEmpty(name))
        {
            obj.name = name;
        }
        // Expects the prefab root to carry a UIWidget.
        obj.GetComponent<UIWidget>().alpha = bgAlpha;
        return obj;
    }


}
