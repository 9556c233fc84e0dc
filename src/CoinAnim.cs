/*
 * Pops each enabled coin in from zero scale at a random tilt, and collapses it again when
 * disabled.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class CoinAnim : MonoBehaviour {
	private void OnEnable() {
		transform.DOScale(0, 0);
		transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
		transform.DORotate(new Vector3(0, 0, Random.Range(-180f, 180f)), 0);
	}

	private void OnDisable() {
		transform.DOScale(0, 0);
	}
	
}
