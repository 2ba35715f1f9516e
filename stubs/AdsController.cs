// Stand-in for the ad service: no ads loaded until the host says so; a reward ad shows at once and
// hands the reward on; the others log one line.
using UnityEngine;

public class AdsController
{
    private static AdsController s_instance;

    public static AdsController Instance => s_instance ?? (s_instance = new AdsController());

    public bool AdsLoaded { get; set; }

    public bool IsRewardReady()
    {
        return AdsLoaded;
    }

    public bool IsInterstitialReady()
    {
        return AdsLoaded;
    }

    public void ShowRewardAd()
    {
        Debug.Log("[ads] ShowRewardAd");
        GameManager.Instance.PlayWithSave(true);
    }

    public void ShowInterstitialAd()
    {
        Debug.Log("[ads] ShowInterstitialAd");
    }

    public void ShowBanner()
    {
        Debug.Log("[ads] ShowBanner");
    }
}
