/*
 * Sends log output to Unity's Debug console only while Global.DEV is true; LogObject first turns
 * the object into a JSON string with LitJson's JsonMapper.
 */
using System;using System.Collections;

using UnityEngine;using LitJson;
public class LoggerHelper{
    public LoggerHelper() {
    
    }
    
    public static void LogObject(object o)
    {
        if(Global.DEV)
        {
            Debug.Log(JsonMapper.ToJson(o));
        }
    }

    public static void Log(string  msg)
    {
        if (Global.DEV)
        {
            Debug.Log(msg);
        }
    }

    public static void LogException(Exception ex)
    {
        if(Global.DEV)
        {
            Debug.LogException(ex);
        }
    }
}
