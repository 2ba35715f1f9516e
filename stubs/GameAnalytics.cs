// Stand-in for the GameAnalytics SDK (analytics service): logs each call as one line. Its enums
// stand in src/GameAnalyticsSDK/GAEnums.cs.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize()
        {
            Debug.Log("[analytics] Initialize");
        }

        public static void SetFacebookId(string facebookId)
        {
            Debug.Log("[analytics] SetFacebookId " + facebookId);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Debug.Log("[analytics] " + progressionStatus + " " + progression01);
        }
    }
}
