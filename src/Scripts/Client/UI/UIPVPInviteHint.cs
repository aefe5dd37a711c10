/*
 * Shows a PVP invitation prompt built from a MsgInfo and closes it when either button is pressed.
 * Create instantiates the prefab through UIManager and calls Init, which fills the hint and
 * game-type name and wires Button_OK to Button_Ok and Button_No to Button_Back. Only the OK path
 * passes the stored message to the confirm delegate. Both paths set the finished flag that
 * IsFinish reports, then destroy the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIPVPInviteHint : MonoBehaviour
{

	public delegate void MsgDelegate (MsgInfo msg);
	//====================================================================================
	//								变量
	//====================================================================================
	MsgDelegate mConfirmDel;
	MsgInfo mMsg;
	bool mIsFinsih = false;
	//====================================================================================
	//								函数
	//====================================================================================
	public static UIPVPInviteHint Create(MsgInfo msg,MsgDelegate confirmDel = null)
	{
		GameObject obj = UIManager.GetInstance().CreateUI("UI/UIPVPInviteHint");
		UIPVPInviteHint dialog = obj.GetComponent<UIPVPInviteHint>();
		dialog.Init(msg,confirmDel);
		return dialog;
	}

	void Init(MsgInfo msg,MsgDelegate confirmDel)
	{
        var js = msg.GetMsgData().AsObject;
        int gameType = msg.GetMsgData()["gameType"].AsInt;
        string hintWikiConten = ConfigManager.GetInstance().GetText("invite_pvp_game");
        Gow.c(gameObject).Find<Text>("txtword").text = hintWikiConten;
            mConfirmDel = confirmDel;
		mMsg = msg;
        string gameTypeName;
        // When the activity check passes, the display name comes from the message's actName field,
        // and the face-to-face check picks one fixed text. Any other type builds its key from
        // SemifinalManager's code, e.g. code 3 gives the text for "game_type_pvp_3".
        if(BT.IsActivityGame((GameType)gameType))
        {
            gameTypeName = js["actName"].Value;
        }
        else if (BT.IsFaceToFaceGame((GameType)gameType))
        {
            gameTypeName = ConfigManager.GetInstance().GetText("game_type_ftf_name");
        }
        else
        {
			gameTypeName = ConfigManager.GetInstance ().GetText ("game_type_pvp_" + SemifinalManager.GetInstance().code.ToString());
        }
        Gow.c(gameObject).Find<Text>("name").text = gameTypeName;
		Button buttonOk = Gow.c(gameObject).Find<Button>("Button_OK");
		buttonOk.onClick.AddListener(Button_Ok);
		Button buttonBack = Gow.c(gameObject).Find<Button>("Button_No");
		buttonBack.onClick.AddListener(Button_Back);
        Canvas canvas = gameObject.GetComponent<Canvas>();
        GraphicRaycaster gr = gameObject.GetComponent<GraphicRaycaster>();
        // Removes the prefab's own Canvas and GraphicRaycaster if they are present. Destroy acts
        // at the end of the frame, not immediately.
        if (gr != null)
            Destroy(gameObject.GetComponent("GraphicRaycaster"));
        if (canvas != null)
            Destroy(gameObject.GetComponent("Canvas"));
    }


	public void Button_Ok()
	{
		// The delegate is optional because Create defaults it to null, so OK with no delegate just
		// closes the prompt.
		if(mConfirmDel != null)
		{
            mConfirmDel (mMsg);
		}
        mIsFinsih = true;
		Destroy(gameObject);
	}

	public void Button_Back()
	{
        mIsFinsih = true;
        Destroy(gameObject);
	}

	public bool IsFinish(){
		return mIsFinsih;
	}
}
