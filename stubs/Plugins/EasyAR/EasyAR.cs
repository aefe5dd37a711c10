// Stand-in for the EasyAR SDK, written for this project from the scripts' calls; not the real library.
// There is no camera here: the engine starts, finds the scene's AR cameras, and never recognizes a target,
// so TargetFound and TextMessage are never raised.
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

#pragma warning disable CS0067 // raised when a target is recognized, which never happens without a camera
    public class ARCameraBaseBehaviour : MonoBehaviour
    {
        public event Action<ARCameraBaseBehaviour, TargetAbstractBehaviour, Target> TargetFound;
        public event Action<ARCameraBaseBehaviour, string> TextMessage;
    }
#pragma warning restore CS0067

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

        // Collects the AR cameras of the scene; true when there is at least one to drive.
        public bool EasyBuild()
        {
            ARCameraBehaviours = new List<ARCameraBaseBehaviour>(UnityEngine.Object.FindObjectsOfType<ARCameraBaseBehaviour>());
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
