/*
 * Puts named placements and static helpers around the UP ad SDK and the Unity Social leaderboard.
 * Init starts the SDK and registers the reward-closed callback; a second call returns at once.
 * Rewarded ads do not return their result: onRewardClosed records it in static flags that game
 * code polls.
 */
using UnityEngine;
using Polymer;

public class ThirdPartSdkScript
{
    public static string ReliveAdPlacement = "reward_relive";
    public static string GoldAdPlacement = "reward_gold";
    public static string Gold35AdPlacement = "reward_gold35";
    public static string InsertAdPlacement = "interstitial";
    public static string LeaderboardId = "best_score";

    static ThirdPartSdkScript instance;
    bool isInit;

    // 1 rewarded close, -1 close without reward, 0 none; SceneControl reads and clears it.
    public static int isRewarAdClosed;
    /// <summary>
    /// Set only on a rewarded close and never cleared in this class.
    /// </summary>
    public static bool ADDidSelectClose;
    public static float ad_InsetProbability = 0.3f;

    public static ThirdPartSdkScript Instance
    {
        get
        {
            if (instance == null)
            {
                // Created on first use; every caller then shares this one object.
                instance = new ThirdPartSdkScript();
            }
            return instance;
        }
    }

    public static bool IsRewardReady
    {
        get { return UPSDK.isRewardReady(); }
    }

    public static bool IsInterstitialReady
    {
        get { return UPSDK.isInterstitialReady(); }
    }

    public void Init()
    {
        if (isInit)
            return;
        isInit = true;
        // Hooks the reward-close callback to onRewardClosed, which maps its bool to the two flags,
        // before the SDK is started.
        UPSDK.RewardClosed = onRewardClosed;
        UPSDK.initSDK(UPConstant.SDKZONE_FOREIGN, UPConstant.UPAccessPrivacyInfoStatusEnum.UPAccessPrivacyInfoStatusAccepted);
    }

    void onRewardClosed(bool rewarded)
    {
        if (rewarded)
        {
            isRewarAdClosed = 1;
            ADDidSelectClose = true;
        }
        else
        {
            isRewarAdClosed = -1;
        }
    }

    public void PostToLeaderboard()
    {
        // Reports the saved best score to the leaderboard; the callback only logs whether the
        // report succeeded.
        Social.ReportScore(UserDataManager.Share.GamePlay.BestScore, LeaderboardId, success => Debug.Log("ReportScore " + success));
    }

    public static void ShowReliveAd()
    {
        // Each Show helper passes only its placement name; for rewarded ads, the outcome arrives
        // through onRewardClosed.
        UPSDK.showRewardAd(ReliveAdPlacement);
    }

    public static void ShowGoldAd()
    {
        UPSDK.showRewardAd(GoldAdPlacement);
    }

    public static void ShowGold35Ad()
    {
        UPSDK.showRewardAd(Gold35AdPlacement);
    }

    public static void ShowInsertAd()
    {
        UPSDK.showInterstitialAd(InsertAdPlacement);
    }

    public static void ShowBannerAdAtBottom()
    {
        UPSDK.showBanner();
    }

    public static void HideBannerAdAtBottom()
    {
        UPSDK.hideBanner();
    }
}
