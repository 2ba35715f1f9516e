// Stand-in for the AppsFlyer SDK (attribution service): logs each call as one line.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("[appsflyer] setAppsFlyerKey " + key);
    }

    public static void setAppID(string appId)
    {
        Debug.Log("[appsflyer] setAppID " + appId);
    }

    public static void init(string devKey, string callbackObject)
    {
        Debug.Log("[appsflyer] init " + callbackObject);
    }
}
