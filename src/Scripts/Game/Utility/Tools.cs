// The game's own Tools, written from its callers: creating objects from Resources, UI lookups, times and name checks.
using System;
using System.Collections;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static helpers only; no member keeps state between calls.
/// </summary>
public class Tools
{
    // Resources 里的预制体实例化一个出来，没有就返回 null
    public static GameObject createGameObject(string path)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        // A missing path logs an error and returns null, which createGameObjectTr passes through
        // CreateUI unchanged.
        if (prefab == null)
        {
            Debug.LogError("Tools.createGameObject: no prefab " + path);
            return null;
        }
        // 以预制体名命名，调用者按名字查找（如 "UIRecord"）
        GameObject go = GameObject.Instantiate(prefab);
        // Instantiate names the copy with a "(Clone)" suffix, which this drops.
        go.name = prefab.name;
        return go;
    }

    public static GameObject createGameObjectTr(string path, GameObject parent)
    {
        return CreateUI(createGameObject(path), parent);
    }

    // 复制场景里的模板（或预制体）挂到 parent 下
    public static GameObject createGameObjectTr(GameObject prefab, GameObject parent)
    {
        return CreateUI(GameObject.Instantiate(prefab), parent);
    }

    // 把创建好的物体挂到 parent 下，位置、旋转归零，缩放为 1
    public static GameObject CreateUI(GameObject go, GameObject parent)
    {
        if (go == null)
            return null;
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    public static T GetOrCreateComponent<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        // Adds a component only when none is found, so repeated calls return the same component.
        if (component == null)
            component = go.AddComponent<T>();
        return component;
    }

    // path 为空时取自己身上的
    public static Text GetUGUI_Text(GameObject go, string path = null)
    {
        return GetUGUI<Text>(go.transform, path);
    }

    public static Text GetUGUI_Text(Transform tr, string path = null)
    {
        return GetUGUI<Text>(tr, path);
    }

    public static Image GetUGUI_Image(GameObject go, string path = null)
    {
        return GetUGUI<Image>(go.transform, path);
    }

    static T GetUGUI<T>(Transform tr, string path) where T : Component
    {
        // A null or empty path means tr itself; Find takes a slash-separated child path, and a
        // missing child or component gives null rather than an exception.
        Transform target = string.IsNullOrEmpty(path) ? tr : tr.Find(path);
        return target == null ? null : target.GetComponent<T>();
    }

    public static void SetImageToImage(Image image, string path)
    {
        // A missing resource, or one that is not a Sprite, gives null, which clears the image.
        image.sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
    }

    public static JSONNode LoadGameJson(string path)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        return JSON.Parse(asset.text);
    }

    public static bool IsAnimatorPlay(Animator animator)
    {
        // Reads layer 0 only; a looping state's normalizedTime rises past 1, so this turns false
        // after one cycle.
        return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
    }

    public static IEnumerator DelayExecute(float seconds, Action action)
    {
        // Runs only when started as a coroutine; the wait uses scaled time, so a time scale of 0
        // holds the action back.
        yield return new WaitForSeconds(seconds);
        action();
    }

    // min、max 都能取到
    public static int GetRandomNum(int min, int max)
    {
        // The int overload of Random.Range excludes its maximum, hence the + 1: GetRandomNum(1, 3)
        // yields 1, 2 or 3.
        return UnityEngine.Random.Range(min, max + 1);
    }

    // 去掉 "(Clone)"、" (1)" 这样的后缀，得到预制体名
    public static string NameReset(string name)
    {
        // Every parenthesised group goes with its leading spaces, wherever it stands: "car_1001
        // (1)(Clone)" becomes "car_1001".
        return Regex.Replace(name, @"\s*\([^)]*\)", string.Empty);
    }

    // 当前时间，毫秒
    public static long GetRealTick()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    // 秒 -> "mm:ss"
    public static string GetTimeFormat(int seconds)
    {
        // Minutes are not capped at 59: 125 gives "02:05" and 3700 gives "61:40".
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }

    // 毫秒 -> "mm:ss.ff"
    public static string FormatTime_MS(int millis)
    {
        // The last field is hundredths: 83456 gives 1 minute, 83 % 60 = 23 seconds and 456 / 10 =
        // 45, so "01:23.45".
        return string.Format("{0:D2}:{1:D2}.{2:D2}", millis / 60000, millis / 1000 % 60, millis % 1000 / 10);
    }

    // 时间戳 -> "yyyy-MM-dd HH:mm"
    public static string GetTimeStamp(long stamp)
    {
        return ToDateTime(stamp).ToString("yyyy-MM-dd HH:mm");
    }

    // 时间戳 -> { "yyyy年M月d日", "HH:mm" }
    public static string[] GetTimeStamp_ch(long stamp)
    {
        DateTime time = ToDateTime(stamp);
        return new string[] { time.ToString("yyyy年M月d日"), time.ToString("HH:mm") };
    }

    // 服务器的时间戳有秒也有毫秒（活动时间是毫秒，投票时间是秒）
    static DateTime ToDateTime(long stamp)
    {
        // Below 100000000000 the stamp is read as seconds: 1500000000 becomes 1500000000000 ms,
        // while a stamp already that large is kept.
        if (stamp < 100000000000L)
            stamp *= 1000;
        return DateTimeOffset.FromUnixTimeMilliseconds(stamp).LocalDateTime;
    }

    static bool IsChineseChar(char c)
    {
        // Only the basic CJK ideograph block counts; full-width punctuation and extension
        // characters fall outside it.
        return c >= '\u4E00' && c <= '\u9FA5';
    }

    // 含有字母、数字、汉字以外的字符
    public static bool IsSymbol(string str)
    {
        // An empty string returns false; spaces and underscores count as symbols, so "ab_1"
        // returns true.
        foreach (char c in str)
        {
            bool letter = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
            if (!letter && !IsChineseChar(c))
                return true;
        }
        return false;
    }

    // 全是汉字
    public static bool IsChinese(string str)
    {
        if (string.IsNullOrEmpty(str))
            return false;
        foreach (char c in str)
        {
            if (!IsChineseChar(c))
                return false;
        }
        return true;
    }

    // 全是数字
    public static bool IsNumber(string str)
    {
        if (string.IsNullOrEmpty(str))
            return false;
        foreach (char c in str)
        {
            // Only ASCII digits pass, so "-5" and "1.5" return false.
            if (c < '0' || c > '9')
                return false;
        }
        return true;
    }

    // 一个汉字算两个字节
    public static int GetStringLength(string str)
    {
        int length = 0;
        // For example, "ab赛车" counts 1 + 1 + 2 + 2 = 6.
        foreach (char c in str)
            length += IsChineseChar(c) ? 2 : 1;
        return length;
    }
}
