// The game's own ButtonAudio, written from its callers: put on every button of a screen by UIComponent, it plays the click sound.
using UnityEngine;
using UnityEngine.UI;

public class ButtonAudio : MonoBehaviour
{
    private const string CLICK_AUDIO_PATH = "Audio/UIAudio/button_click";

    void Awake()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        AudioManager.GetInstance().PlaySoundEffect(CLICK_AUDIO_PATH);
    }
}
