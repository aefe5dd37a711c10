/*
 * Provides string checks for names. Length counting weighs each Han character as two units and
 * each ASCII letter, digit or underscore as one, so characters in neither class count zero. The
 * counters test one character at a time against an anchored single-class regex, and the account
 * and user name checks match the whole string against a character-class pattern.
 */
using SimpleJSON;
using System.Text.RegularExpressions;
using System.Text;


//一个汉子两个字符长度等于两个英文长度
public class StrJudgeManager
{

    /// <summary>
    /// 没有写入文件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static bool JudgeNameLenth(string name, int min, int max)
    {
        // For example, "张三ab" gives 2*2 + 2 = 6. Both min and max are inclusive, and an empty name
        // has length 0.
        int length = GetHanNumFromString(name) * 2 + GetStrNumFromString(name);
        if (length >= min && length <= max)
            return true;
        else
            return false;
    }

    /// <summary>
    /// 没有写入文件
    /// </summary>
    /// <param name="accountName"></param>
    /// <returns></returns>
    public static bool JudgeAccountName(string accountName)
    {
        Regex reg = new Regex("^[0-9a-zA-Z_]+$");
        // Requires at least one character, and every character must be a letter, digit or
        // underscore. An empty string fails.
        return reg.IsMatch(accountName);
    }

    /// <summary>
    /// 没有写入文件
    /// </summary>
    /// <param name="userName"></param>
    /// <returns></returns>
    public static bool JudgeUserName(string userName)
    {
        Regex reg = new Regex("^[一-龥|0-9|a-z|A-Z]+$");
        return reg.IsMatch(userName);
    }

    /// <summary>
    /// 获得字符串中的汉字数量
    /// </summary>
    public static int GetHanNumFromString(string str)
    {
        int count = 0;
        // With ^ and $, this matches the one-character string only when that character lies in
        // U+4E00–U+9FA5.
        Regex regex = new Regex(@"^[\u4E00-\u9FA5]{0,}$");
        for (int i = 0; i < str.Length; i++)
        {
            StringBuilder strBuider = new StringBuilder();
            strBuider.Append(str[i]);
            if (regex.IsMatch(strBuider.ToString()))
                count++;
        }
        return count;
    }

    ///<summary>
    ///获得字符串中的字母和数字数量
    ///</summary>
    public static int GetStrNumFromString(string str)
    {
        int count = 0;
        // Same per-character test as above, for ASCII letters, digits and underscore.
        Regex regex = new Regex(@"^[0-9a-zA-Z_]{0,}$");
        for (int i = 0; i < str.Length; i++)
        {
            StringBuilder strBuider = new StringBuilder();
            strBuider.Append(str[i]);
            if (regex.IsMatch(strBuider.ToString()))
                count++;
        }
        return count;
    }

}
