// Stand-in for the EasyAR SDK, written for this project from the scripts' calls; not the real library.
// The phone's camera sees nothing by itself: only a code that the console's `scan TEXT` holds up to it, which
// each started CameraDevice tells by TextMessage, and each AR camera built by ARBuilder passes on as its own
// TextMessage. No image target is ever recognized, so TargetFound is never raised.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyAR
{
    public class Target
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class TargetAbstractBehaviour : MonoBehaviour
    {
        public Target Target { get; set; }
    }

    // The phone's camera, filming from Start to Stop.
    public class CameraDevice
    {
        bool mStarted;

        public event Action<string> TextMessage;

        public bool Start()
        {
            if (!mStarted)
                EngineConsole.CodeShown += See;
            mStarted = true;
            return true;
        }

        public bool Stop()
        {
            EngineConsole.CodeShown -= See;
            mStarted = false;
            return true;
        }

        void See(string text)
        {
            if (TextMessage != null)
                TextMessage(text);
        }
    }

    public class ARCameraBaseBehaviour : MonoBehaviour
    {
        CameraDevice mDevice;

#pragma warning disable CS0067 // raised when an image target is recognized, which never happens here
        public event Action<ARCameraBaseBehaviour, TargetAbstractBehaviour, Target> TargetFound;
#pragma warning restore CS0067
        public event Action<ARCameraBaseBehaviour, string> TextMessage;

        // Films from the build until the camera's object is destroyed.
        internal void StartFilming()
        {
            if (mDevice != null)
                return;
            mDevice = new CameraDevice();
            mDevice.TextMessage += text => { if (TextMessage != null) TextMessage(this, text); };
            mDevice.Start();
        }

        void OnDestroy()
        {
            if (mDevice != null)
                mDevice.Stop();
        }
    }

    public static class Engine
    {
        public static bool IsPaused { get; private set; }
        public static event Action<string> ExceptionEvent;

        public static void Pause() { IsPaused = true; }
        public static void Resume() { IsPaused = false; }
        public static void OnApplicationQuit() { IsPaused = true; }

        internal static void Fail(string message) { ExceptionEvent?.Invoke(message); }
    }

    public class ARBuilder
    {
        static ARBuilder sInstance;
        public static ARBuilder Instance { get { return sInstance ?? (sInstance = new ARBuilder()); } }

        public string Key { get; private set; }
        public List<ARCameraBaseBehaviour> ARCameraBehaviours { get; private set; } = new List<ARCameraBaseBehaviour>();

        public bool InitializeEasyAR(string key)
        {
            Key = key;
            if (string.IsNullOrEmpty(key)) { Engine.Fail("EasyAR: empty key"); return false; }
            return true;
        }

        // Collects the AR cameras of the scene and starts them filming; true when there is at least one to drive.
        public bool EasyBuild()
        {
            ARCameraBehaviours = new List<ARCameraBaseBehaviour>(UnityEngine.Object.FindObjectsOfType<ARCameraBaseBehaviour>());
            foreach (var camera in ARCameraBehaviours)
                camera.StartFilming();
            return ARCameraBehaviours.Count > 0;
        }
    }
}

// Two scripts name BJ.EasyAR in a `using` and use none of its types; no file of the game defines it, and a
// namespace exists only while it holds a type.
namespace BJ.EasyAR
{
    internal static class NamespaceMarker { }
}
