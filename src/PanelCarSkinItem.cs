using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skin of the car skin panel. Whether it is unlocked is saved under player_skin_unlock and its
/// id; it shows the panel's car sprite when unlocked and the dimmed one when locked.
/// </summary>
public class PanelCarSkinItem : MonoBehaviour {

	[HideInInspector] public int id;
	[HideInInspector] public bool isUnLock = false;

	public void SkinUnlockSetting(bool value) {
		isUnLock = value;
		PlayerPrefs2.SetBool(World.player_skin_unlock + id, value);
	}

	public void DataSettings() {
		var panel = CtrGame.instance._PanelCarSkin;
		isUnLock = PlayerPrefs2.GetBool(World.player_skin_unlock + id);
		GetComponent<Image>().sprite = isUnLock ? panel.spriteCar[id] : panel.spriteCardim[id];
	}

	public void Unlock() {
		SkinUnlockSetting(true);
		DataSettings();
	}

	/// <summary>
	/// Frames this skin and makes it the one that ClickUnlock unlocks.
	/// </summary>
	public void ActiveFrame() {
		var panel = CtrGame.instance._PanelCarSkin;
		panel.selectFrame.transform.position = transform.position;
		panel.selectSkin = this;
	}

	public void SelectSkin() {
		if (isUnLock) {
			PlayerPrefs.SetInt(World.player_select_skin, id);
		}
	}
}
