/*
 * Reuses objects made from prefabs. Spawn hands back the first inactive copy of that prefab, or
 * instantiates and records a new one. Despawn deactivates a copy after a delay, which returns it
 * to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the copies made of each prefab and hands out an inactive one before making another.
/// </summary>
public class PoolManager : Singleton<PoolManager> {

	private static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation) {
		if (!pools.ContainsKey(prefab)) {
			pools[prefab] = new List<GameObject>();
		}
		var obj = pools[prefab].Find(pooled => !pooled.activeSelf);
		if (obj == null) {
			obj = Instantiate(prefab, position, rotation);
			pools[prefab].Add(obj);
		}
		obj.transform.position = position;
		obj.transform.rotation = rotation;
		obj.SetActive(true);
		return obj;
	}

	public static void Despawn(GameObject obj, float delay) {
		// Static callers need a MonoBehaviour to run the delay, and Instance finds one or creates
		// one.
		Instance.StartCoroutine(DespawnCo(obj, delay));
	}

	static IEnumerator DespawnCo(GameObject obj, float delay) {
		yield return new WaitForSeconds(delay);
		obj.SetActive(false);
	}
}
