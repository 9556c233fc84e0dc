/*
 * Plays a coin-reward sequence on an overlay. Get stores the amount, starts the coin sound and
 * activates the object, whose OnEnable fades the dim panel in and starts a coroutine chain. That
 * chain scatters pooled coins inside the Left/Right/Top/Bottom box and swaps each one for a pooled
 * effect. It then shows the "+amount" text, deactivates the overlay, credits the coins and
 * refreshes the car button and the skin panel.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoinGet : MonoBehaviour {
	public int coinValue;
	
	public GameObject prefabCoin;
	public Transform Left;
	public Transform Right;
	public Transform Bottom;
	public Transform Top;

	public GameObject coinFx;
	private Transform coinTransform;
	private Transform fxTransform;

	private List<GameObject> coins = new List<GameObject>();

	private Image panelDim;
	public TextMeshProUGUI textCoin;


	/// <summary>
	/// Both loops in SpwanCoin index coins by this count, so it must match the number of spawns
	/// made in the first loop.
	/// </summary>
	private int coinCount = 20;
	
	public void Get(int num) {
		coinValue = num;
		CtrGame.instance.CoinSound();
		gameObject.SetActive(true);
	}

	private void Awake() {
		panelDim = GetComponent<Image>();
		panelDim.DOFade(0,0);
		// Child 0 must hold the spawned coins and child 1 the effects, in that order.
		coinTransform = transform.GetChild(0).transform;
		fxTransform = transform.GetChild(1).transform;
	}

	private void OnEnable() {
		panelDim.DOFade(1, 0.2f).SetEase(Ease.OutCubic);
		StartCoroutine(SpwanCoin());
	}
	private void OnDisable() {
		panelDim.DOFade(0, 0);
	}

	public void Spwan() {
		var obj = PoolManager.Spawn(prefabCoin, new Vector3(Random.Range(Left.position.x, Right.position.x), Random.Range(Top.position.y, Bottom.position.y), 0), Quaternion.identity);
		obj.transform.SetParent(coinTransform);
		coins.Add(obj);
	}

	IEnumerator SpwanCoin() {
		coins.Clear();
		for (int i = 0; i < coinCount; i++) {
			Spwan();
			yield return new WaitForSeconds(0.02f);
		}
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < coinCount; i++) {
			var fx = PoolManager.Spawn(coinFx, coins[i].transform.position, Quaternion.identity);
			fx.transform.SetParent(fxTransform);
			PoolManager.Despawn(coins[i], 0);
			yield return new WaitForSeconds(0.02f);
		}
		StartCoroutine(GetText());
	}

	IEnumerator GetText() {
		textCoin.text = "+" + coinValue;
		textCoin.transform.DOScale(1, 0.2f).SetEase(Ease.OutElastic);
		yield return new WaitForSeconds(1);
		textCoin.transform.DOScale(0, 0.1f);
		panelDim.DOFade(0, 0.2f);
		yield return new WaitForSeconds(0.2f);
		gameObject.SetActive(false);
		CtrGame.instance.SetCoin(coinValue);
		CtrUI.instance.ButtonCarCheck();
		CtrGame.instance._PanelCarSkin.CheckCoin();
	}
}
