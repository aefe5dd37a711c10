/*
 * Maps a bag key string to BagType, returning none when parsing throws, and splits GameType values
 * by their order: activity games run from t00 up to t0, and face-to-face games start at t0.
 */
using System;
using UnityEngine;
using SimpleJSON;

public static class BT
{
    public static BagType Get(string bagTypeStr)
    {
        try
        {
            return (BagType)Enum.Parse(typeof(BagType), bagTypeStr);
        }
        catch
        {
            return BagType.none;
        }
    }

    public static bool IsActivityGame(GameType gameType)
    {
        return gameType >= GameType.t00 && gameType < GameType.t0;
    }

    public static bool IsFaceToFaceGame(GameType gameType)
    {
        return gameType >= GameType.t0;
    }
}
