/*
 * Shows a tip after a skill is used: the skill's icon, its type name, and either the names of the
 * players it hit or an invalid message. Start caches the children and hides the object. OpendTip
 * fills the tip and starts a rolling text, and DelayInactive closes the tip after the text has
 * been shown long enough.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SimpleJSON;
using System.Text;

/// <summary>
/// 普通命中目标提示
/// </summary>
public class UIHitTargetTipCtr : MonoBehaviour
{
    private Image mSkillIcon;
    private Text mSkillNameTxt;
    private Text mMessageTxt;
    private Vector3 mMessagePosition;

    private Animator mAnimator;

    public static UIHitTargetTipCtr Create(GameObject parent)
    {
        GameObject obj = Tools.createGameObjectTr("UI/UIInGame/UIhit_tip", parent);
        UIHitTargetTipCtr ctr = obj.GetComponent<UIHitTargetTipCtr>();
        return ctr;
    }

    void Start()
    {
        GameObject target = Gow.Get(this.gameObject).Find("UIani_djjizhong");
        mMessageTxt = Gow.Get(target).Find<Text>("message_txt");
        mSkillNameTxt = Gow.Get(target).Find<Text>("skill_name");
        mSkillIcon = Gow.Get(target).Find<Image>("daoju");
        mAnimator = Gow.Get(this.gameObject).Find<Animator>("UIani_djjizhong");

        // The starting text position is stored so each opening can put back the text that TextRoll
        // moves.
        mMessagePosition = mMessageTxt.transform.localPosition;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 打开
    /// </summary>
    /// <param name="skillId">skillId</param>
    /// <param name="playerNames">击中的玩家名字</param>
    public void OpendTip(int skillId, string[] playerNames)
    {
        gameObject.SetActive(true);
        // Stops the close timer of an earlier tip, so a new hit restarts the timing.
        StopAllCoroutines();

        mMessageTxt.transform.localPosition = mMessagePosition;
        JSONNode skillConfig = ConfigManager.GetInstance().GetSkillConfig(skillId);
        // The name comes from the text key "skill_name_" plus the skill config's "type".
        mSkillNameTxt.text = ConfigManager.GetInstance().GetText("skill_name_" + skillConfig["type"].AsInt);
        mSkillIcon.sprite = ImageResource.LoadSkillSprite(skillId);

        string message = string.Empty;
        // An empty name array shows the "skill_invalid" text instead of a list.
        if (playerNames.Length <= 0)
        {
            message = ConfigManager.GetInstance().GetText("skill_invalid");
        }
        else
        {
            message = ConfigManager.GetInstance().GetText("skill_hit");
            StringBuilder nameBuilder = new StringBuilder();
            for (int i = 0; i < playerNames.Length; i++)
            {
                nameBuilder.Append(playerNames[i]);
                nameBuilder.Append(",");
            }
            // Drops the trailing comma, so ["A","B"] becomes "A,B"; the result fills the
            // "skill_hit" format.
            nameBuilder.Remove(nameBuilder.Length - 1, 1);
            message = string.Format(message, nameBuilder.ToString());
        }
        TextRoll roll = mMessageTxt.GetComponent<TextRoll>();
        roll.SetMsg(message);
        StartCoroutine(DelayInactive(roll));
    }

    IEnumerator DelayInactive(TextRoll roll)
    {
        roll.StartRoll();
        yield return 1;

        // Waits for at least 5 seconds, or longer if one full roll of the text takes longer.
        float stillTime = Mathf.Max(5, roll.GetRollOnceTime());
        yield return new WaitForSeconds(stillTime);

        mAnimator.SetTrigger("end");
        yield return new WaitForSeconds(1f);
        // The trigger is reset after the 1-second end animation, so it does not fire again the
        // next time the tip opens.
        mAnimator.ResetTrigger("end");

        CloseTip();
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void CloseTip()
    {
        mSkillIcon.sprite = null;
        mMessageTxt.text = string.Empty;
        mSkillNameTxt.text = string.Empty;
        mMessageTxt.GetComponent<TextRoll>().StopRoll();
        gameObject.SetActive(false);
    }
}
