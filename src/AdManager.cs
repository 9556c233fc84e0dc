using UnityEngine;

/// <summary>
/// Loads and shows the interstitial, and gives the reward of a rewarded ad to what was picked last:
/// the coin reward or the crashed game's continue.
/// </summary>
public class AdManager : Singleton<AdManager> {

	enum RewardType { AddGold, Resurrection }

	RewardType rewardType = RewardType.AddGold;
	bool isInterstitialLoaded = false;

	public void RequestInterstitial() {
		isInterstitialLoaded = AdNetwork.LoadInterstitial();
	}

	public void ShowInterstitial() {
		if (isInterstitialLoaded) {
			AdNetwork.Show("interstitial", null);
			RequestInterstitial();
		}
	}

	public void SetTypeaddgold() {
		rewardType = RewardType.AddGold;
	}

	public void SetTypeResurrection() {
		rewardType = RewardType.Resurrection;
	}

	public void ShowRewardAd() {
		AdNetwork.Show("reward", OnRewarded);
	}

	void OnRewarded() {
		if (rewardType == RewardType.AddGold) {
			CtrUI.instance.GetCoin();
		}
		else {
			CtrGame.instance.player.Resurrection();
		}
	}
}
