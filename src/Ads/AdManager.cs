using System;
using UnityEngine.Advertisements;

namespace Scripts.Ads
{
    /// <summary>
    /// Shows the ad network's ads and tells the scene when one shows, hides and earns a reward.
    /// </summary>
    public class AdManager
    {
        private const string InterstitialPlacement = "interstitial";
        private const string RewardedPlacement = "rewardedVideo";

        private static AdManager instance;

        public event Action OnReward;
        public event Action OnAdShow;
        public event Action OnAdHide;

        public static AdManager Instance
        {
            get { return instance ?? (instance = new AdManager()); }
        }

        public void ShowInterstitial()
        {
            Show(InterstitialPlacement, false);
        }

        public void ShowRewardedVideo()
        {
            Show(RewardedPlacement, true);
        }

        private void Show(string placement, bool isRewarded)
        {
            OnAdShow?.Invoke();
            var options = new ShowOptions();
            options.resultCallback = result => {
                // The reward is given only for an ad watched to the end.
                if (isRewarded && result == ShowResult.Finished)
                {
                    OnReward?.Invoke();
                }
                OnAdHide?.Invoke();
            };
            Advertisement.Show(placement, options);
        }
    }
}
