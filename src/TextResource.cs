/*
 * Lazily builds one shared key-to-string table from a JSON text asset in Resources, and returns
 * its strings either as stored or with {0}-style placeholders filled by string.Format.
 */
using System;
using UnityEngine;

public class TextResource
{
    static TextResource instance;

    private TextResource()
    {
        string language = string.Empty;

        // Chinese is the only text table, so it is read whatever the system language.
        TextAsset textasset = Resources.Load("chinese", typeof(TextAsset)) as TextAsset;
        language = textasset.text;
        // Strips every line feed, even those inside string values, before the JSON is parsed.
        language = language.Replace("\n", string.Empty);
        // The asset can be released here because its text is already held in the local string.
        Resources.UnloadAsset(textasset);
        this.language = new TelsavanJson(LitJson.JsonMapper.ToObject(language));
    }

    public static TextResource Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new TextResource();
            }
            return instance;
        }
    }

    public string Text(string key)
    {
        return language.GetStringValue(key);
    }

    public string FormatedText(string key, object arg)
    {
        return string.Format(Text(key), arg);
    }

    public string FormatedText(string key, object arg1, object arg2)
    {
        return string.Format(Text(key), arg1, arg2);
    }

    /// <summary>
    /// Each array element fills the placeholder with its index, so {1} takes args[1].
    /// </summary>
    public string FormatedText(string key, object[] args)
    {
        return string.Format(Text(key), args);
    }

    TelsavanJson language;
}
