// The game's own AudioScript, written from its callers: on a race effect, its sounds are heard only when the effect is the player's own (SetIsOpen) and the sound setting is on.
using UnityEngine;

public class AudioScript : MonoBehaviour {

    public void SetIsOpen(bool isOpen) {
        bool mute = !isOpen || !SessionManager.GetInstance().IsSoundOn();
        foreach (AudioSource source in GetComponentsInChildren<AudioSource>(true)) {
            source.mute = mute;
        }
    }
}
