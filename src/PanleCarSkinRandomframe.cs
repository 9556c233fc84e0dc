using UnityEngine;

/// <summary>
/// The moving highlight of the random unlock: its frame while it runs, its fx where it lands.
/// </summary>
public class PanleCarSkinRandomframe : MonoBehaviour {
	public GameObject frame;
	public GameObject fx;
}
