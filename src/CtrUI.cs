/*
 * Handles the title and menu screens and the score and coin labels, and other scripts reach it
 * through a static instance found on first use. Tapping to play fades and slides the title away
 * and tilts the camera; when that tween ends, it may show an interstitial before CtrGame.GameReady
 * starts the countdown. The current score lives in PlayerPrefs under player_now_score. OpenPanel
 * and ClosePanel remember one pair of panels so a back action can swap them.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class CtrUI : MonoBehaviour {
	
	private static CtrUI _instance;
	public static CtrUI instance {
		get {
			if (_instance == null)
			{
				_instance = FindObjectOfType<CtrUI>();
			}
			return _instance;
		}
	}
	bool isStart = false;
	
	
	public GameObject title;
	
	public GameObject panelBlock;
	public GameObject panelTitle;
	public GameObject panelCar;
	public GameObject panelMenus;
	public CanvasGroup panelTitleCanvasGroup;

	public TextMeshProUGUI textCoin;
	public TextMeshProUGUI textScore;

	public CoinGet _CoinGet;

	public GameObject buttonCar;

	public TextMeshProUGUI textTime;
	
	private void Awake() {
		PlayerPrefs.SetInt("player_now_score", 0);
		Singleton<AdManager>.Instance.RequestInterstitial();
		Camera.main.transform.DORotate(new Vector3(-18.57f, 22.069f, 0), 0);
		isStart = false;

		SetCoin(0);
	}

	private void OnEnable() {
		ButtonCarCheck();
	}

	public void ButtonCarCheck() {
		// The car button pulses only while the Car flag is false and at least 150 coins are
		// stored, the same price PanelCarSkin charges for a random unlock. SetUpdate(true) keeps
		// the pulse running even when timeScale is 0.
		if (!PlayerPrefs2.GetBool("Car") && PlayerPrefs.GetInt("player_coin") >= 150) {
			Debug.Log("111");
			buttonCar.transform.DOKill();
			buttonCar.transform.DOScale(1,0);
			buttonCar.transform.DOScale(1.05f, 0.15f).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
		}
		else {
			Debug.Log("222");
			buttonCar.transform.DOKill();
			buttonCar.transform.DOScale(1, 0);
		}
	}

	public void SetCoin(int value = 0) {
		// Only positive values are added; zero or negative values just refresh the label.
		if (value > 0) {
			PlayerPrefs.SetInt("player_coin", PlayerPrefs.GetInt("player_coin") + value);			
		}
		textCoin.text = World.ChangeCountFormat(PlayerPrefs.GetInt("player_coin", 0));
	}

	public void AddScore(int hitscore) {
		var score = PlayerPrefs.GetInt("player_now_score", 0);
		score += hitscore;
		PlayerPrefs.SetInt("player_now_score", score);
		textScore.text = string.Format("{0}", PlayerPrefs.GetInt("player_now_score"));
		// Every score that lands on a positive multiple of 5 asks CtrGame for a speed-up. For
		// example, 4 + 1 = 5 triggers it and 5 + 1 = 6 does not, while a jump of 2 from 4 to 6
		// skips it.
		if (score % 5 == 0 && score > 0) {
			CtrGame.instance.UpGameSpeed();
		}
	}

	public void ResetScore() {
		textScore.text = "0";
		PlayerPrefs.SetInt("player_now_score", 0);
	}

	public void ClickTapToPlay() {
		// isStart makes the tap one-shot; in this class it is only set back to false in Awake.
		if (isStart) {
			return;
		}
		panelTitleCanvasGroup.DOFade(0, 0.3f).SetEase(Ease.OutSine).OnComplete(() => {
			panelTitle.SetActive(false);
			panelTitleCanvasGroup.DOFade(1, 0);
		});
		isStart = true;
		panelMenus.SetActive(false);
		panelTitle.GetComponent<RectTransform>().DOAnchorPosY(800, 1).SetEase(Ease.InOutCubic);
		Camera.main.transform.DORotate(new Vector3(53.58f, 22.069f, 0), 1).SetEase(Ease.InOutCubic).OnComplete(() => {
			// RandomRange returns 0 to 99 here, and values below 40 show the ad, a 40 percent
			// chance.
			if (Random.RandomRange(0,100) < 40) {
				Singleton<AdManager>.Instance.ShowInterstitial();
			}
			CtrGame.instance.GameReady();
		});
		
	}
	
	public void GoHome() {
		openPanel.SetActive(false);
		panelTitle.SetActive(true);
	}
	
	public void ClickAppstoreList() {
		Application.OpenURL("https://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID&hl=ko");
	}
	
	public void ClickAppstoreLink() {
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.bratavex.gogocar&hl=ko&ah=YOUR_LINK_TOKEN");
	}

	public void ClickFacebook() {
		Application.OpenURL("https://www.facebook.com/bratavex/");
	}

	public void ClickCarrandom() {
		openPanel = panelCar;
		OpenPanel(panelCar, panelTitle);
	}

	public void ClickRanking() {
		Debug.Log("Ranking");
		Singleton<GooglePlayManager>.Instance.ClickRank();
	}

	public void ClickGift() {
		
	}

	

	void ResultTime() {
		
	}
	
	#region OpenPanel

	GameObject openPanel;
	GameObject closePanel;
	public void OpenPanel(GameObject openPanel, GameObject closePanel) {
		closePanel.SetActive(false);
		this.openPanel = openPanel;
		this.closePanel = closePanel;
		openPanel.SetActive(true);
	}

	public void ClosePanel() {
		if (openPanel != null) {
			openPanel.SetActive(false);
		}
		
		if (closePanel != null) {
			closePanel.SetActive(true);			
		}
	}
	#endregion

	public void ClickSetting() {
		if (isStart) {
			return;
		}
	}

	public void GetCoin(int num = 100) {
		_CoinGet.Get(num);
	}
}
