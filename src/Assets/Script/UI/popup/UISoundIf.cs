/*
 * Sound setting popup. It reads the music flag from SessionManager, toggles it on each press of
 * the sound button and saves it at once, so confirm and back both only close the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISoundIf : MonoBehaviour {
    private Button mButtonSound;
    private Button mButtonConfirm;
    private Button mButtonCancel;

    private bool mMusic;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public static UISoundIf Create() {
        GameObject gameObject = UIManager.GetInstance().CreateUI("UI/popup/UISoundIf");
        UISoundIf root = gameObject.GetComponent<UISoundIf>();

        root.Init();

        return root;
    }

    public void Init() {
        mMusic = SessionManager.GetInstance().IsMusicOn();

        mButtonSound = Gow.c(gameObject).Find<Button>("Sound");
        mButtonCancel = Gow.c(gameObject).Find<Button>("Button_Back");
        mButtonConfirm = Gow.c(gameObject).Find<Button>("Button_OK");

        mButtonSound.onClick.AddListener(OnClickSound);
        mButtonCancel.onClick.AddListener(OnCancel);
        mButtonConfirm.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("sure");
        mButtonConfirm.onClick.AddListener(OnCancel);

        // Voice is active exactly when music is off, both here and after each toggle.
        Gow.c(gameObject).Find("Voice").SetActive(!mMusic);
    Gow.c(gameObject).Find<Text>("ifText").text= ConfigManager.GetInstance().GetText("set_sound");
    }

    public void OnClickSound() {
        mMusic = !mMusic;
        // The same flag is passed for both SetMusic arguments. For example, starting with music
        // on, one press saves false, false and shows Voice.
        SessionManager.GetInstance().SetMusic(mMusic, mMusic);

        Gow.c(gameObject).Find("Voice").SetActive(!mMusic);
    }

    public void OnCancel() {
        Destroy(this.gameObject);
    }

}
