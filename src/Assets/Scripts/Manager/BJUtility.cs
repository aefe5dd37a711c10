// The game's own BJUtility, written from its callers: time, platform, the saved JSON files and the config tables.
using UnityEngine;
using SimpleJSON;
using LitJson;
using System;
using System.IO;

public class BJUtility
{
    private const string CONFIG_DIR = "Config";
    private const string BATTLE_LOG_DIR = "BattleLog";

    // Milliseconds since 1970 (UTC).
    public static long GetRealTick()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public static string GetPlatformID()
    {
        if (Application.platform == RuntimePlatform.Android)
            return "Android";
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return "IOS";
        return "PC";
    }

    // A JSON file of the game's under persistentDataPath; null when there is none or it does not parse.
    public static JSONNode ReadJsonFromFile(string fileName)
    {
        return Parse(ReadText(Path.Combine(Application.persistentDataPath, fileName)));
    }

    public static void WriteJsonToFile(JSONNode json, string fileName)
    {
        WriteText(Path.Combine(Application.persistentDataPath, fileName), json);
    }

    // A config table: the copy downloaded by DownManager, else the one of the game's Resources/Config.
    public static JSONNode LoadJsonConfig(string name)
    {
        return Parse(ReadConfigText(name, true));
    }

    public static JsonData LoadConfig(string name)
    {
        string text = ReadConfigText(name, true);
        return text == null ? null : JsonMapper.ToObject(text);
    }

    // A config table as the game's Resources hold it, whatever was downloaded.
    public static JsonData LoadAssetsJsonConfig(string name)
    {
        string text = ReadConfigText(name, false);
        return text == null ? null : JsonMapper.ToObject(text);
    }

    public static void SaveJsonConfig(string name, JSONNode json)
    {
        WriteText(Path.Combine(Application.persistentDataPath, CONFIG_DIR, name + ".json"), json);
    }

    // A JSON file under persistentDataPath, else the game's Resources (path without its extension).
    public static JSONNode LoadJson(string path)
    {
        return Parse(ReadText(Path.Combine(Application.persistentDataPath, path)) ?? ReadResource(Path.ChangeExtension(path, null)));
    }

    public static void SaveBattleLog(string name, JSONNode json)
    {
        WriteText(Path.Combine(Application.persistentDataPath, BATTLE_LOG_DIR, name + ".json"), json);
    }

    // A log saved by SaveBattleLog (by its name), or a file at the given path.
    public static JSONNode LoadBattleLog(string path)
    {
        return Parse(ReadText(Path.Combine(Application.persistentDataPath, BATTLE_LOG_DIR, path + ".json")) ?? ReadText(path));
    }

    // Destroys the children of parent: now or at the end of the frame, the inactive ones too or not.
    public static void PurgeChildren(GameObject parent, bool immediate = false, bool includeInactive = true)
    {
        if (parent == null)
            return;
        Transform trans = parent.transform;
        for (int i = trans.childCount - 1; i >= 0; i--)
        {
            GameObject child = trans.GetChild(i).gameObject;
            if (!includeInactive && !child.activeSelf)
                continue;
            if (immediate)
                GameObject.DestroyImmediate(child);
            else
                GameObject.Destroy(child);
        }
    }

    private static JSONNode Parse(string text)
    {
        try
        {
            return text == null ? null : JSONNode.Parse(text);
        }
        catch (FormatException)
        {
            return null;
        }
    }

    private static string ReadConfigText(string name, bool downloaded)
    {
        string text = downloaded ? ReadText(Path.Combine(Application.persistentDataPath, CONFIG_DIR, name + ".json")) : null;
        return text ?? ReadResource(CONFIG_DIR + "/" + name);
    }

    private static string ReadResource(string path)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        return asset == null ? null : asset.text;
    }

    private static string ReadText(string file)
    {
        return File.Exists(file) ? File.ReadAllText(file) : null;
    }

    private static void WriteText(string file, JSONNode json)
    {
        if (json == null)
            return;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, json.ToString());
    }
}
