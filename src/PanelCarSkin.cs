/*
 * Runs the car skin shop, with two ways to unlock skins. For 500 coins it unlocks the selected
 * skin directly. For 150 coins it runs a roulette that cycles a frame across all skins and unlocks
 * whichever one it stops on. Coins are read and written directly in PlayerPrefs under player_coin,
 * and CtrUI's label is refreshed afterwards. CheckLockCount stores the Car flag from the number of
 * locked skins, and CheckCoin enables or dims the two unlock buttons by price, so both run again
 * after each purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelCarSkin : MonoBehaviour {

	public PanelCarSkinItem[] skinItems;

	Transform carskinTransform;

	float speed = 0.03f;
	int count = 0;
	bool isAnim = false;

	public GameObject randomFrame;
	public PanleCarSkinRandomframe _randomFrame;
	public Image selectFrame;

	public Sprite[] spriteCardim;
	public Sprite[] spriteCar;

	[HideInInspector] public PanelCarSkinItem selectSkin;
	[HideInInspector] public PanelCarSkinItem resultItem;

	public GameObject buttonUnlock;

	private int skinkockCount = 0;

	private void Awake() {
		// Skin 0 is unlocked before each item gets its id from its array position and loads its
		// data.
		skinItems[0].SkinUnlockSetting(true);
		for (int i = 0; i < skinItems.Length; i++) {
			skinItems[i].id = i;
			skinItems[i].DataSettings();
		}
	}

	private void OnEnable() {
		// The stored selection indexes skinItems directly, so it must be below skinItems.Length; a
		// missing key reads as 0.
		skinItems[PlayerPrefs.GetInt("player_select_skin")].ActiveFrame();
		_randomFrame.frame.SetActive(true);
		_randomFrame.fx.SetActive(false);
		randomFrame.SetActive(false);
		CheckLockCount();
		CheckCoin();
	}

	
	public void ClickBack() {
		CtrUI.instance.ClosePanel();
	}


	private int randomUnlockCost = 150;
	private int unlockCost = 500;
	public void ClickUnlock() {
		var _coin = PlayerPrefs.GetInt("player_coin", 0);
		if (_coin < unlockCost) {
			return;
		}
		
		selectSkin.Unlock();
		
		// The roulette frame is reused as a highlight: it is moved onto the bought skin, with its
		// effect shown in place of its frame.
		randomFrame.transform.position = skinItems[selectSkin.id].transform.position;
		randomFrame.gameObject.SetActive(true);
		_randomFrame.frame.SetActive(false);
		_randomFrame.fx.SetActive(true);
		skinItems[selectSkin.id].ActiveFrame();
		skinItems[selectSkin.id].SelectSkin();
		PlayerPrefs.SetInt("player_coin", _coin - unlockCost);
		CtrUI.instance.SetCoin();
		CheckCoin();

		CheckLockCount();
		Singleton<SoundManager>.Instance.PlayEffect("sound_common_sfx_skin_select");
	}
	
	public void ClickUnlockRandom() {
		var _coin = PlayerPrefs.GetInt("player_coin", 0);
		if (isAnim || _coin < randomUnlockCost) {
			return;
		}

		_randomFrame.frame.SetActive(true);
		_randomFrame.fx.SetActive(false);
		selectFrame.gameObject.SetActive(false);
		
		PlayerPrefs.SetInt("player_coin", _coin - randomUnlockCost);
		CtrUI.instance.SetCoin();
		CheckCoin();
		StopAllCoroutines();
		isAnim = true;
		speed = 0.05f;
		count = 0;
		CtrUI.instance.panelBlock.SetActive(true);
		randomFrame.gameObject.SetActive(true);
		StartCoroutine(ClickUnlockRandomCo());
	}

	/// <summary>
	/// Steps the frame one skin per speed seconds and wraps at the end of the array. TimeControl,
	/// started alongside, decides when to stop.
	/// </summary>
	IEnumerator ClickUnlockRandomCo() {
		
		StartCoroutine(TimeControl());
		
		while (isAnim) {
			randomFrame.transform.position = skinItems[count].transform.position;
			Singleton<SoundManager>.Instance.PlayEffect("sound_common_btn_in");
			yield return new WaitForSeconds(speed);
			count++;
			if (count >= skinItems.Length) {
				count = 0;
			}
		}
	}

	IEnumerator TimeControl() {
		// After 1 to 2 seconds the roulette ends, which is roughly 20 to 40 steps at speed 0.05,
		// and the skin under the frame at that moment is the one unlocked.
		float time = UnityEngine.Random.Range(1f, 2f);
		yield return new WaitForSeconds(time);
		// Stopping all coroutines halts the stepping loop, so count stays on the skin the frame
		// last moved to.
		StopAllCoroutines();
		isAnim = false;
		randomFrame.transform.position = skinItems[count].transform.position;
		resultItem = skinItems[count];
		skinItems[count].Unlock();
		_randomFrame.frame.SetActive(false);
		_randomFrame.fx.SetActive(true);
		skinItems[count].ActiveFrame();
		skinItems[count].SelectSkin();
		CtrUI.instance.panelBlock.SetActive(false);
		selectFrame.gameObject.SetActive(true);
		Singleton<SoundManager>.Instance.PlayEffect("sound_common_sfx_skin_select");
		CheckLockCount();
	}

	public void ClickAd() {
		Singleton<AdManager>.Instance.SetTypeaddgold();
		Singleton<AdManager>.Instance.ShowRewardAd();
	}


	public bool isTest;
	public CanvasGroup unlockAll;
	public CanvasGroup unlock;
	public void CheckLockCount() {
		// Recounts locked skins from scratch. When none are locked, the Car flag is set true and
		// the random-unlock button is dimmed and stops taking clicks.
		skinkockCount = 0;
		for (int i = 0; i < skinItems.Length; i++) {
			if (!skinItems[i].isUnLock) {
				skinkockCount++;
			}
		}
		PlayerPrefs.SetInt("game_car_deactive_count", skinkockCount);

		if (skinkockCount <= 0) { // 한개도 잠겨있지 않다면
			PlayerPrefs2.SetBool("Car", true);
			unlockAll.blocksRaycasts = false;
			unlockAll.alpha = 0.1f;
			UnLockAnim(false);
		}
		else {
			PlayerPrefs2.SetBool("Car", false);
			unlockAll.blocksRaycasts = true;
			unlockAll.alpha = 1;
			UnLockAnim(true);
		}
	}

	public void CheckCoin() {
		// The random unlock pulses only when at least 150 coins are stored and some skin is
		// locked; the direct unlock is enabled only at 500 coins or more.
		if (PlayerPrefs.GetInt("player_coin") >= randomUnlockCost) {
			UnLockAnim(skinkockCount > 0);

			if (PlayerPrefs.GetInt("player_coin") >= unlockCost) {
				unlock.blocksRaycasts = true;
				unlock.alpha = 1f;
			} else {
				unlock.blocksRaycasts = false;
				unlock.alpha = 0.1f;
			}
		} else {
			UnLockAnim(false);
			unlock.blocksRaycasts = false;
			unlock.alpha = 0.1f;
		}

		CtrUI.instance.ButtonCarCheck();
	}

	public void UnLockAnim(bool value) {
		if (value) {
			unlockAll.transform.DOKill();
			unlockAll.transform.DOScale(1, 0);
			unlockAll.transform.DOScale(1.05f, 0.15f).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
			unlockAll.blocksRaycasts = true;
			unlockAll.alpha = 1;
		} else {
			unlockAll.transform.DOKill();
			unlockAll.transform.DOScale(1, 0);
			unlockAll.blocksRaycasts = false;
			unlockAll.alpha = 0.1f;
		}
	}
}
