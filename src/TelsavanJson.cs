/*
 * Wraps a LitJson JsonData value, built either by parsing a JSON string or from an existing
 * JsonData, and reads fields from it by key. The int and string getters check the key with
 * IsKeyExist first and fall back to 0 or an empty string, while GetJsonData and GetTelsavanJson
 * index directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;

public class TelsavanJson
{
    private JsonData data;

    private TelsavanJson()
    {
        
    }

    public TelsavanJson(string json)
    {
        data = JsonMapper.ToObject(json);
    }

	public TelsavanJson(JsonData json)
	{
		data = json;
	}


    /// <summary>
    /// True only when data is non-null, is a JSON object and contains the key.
    /// </summary>
    public bool IsKeyExist(string key)
    {
        bool ret_val = false;
        if( null == data ) 
        {
            return ret_val;
        }

        if( !data.IsObject )
        {
            return ret_val;
        }

        IDictionary dic = data as IDictionary;
        if( null == dic )
        {
            return ret_val;
        }

        if (dic.Contains(key))
        {
            ret_val = true;
        }

        return ret_val;
    }

	public int GetIntValue(string key)
	{
		if (IsKeyExist(key))
		{
			// Converts the value's string form through StringUtils.GetIntValue.
			return StringUtils.GetIntValue(data[key].ToString());
		}
		return 0;
	}

	public string GetStringValue(string key)
	{
		if (IsKeyExist(key))
		{
			return data[key].ToString();
		}
		return string.Empty;
	}

    public JsonData GetJsonData(string key)
    {
        return data[key];
    }

    public TelsavanJson GetTelsavanJson(string key)
    {
        return new TelsavanJson(GetJsonData(key));
    }

	public string ToJsonString()
	{
		return data.ToJson();
	}
}
