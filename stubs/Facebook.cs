// Stand-in for the Facebook SDK (sign-in service): logs each call as one line.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static string AppId => string.Empty;

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Debug.Log("[facebook] Init");
            onInitComplete?.Invoke();
        }
    }
}
