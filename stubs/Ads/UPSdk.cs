// Stands in for the UP ad SDK (namespace Polymer): ads load once it is initialised and report their close through callbacks.
using System;
using System.Collections.Generic;

namespace Polymer
{
    public static class UPSDK
    {
        static bool isInit;

        public static Action<bool> RewardClosed;

        // Host side: the next rewarded ad is closed before its end (no reward); no rewarded ad is loaded; what was shown.
        public static bool CloseNextRewardEarly;
        public static bool NoRewardAd;
        public static List<string> Shown = new List<string>();
        public static bool BannerShown;

        public static void initSDK(int zone, UPConstant.UPAccessPrivacyInfoStatusEnum privacyStatus)
        {
            isInit = true;
        }

        public static bool isRewardReady()
        {
            return isInit && !NoRewardAd;
        }

        public static bool isInterstitialReady()
        {
            return isInit;
        }

        public static void showRewardAd(string placement)
        {
            if (!isInit)
                return;
            Shown.Add(placement);
            bool rewarded = !CloseNextRewardEarly;
            CloseNextRewardEarly = false;
            if (RewardClosed != null)
                RewardClosed(rewarded);
        }

        public static void showInterstitialAd(string placement)
        {
            if (isInit)
                Shown.Add(placement);
        }

        public static void showBanner()
        {
            BannerShown = isInit;
        }

        public static void hideBanner()
        {
            BannerShown = false;
        }
    }
}
