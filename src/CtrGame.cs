/*
 * Holds the round state and runs a round from start to end, and other scripts reach it through a
 * static instance found on first use. GameReset snaps both cars, the coin sets and the UI back to
 * their start and calls GameReady, whose coroutine counts down 3, 2, 1 before starting the player
 * and the car. GameOver kills their tweens and coroutines and shows the result panel. Pause,
 * resume and speed-ups all work through Time.timeScale, and coin totals live in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CtrGame : MonoBehaviour {

	private static CtrGame _instance;
	public static CtrGame instance {
		get {
			if (_instance == null)
			{
				_instance = FindObjectOfType<CtrGame>();
			}
			return _instance;
		}
	}

	public GameObject[] coinsUp;
	public GameObject[] coinsDown;

	public GameObject panelResultUI;
	public GameObject panelStartUI;
	public GameObject panelScoreUI;
	public GameObject panelContinueUI;
	public GameObject playerMark;
	public Image panelClickArea;
	public Player player;
	public Car car;
	public TextMeshProUGUI countText;

	public Transform leftCenter;
	public Transform rightCenter;

	[HideInInspector] public int hitCount = 0;
	[HideInInspector] public bool isGameOver = false;
	[HideInInspector] public bool isPause = false;
	public GameObject fxCoin;
	 
	[HideInInspector] public float upZ;
	[HideInInspector] public float downZ;
	private void Awake() {
		
		Singleton<GooglePlayManager>.Instance.InIt();
		
		Application.targetFrameRate = 60;
		audio = GetComponent<AudioSource>();
		// The starting Z positions are captured once here so GameReset can snap both cars back to
		// them.
		upZ = player.transform.position.z;
		downZ = car.transform.position.z;
		isGameOver = false;
	}

	private void Start() {
		Singleton<SoundManager>.Instance.PlayBGM("sound_bgm_title_default");
	}

	[HideInInspector] public AudioSource audio;
	// 게임 다시시작 처럼 초기화
	public void GameReset() {
		isUpCoin = true;
		// coinsDown is indexed with coinsUp's length, so it needs at least as many entries as
		// coinsUp.
		for (int i = 0; i < coinsUp.Length; i++) {
			coinsUp[i].SetActive(false);
			coinsDown[i].SetActive(false);
		}
		player.carFxGroup.SetActive(false);
		audio.volume = 0;
		
		panelStartUI.SetActive(false);
		panelClickArea.raycastTarget = true;
		
		car.carCenter.transform.DOMoveX(0, 0);
		player.carCenter.transform.DOMoveX(0,0);
		car.carRotate.transform.DORotate(new Vector3(0, 0, 0), 0);
		player.carRotate.transform.DORotate(new Vector3(0, 0, 0), 0);
		
		player.transform.DOMoveZ(upZ, 0);
		player.UIhit.SetActive(false);
		player.isStart = false;
		car.transform.DOMoveZ(downZ, 0);
		CtrUI.instance.ResetScore();

		isGameOver = false;
		GameReady();
	}

	public PanelCarSkin _PanelCarSkin;
	public TextMeshProUGUI textHitCount;
	public float timeScaleValue;
	public float rotateTime = 1.2f;
	public float moveTime = 0.8f;

	public void AddHitCount() {
		hitCount += 1;
		textHitCount.text = string.Format("{0}", hitCount);
	}

	bool isUpCoin = false;
	/// <summary>
	/// Alternates between the up and down sets: isUpCoin picks the set and is flipped after a coin
	/// is shown. When the random pick is already active, it retries with a fresh random index.
	/// </summary>
	public void CoinRandomOn() {
		if (isUpCoin) {
			int rand = Random.Range(0, coinsUp.Length);
			if (coinsUp[rand].activeSelf) {
				CoinRandomOn();
				return;
			}
			isUpCoin = false;
			coinsUp[rand].SetActive(true);
		}
		else {
			int rand = Random.Range(0, coinsDown.Length);
			if (coinsDown[rand].activeSelf) {
				CoinRandomOn();
				return;
			}
			isUpCoin = true;
			coinsDown[rand].SetActive(true);

		}
	}
	public void GameReady() {
		panelStartUI.SetActive(true);
		StartCoroutine(GameReadyCo());
	}

	IEnumerator GameReadyCo() {
		Singleton<SoundManager>.Instance.PlayEffect("sound_play_sfx_countdown", 1);
		countText.text = "3";
		yield return new WaitForSeconds(1);
		Singleton<SoundManager>.Instance.PlayEffect("sound_play_sfx_countdown", 1);
		countText.text = "2";
		yield return new WaitForSeconds(1);
		Singleton<SoundManager>.Instance.PlayEffect("sound_play_sfx_countdown", 1);
		countText.text = "1";
		yield return new WaitForSeconds(1);
		Singleton<SoundManager>.Instance.PlayEffect("sound_play_sfx_countdown", 1);
		countText.text = "START";
		GameStart();
		yield return new WaitForSeconds(1);
		panelStartUI.SetActive(false);
	}

	void GameStart() {
		playerMark.SetActive(true);
		panelScoreUI.SetActive(true);
		player.GameStart();
		car.GameStart();
	}

	public void UpGameSpeed() {
		// Starting from 1, steps reach 1.25, 1.5 and so on up to 2.75. At 2.75 the next target of
		// 3 is refused, so the tweened scale stays below 3.
		if (Time.timeScale + 0.25f >= 3) {
			return;
		}
		DOTween.To(() => Time.timeScale, x => Time.timeScale = x, Time.timeScale + 0.25f, 1);
	}

	public void GameOver() {
		panelClickArea.raycastTarget = false;
		// Resetting Time.timeScale to 1 here also drops any speed-up gained through UpGameSpeed.
		GameResume();
		isGameOver = true;
		panelResultUI.SetActive(true);
		car.carRotate.transform.DOKill();
		car.carCenter.transform.DOKill();
		car.StopCo();
		player.carRotate.transform.DOKill();
		player.carCenter.transform.DOKill();
		player.StopCo();
		panelResultUI.SetActive(true);
		
		Singleton<SoundManager>.Instance.PlayEffect("sound_play_sfx_gameover");
	}

	public void GamePause() {
		// The pre-pause scale is kept in timeScaleValue so a caller can pass it to GameResume;
		// otherwise GameResume's default of 1 discards earlier speed-ups.
		timeScaleValue = Time.timeScale;
		panelClickArea.raycastTarget = false;
		Time.timeScale = 0;
		isPause = true;
	}

	public void GameResume(float timescale = 1) {
		panelClickArea.raycastTarget = true;
		Time.timeScale = timescale;
		isPause = false;
	}

	public void SetCoin(int value = 0) {
		// Adds value to the stored total (a missing key reads as 0), shows the new total and
		// raises player_best_coin when the total exceeds it. With the default of 0 it only
		// refreshes the label and the best.
		PlayerPrefs.SetInt("player_coin", PlayerPrefs.GetInt("player_coin") + value);
		CtrUI.instance.textCoin.text = string.Format("{0}", PlayerPrefs.GetInt("player_coin", 0));
		
		var coin = PlayerPrefs.GetInt("player_coin", 0);
		var bestCoin = PlayerPrefs.GetInt("player_best_coin", 0);
		if (coin > bestCoin) {
			PlayerPrefs.SetInt("player_best_coin", coin);
		}
	}

	public void CoinSound() {
		StartCoroutine(CoinSoundCo());
	}

	IEnumerator CoinSoundCo() {
		// Plays ten coin effects 0.1 seconds apart, about one second of sound in all.
		for (int i = 0; i < 10; i++) {
			Singleton<SoundManager>.Instance.PlayEffect("sound_play_sfx_coin");
			yield return new WaitForSeconds(0.1f);
		}
	}
}
