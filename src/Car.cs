using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Drives back and forth between CtrGame's leftCenter and rightCenter: carCenter moves to a side
/// over moveTime, then carRotate turns the way it goes next over rotateTime.
/// </summary>
public class Car : MonoBehaviour {

	public GameObject carCenter;
	public GameObject carRotate;

	public virtual void GameStart() {
		StartCoroutine(DriveCo(true));
	}

	public void StopCo() {
		StopAllCoroutines();
	}

	protected IEnumerator DriveCo(bool isRight) {
		var game = CtrGame.instance;
		Turn(isRight, 0);
		while (true) {
			carCenter.transform.DOMoveX((isRight ? game.rightCenter : game.leftCenter).position.x, game.moveTime);
			yield return new WaitForSeconds(game.moveTime);
			isRight = !isRight;
			Turn(isRight, game.rotateTime);
			yield return new WaitForSeconds(game.rotateTime);
		}
	}

	void Turn(bool isRight, float duration) {
		carRotate.transform.DORotate(new Vector3(0, isRight ? 0 : 180, 0), duration);
	}
}
