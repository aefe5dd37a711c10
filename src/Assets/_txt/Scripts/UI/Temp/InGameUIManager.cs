/*
 * Lazily created singleton that picks which end-of-game screen to open for a game type, returned
 * as a delegate that takes the result JSON.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class InGameUIManager
{
    private static InGameUIManager sInstance = null;

    public static InGameUIManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new InGameUIManager();
        }
        return sInstance;
    }

    public SystemDelegate.NetDelegate GetResultDel(GameType gameType,bool showSingle)
    {
        // Checks run in order, so showSingle wins over any game type; a type matching no branch
        // gets null, and no screen is opened through this delegate.
        if (showSingle)
        {
            return json =>
            {
                UIOverInfo.Creat(json, true);
            };
        }
        else if (BT.IsActivityGame(gameType) || gameType == GameType.pvp_semifinals)
        {
            return json =>
            {
                UIActivityOver.Create(json, gameType);
            };
        }
        else if (BT.IsFaceToFaceGame(gameType))
        {
            return json =>
            {
                UIFaceToFaceOver.Create(json);
            };
        }
        else if (gameType == GameType.arcade || gameType == GameType.pvp_2v2 || gameType == GameType.pvp_1v4)
        {
            return json =>
            {
                UIOverInfo.Creat(json,true);
            };
        }
        return null;
    }
}
