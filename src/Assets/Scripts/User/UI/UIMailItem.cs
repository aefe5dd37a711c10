/*
 * Fills one mail row cloned from a template with the title and deadline, the sender, a status
 * marker and a button that opens the mail in UIMailopen. Three helpers measure a Text's string in
 * pixels by adding the font's per-glyph advance and trim it to a width.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIMailItem : MonoBehaviour {
	private MailInfo mMailMsg;

	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	/// <summary>
	/// preItem is the hidden template; the clone is placed under parent and made active in Init.
	/// </summary>
	public static UIMailItem Create(GameObject preItem, GameObject parent, MailInfo info)
	{
		GameObject go = Tools.createGameObjectTr(preItem, parent);
		UIMailItem scene = go.GetComponent<UIMailItem>();
		scene.Init(info);
		return scene;
	}

	private void Init(MailInfo info)
	{
		mMailMsg = info;
		this.gameObject.SetActive (true);
		Gow gown = Gow.Get(this.gameObject);
        // overTime 0 means no expiry and shows the forever text; any other value is formatted by
        // Tools.GetTimeStamp.
        gown.Find<Text>("mailname").text = info.title + "\n(" + ConfigManager.GetInstance().GetText("tip_deadline") + 
			(info.overTime == 0 ? ConfigManager.GetInstance().GetText("forever") : Tools.GetTimeStamp (info.overTime)).ToString() + ")";
		gown.Find<Text> ("playername").text = info.sender;

        // Status 0 shows weidu, 1 shows weilingqu, and 2 or more shows yidu; a negative status
        // shows none.
        gown.Find("yidu").SetActive(info.status >= 2);
        gown.Find("weidu").SetActive(info.status == 0);
        gown.Find("weilingqu").SetActive(info.status == 1);

		UIManager.GetInstance ().ImageChange (Gow.Get(this.gameObject).Find<Image>("yidu"));
		UIManager.GetInstance ().ImageChange (Gow.Get(this.gameObject).Find<Image>("weidu"));
		UIManager.GetInstance ().ImageChange (Gow.Get(this.gameObject).Find<Image>("weilingqu"));

        gown.Find<Button>("enterMail").onClick.AddListener(this.EnterMail);
	}

	private void EnterMail()
	{
		UIMailopen.Create (mMailMsg);
	}


	/// <summary>
	/// Returns the text unchanged when it fits. Otherwise it trims to maxWidth minus 5 and appends
	/// an ellipsis, so the default 460 becomes a 455-pixel budget.
	/// </summary>
	string StripLengthWithSuffix(Text input, int maxWidth = 460)
	{
		int totalLength = CalculateLengthOfText (input);
		Debug.LogFormat ("input total length = {0}", totalLength);
		if (totalLength > maxWidth)
		{
			return StripLength (input, maxWidth - 5) + "...";
		}

		return input.text;
	}

	/// <summary>
	/// Adds each glyph's advance until one would pass maxWidth, then keeps that glyph only if it
	/// ends nearer maxWidth than stopping before it. With maxWidth 100 and 95 used, an 8-wide glyph
	/// (103) is kept and a 12-wide one (107) is dropped.
	/// </summary>
	string StripLength(Text input, int maxWidth = 460)
	{
		int totalLength = 0;
		Font myFont = input.font;
		// Glyphs must be requested into the font texture at this size and style before
		// GetCharacterInfo can report them.
		myFont.RequestCharactersInTexture(input.text, input.fontSize, input.fontStyle);
		CharacterInfo characterInfo = new CharacterInfo();

		char[] arr = input.text.ToCharArray();
		int validLength = 0;
		foreach(char c in arr)
		{
			myFont.GetCharacterInfo(c, out characterInfo, input.fontSize);
			int newLength = totalLength + characterInfo.advance;
			if (newLength > maxWidth) 
			{
				Debug.LogFormat ("new length: {0} - total length: {1}", newLength, totalLength);
			
				if (Mathf.Abs (newLength - maxWidth) > Mathf.Abs (maxWidth - totalLength))
					break;
				else {
					totalLength = newLength;
					validLength++;
					break;
				}
			}
			else 
			{
				totalLength += characterInfo.advance;
				validLength++;
			}
		}
		Debug.LogFormat ("total length: {0}", totalLength);
		return input.text.Substring(0, validLength);
	}

	/// <summary>
	/// Total width in pixels of the text at its font size and style, with no wrapping.
	/// </summary>
	int CalculateLengthOfText(Text text)
	{
		int totalLength = 0;
		Font myFont = text.font;
		myFont.RequestCharactersInTexture(text.text, text.fontSize, text.fontStyle);
		CharacterInfo characterInfo = new CharacterInfo();

		char[] arr = text.text.ToCharArray();

		foreach(var c in arr)
		{
			myFont.GetCharacterInfo(c, out characterInfo, text.fontSize);
			totalLength += characterInfo.advance;
		}
		return totalLength;
	}
}
