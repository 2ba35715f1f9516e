// Stand-in for the haptics plugin (device): logs each call as one line.
using UnityEngine;

namespace TapticPlugin
{
    public enum NotificationFeedback
    {
        Success,
        Error
    }

    public enum ImpactFeedback
    {
        Medium
    }

    public static class TapticManager
    {
        public static void Notification(NotificationFeedback feedback)
        {
            Debug.Log("[taptic] Notification " + feedback);
        }

        public static void Impact(ImpactFeedback feedback)
        {
            Debug.Log("[taptic] Impact " + feedback);
        }
    }
}
