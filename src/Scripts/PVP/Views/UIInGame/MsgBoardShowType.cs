/// <summary>Values of a horse-race message's SizeType.</summary>
public static class MsgBoardShowType
{
    public const int Middle = 1;
}
