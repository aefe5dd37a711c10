/*
 * Loading screen with two readouts: RefreshProgress sets a bare percent text, and LoadingRate sets
 * a fill bar plus a labelled percent. Init resets both and fills in the tip and the localized
 * loading label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadingView : MonoBehaviour
{
	private Text mProgress;

	private Image mRateImage;
	private Text mRateText;

	public static UILoadingView Create()
	{
		GameObject ui = UIManager.GetInstance().CreateUI("UI/UI/UILoading");
		UILoadingView script = ui.GetComponent<UILoadingView>();
		script.Init();

		return script;
	}

	void Init()
	{
		mProgress = Gow.c(base.gameObject).Find<Text>("progressTex");
		mProgress.text = string.Empty;

		mRateText = Gow.c(base.gameObject).Find<Text>("num");
		mRateText.text = "0%";
		mRateImage = Gow.c(base.gameObject).Find<Image>("jindu");
		mRateImage.fillAmount = 0.0f;

		string str = LoadingTipManager.GetInstance().GetTip();
		Gow.c(base.gameObject).Find<Text>("tip").text = "Tip : " + str;

		Gow.c(base.gameObject).Find<Text>("1").text = ConfigManager.GetInstance().GetText("loading");
	}

	public void RefreshProgress(float rate)
	{
		// Truncates rather than rounds; for example, 0.456 shows 45%.
		int tem = (int)(rate * 100);

		mProgress.text = tem + "%";
	}

    public void LoadingRate(float rate, string text)
    {
        // Rates above 0.999 snap to 1, so the bar fills completely and truncation shows 100%
        // instead of 99%.
        if (rate > 0.999)
             rate = 1;
        
        mRateImage.fillAmount = rate;

        int tem = (int)(rate * 100);

        mRateText.text = text + " " + tem.ToString() + "%" ;
    }
}
