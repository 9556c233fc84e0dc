/*
 * Runs a one-hour cooldown on a free-gold button that survives restarts. GetGold stores the
 * current time in PlayerPrefs as a ToBinary string and sets the timeStart flag through
 * GetFreeGoldButtonActive. Update then recomputes the remaining time from that stamp every frame.
 * When the hour is up, the button becomes interactable again and pulses.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyEventTimer : MonoBehaviour {
	
	DateTime currentDate;
	DateTime oldDate;
	DateTime defaultDate;
	bool isTimerOn = false;
	int minute = 59;
	int second = 59;
	int count = 3600;
	public TextMeshProUGUI timeText;
	public Button getGoldButton;

	private void Start() {
		// The flag is stored, so a cooldown started in an earlier session keeps the button locked
		// on start.
		if (!PlayerPrefs2.GetBool("timeStart")) { // 타이머 끝
			GetFreeGoldButtonActive(true);
		} else {
			GetFreeGoldButtonActive(false);
		}
	}

	public void GetGold() {
		if (!PlayerPrefs2.GetBool("timeStart")) {
			PlayerPrefs.SetString("sysString", DateTime.Now.ToBinary().ToString());
			GetFreeGoldButtonActive(false);
		}
	}

	private void Update() {
		if (PlayerPrefs2.GetBool("timeStart")) {

			long temp = Convert.ToInt64(PlayerPrefs.GetString("sysString"));
			DateTime oldDate = DateTime.FromBinary(temp);
			TimeSpan difference = DateTime.Now.Subtract(oldDate);

			// Gives the remaining seconds out of 3600. For example, 1250 seconds elapsed leaves
			// 2350, shown as 39:10 (2350 / 60 = 39, 2350 % 60 = 10).
			var result = count - (int)difference.TotalSeconds;
			
			minute = result % (60 * 60) / 60;
			second = result % (60 * 60) % 60;
			if (difference.TotalSeconds < count) {
				timeText.text = string.Format("{0}:{1:00}", minute, second);
			}
			else {
				GetFreeGoldButtonActive(true);
			}
		}
	}

	void GetFreeGoldButtonActive(bool value) {
		if (value) {
			isTimerOn = false;
			PlayerPrefs2.SetBool("timeStart", false);
			timeText.text = "Get";
			TransformScaleOn(true);
			getGoldButton.interactable = true;
		}
		else {
			isTimerOn = true;
			PlayerPrefs2.SetBool("timeStart", true);
			TransformScaleOn(false);
			getGoldButton.interactable = false;
		}
	}

	void TransformScaleOn(bool value) {
		if (value) {
			transform.DOKill();
			transform.DOScale(1, 0);
			transform.DOScale(Vector3.one * 1.05f, 0.35f).SetEase(Ease.OutCubic).SetLoops(-1, LoopType.Yoyo);
		} else {
			transform.DOKill();
			transform.DOScale(Vector3.one, 0.1f);
		}
	}
}
