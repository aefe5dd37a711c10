/// <summary>
/// AI parameter values; the two with numbers in their names carry those numbers.
/// </summary>
public enum AITypePram
{
    随机初始化内容数量 = 4,
    拐弯_10500 = 10500,
    拐弯_10501 = 10501
}
