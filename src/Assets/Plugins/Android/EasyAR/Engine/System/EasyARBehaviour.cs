/*
 * Relays Unity pause, resume and quit to Engine, and on an explicit Initialize call starts EasyAR
 * with the inspector Key and builds the AR setup, at most once per component.
 */
namespace EasyAR
{
    public class EasyARBehaviour : UnityEngine.MonoBehaviour
    {
        [UnityEngine.TextArea(1, 10)]
        public string Key;
        private bool initialized;

        protected virtual void Awake()
        {
        }

        protected virtual void OnApplicationPause(bool pause)
        {
            if (pause)
                Engine.Pause();
            else
                Engine.Resume();
        }

        protected virtual void OnApplicationQuit()
        {
            Engine.OnApplicationQuit();
        }

        public void Initialize()
        {
            // Repeat calls return here, so HandleException is subscribed only once.
            if (initialized)
                return;
            initialized = true;
            Engine.ExceptionEvent += HandleException;
            ARBuilder.Instance.InitializeEasyAR(Key);
            // A failed build is only logged; initialized is already true, so later calls skip
            // initialization.
            if (!ARBuilder.Instance.EasyBuild())
                UnityEngine.Debug.LogError("fail to build AR");
        }

        private void HandleException(string message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
