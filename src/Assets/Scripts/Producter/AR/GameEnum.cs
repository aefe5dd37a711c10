/// <summary>
/// Holds the JSON section names for cost and award in server replies, and the integer codes that
/// can be compared with a reply's ret value.
/// </summary>
public class YMKeys
{
    public const string costKey = "cost";
    public const string awardKey = "award";
}

public class YMRetCode
{
    /// <summary>
    /// DownManager accepts only ret 0, the same value as g_ok, as success.
    /// </summary>
    public const int g_ok = 0;
    public const int g_protocol = -1;
    public const int g_data_error = -2;
    public const int g_offline = -3;
    public const int g_param = -4;
    public const int g_not_connect = -10;
    public const int g_no_enough_prop = 10;

    public const int c_max_level = 1001;
    public const int c_no_car = 1002;

    public const int s_no_find_good_id = 1358;

    public const int gm_user_not_in_match = 1204;
    public const int gm_user_not_in_group = 1205;
    public const int gm_user_not_online = 1221;

    public const int gm_not_player_match = 1258;

    public const int semi_final_not_candidate = 1551;
}
