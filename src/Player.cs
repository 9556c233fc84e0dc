using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The player's car drives as the Car does but starts the other way, so the two pass in the middle.
/// A tap changes its row; it takes the coins of its row and crashes into the Car in the same row.
/// </summary>
public class Player : Car {

	public GameObject carFxGroup;
	public GameObject UIhit;
	[HideInInspector] public bool isStart = false;

	public override void GameStart() {
		isStart = true;
		carFxGroup.SetActive(true);
		CtrGame.instance.CoinRandomOn();
		StartCoroutine(DriveCo(false));
	}

	public void ClickChangeRow() {
		var game = CtrGame.instance;
		if (!isStart || game.isPause || game.isGameOver) {
			return;
		}
		transform.DOKill();
		transform.DOMoveZ(IsUp(transform) ? game.downZ : game.upZ, game.moveTime);
	}

	/// <summary>
	/// Brings the crashed game back on the up row at the speed it had.
	/// </summary>
	public void Resurrection() {
		UIhit.SetActive(false);
		transform.DOKill();
		transform.DOMoveZ(CtrGame.instance.upZ, 0);
		CtrGame.instance.GameResume(CtrGame.instance.timeScaleValue);
	}

	bool IsUp(Transform target) {
		var game = CtrGame.instance;
		return Math.Abs(target.position.z - game.upZ) < Math.Abs(target.position.z - game.downZ);
	}

	/// <summary>
	/// Reaches what is within a quarter of the gap between leftCenter and rightCenter in X.
	/// </summary>
	private void Update() {
		var game = CtrGame.instance;
		if (!isStart || game.isPause || game.isGameOver) {
			return;
		}
		float reach = Math.Abs(game.rightCenter.position.x - game.leftCenter.position.x) / 4;
		float x = carCenter.transform.position.x;
		bool isUp = IsUp(transform);
		foreach (var coin in isUp ? game.coinsUp : game.coinsDown) {
			if (coin.activeSelf && Math.Abs(coin.transform.position.x - x) < reach) {
				coin.SetActive(false);
				PoolManager.Despawn(PoolManager.Spawn(game.fxCoin, coin.transform.position, Quaternion.identity), 1);
				game.AddHitCount();
				CtrUI.instance.AddScore(1);
				game.SetCoin(1);
				game.CoinRandomOn();
			}
		}
		if (isUp == IsUp(game.car.transform) && Math.Abs(game.car.carCenter.transform.position.x - x) < reach) {
			UIhit.SetActive(true);
			game.GamePause();
			game.panelContinueUI.SetActive(true);
		}
	}
}
