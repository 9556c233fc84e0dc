/*
 * Builds each runnable scene from code under one root that stays inactive until every field is
 * set, so scripts wake as they would after a scene file loads. While building, Button and the
 * hand-made click entries map a command word to the object that must take the click and to the
 * action it runs. Panel, Text, Logo and Watch register labelled readers of on-screen state.
 * Program calls Print after each stretch of frames to report changed readings, and calls Click for
 * each input line, which is refused unless its object could take a real click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scene's part of the start: builds a scene's objects with their fields set before they wake,
/// as the engine loads a scene file, takes the player's clicks on its buttons and prints what is on
/// screen as it changes.
/// </summary>
public class Scene {

	/// <summary>
	/// Maps a command word to a pair: a resolver that turns the line's argument into the object to
	/// check, and the action to run. A resolver may throw on a bad argument, and Click treats that
	/// as no button.
	/// </summary>
	readonly Dictionary<string, (Func<string, GameObject> button, Action<string> click)> clicks = new Dictionary<string, (Func<string, GameObject>, Action<string>)>();
	/// <summary>
	/// Each watch keeps the reading last seen in last. It starts null, so a first non-empty reading
	/// always prints.
	/// </summary>
	readonly List<(string label, Func<string> state, string last)> watches = new List<(string, Func<string>, string)>();
	GameObject root;
	/// <summary>
	/// While the blocker is active, TakesClicks refuses every click.
	/// </summary>
	GameObject block;

	/// <summary>
	/// An unknown name gives null, which Program reports. For Benchmark03 the second argument is
	/// parsed as the spawn type, 0 when absent, and a non-numeric one makes int.Parse throw.
	/// </summary>
	public static Scene Load(string name, string arg) {
		switch (name) {
			case World.scene_play: return Play();
			case World.scene_title: return Title();
			case "Benchmark03": return Benchmark03(int.Parse(arg ?? "0"));
		}
		return null;
	}

	#region Scenes

	static Scene Play() {
		var s = new Scene();
		// Obj leaves a parentless object inactive, so nothing below root gets Awake or OnEnable
		// until root is activated at the end.
		var root = s.root = Obj("Play", null);
		Obj("Main Camera", root).AddComponent<Camera>();
		var events = Obj("EventSystem", root);
		events.tag = "Event";
		events.AddComponent<EventSystem>();
		events.AddComponent<SetEventSystem>();

		var game = Obj("CtrGame", root);
		game.AddComponent<AudioSource>();
		var ctrGame = game.AddComponent<CtrGame>();
		var ui = Obj("CtrUI", root).AddComponent<CtrUI>();
		// The two ends of the drive are 6 apart, so Player's reach is 6 / 4 = 1.5, the same bound
		// that Place uses for left, middle and right.
		ctrGame.leftCenter = Obj("LeftCenter", root, -3).transform;
		ctrGame.rightCenter = Obj("RightCenter", root, 3).transform;
		// Player drives on the up row at z 1 and Car on the down row at z -1; the coin watch tells
		// rows apart by the sign of z.
		var player = ctrGame.player = Drive<Player>("Player", root, 1);
		player.carFxGroup = Obj("CarFx", player.carRotate);
		player.carFxGroup.SetActive(false);
		player.UIhit = s.Panel("crash mark", player.gameObject, false);
		ctrGame.car = Drive<Car>("Car", root, -1);
		ctrGame.coinsUp = Coins(root, 1);
		ctrGame.coinsDown = Coins(root, -1);
		var prefabs = Obj("Prefabs", root);
		// Templates sit under an inactive parent so they never wake or count as on screen; Spawn
		// makes active copies of FxCoin with no parent.
		prefabs.SetActive(false);
		ctrGame.fxCoin = Obj("FxCoin", prefabs);
		s.Watch("player", () => Place(player));
		s.Watch("car", () => Place(ctrGame.car));
		s.Watch("coin", () => string.Join(", ", ctrGame.coinsUp.Concat(ctrGame.coinsDown).Where(c => c.activeSelf).Select(c => $"{(c.transform.position.z > 0 ? "up" : "down")} row at x {c.transform.position.x}")));
		// The scale is rounded to the nearest quarter: 1.3 × 4 = 5.2 rounds to 5, printed as
		// x1.25.
		s.Watch("speed", () => Time.timeScale == 0 ? "paused" : $"x{Math.Round(Time.timeScale * 4) / 4}");

		var canvas = Obj("Canvas", root);
		// Angles between 0 and 53 read as null, so a camera that is still turning prints nothing
		// until it reaches one of the views.
		s.Watch("camera", () => Camera.main.transform.eulerAngles.x < 0 ? "title view" : Camera.main.transform.eulerAngles.x > 53 ? "play view" : null);
		ui.panelTitle = s.Panel("title", canvas, true);
		ui.panelTitleCanvasGroup = ui.panelTitle.AddComponent<CanvasGroup>();
		ui.title = Obj("Logo", ui.panelTitle);
		s.Button("play", ui.panelTitle, _ => ui.ClickTapToPlay());
		ui.buttonCar = s.Button("car", ui.panelTitle, _ => ui.ClickCarrandom());
		s.Watch("car button", () => ui.buttonCar.activeInHierarchy ? DOTween.IsTweening(ui.buttonCar.transform) ? "pulsing" : "still" : null);
		ui.panelMenus = s.Panel("menus", canvas, true);
		var timer = Obj("ButtonGold", ui.panelMenus).AddComponent<DailyEventTimer>();
		// This Button lets TakesClicks refuse the gold click whenever its interactable is false.
		timer.getGoldButton = timer.gameObject.AddComponent<Button>();
		timer.timeText = ui.textTime = Add<TextMeshProUGUI>("TimeText", timer.gameObject);
		// Shows the text before the first colon, with " min left" added while the button takes no
		// clicks: "12:34" reads "12 min left".
		s.Watch("free gold", () => timer.gameObject.activeInHierarchy ? timer.timeText.text?.Split(':')[0] + (timer.getGoldButton.interactable ? "" : " min left") : null);
		// Registered by hand because the clickable object is the timer's own rather than one made
		// by Button. The action runs GetGold first and then CtrUI.GetCoin.
		s.clicks["gold"] = (_ => timer.gameObject, _ => {
			timer.GetGold();
			ui.GetCoin();
		});
		s.Button("rank", ui.panelMenus, _ => ui.ClickRanking());
		s.Button("store", ui.panelMenus, _ => ui.ClickAppstoreLink());
		s.Button("storelist", ui.panelMenus, _ => ui.ClickAppstoreList());
		s.Button("facebook", ui.panelMenus, _ => ui.ClickFacebook());
		s.Button("setting", ui.panelMenus, _ => ui.ClickSetting());
		s.Button("gift", ui.panelMenus, _ => ui.ClickGift());
		ui.textCoin = s.Text("coins", canvas);

		var panelCar = ui.panelCar = s.Panel("car skins", canvas, false);
		var skin = ctrGame._PanelCarSkin = panelCar.AddComponent<PanelCarSkin>();
		skin.skinItems = new PanelCarSkinItem[6];
		skin.spriteCar = new Sprite[6];
		skin.spriteCardim = new Sprite[6];
		// Six skins sit 100 apart in x. Every locked sprite is named locked, so the skins watch
		// reads locked for each locked skin.
		for (int i = 0; i < 6; i++) {
			skin.spriteCar[i] = new Sprite { name = "car " + i };
			skin.spriteCardim[i] = new Sprite { name = "locked" };
			skin.skinItems[i] = Obj("Skin" + i, panelCar, i * 100).AddComponent<PanelCarSkinItem>();
			skin.skinItems[i].gameObject.AddComponent<Image>();
		}
		s.Watch("skins", () => panelCar.activeInHierarchy ? string.Join(", ", skin.skinItems.Select(item => item.GetComponent<Image>().sprite.name)) : null);
		// The argument is the skin's index. A non-numeric or out-of-range one throws in the
		// resolver and is reported as no button.
		s.clicks["skin"] = (n => skin.skinItems[int.Parse(n)].gameObject, n => {
			var item = skin.skinItems[int.Parse(n)];
			item.ActiveFrame();
			item.SelectSkin();
		});
		skin.randomFrame = Obj("RandomFrame", panelCar);
		skin._randomFrame = skin.randomFrame.AddComponent<PanleCarSkinRandomframe>();
		skin._randomFrame.frame = Obj("Frame", skin.randomFrame);
		skin._randomFrame.fx = Obj("Fx", skin.randomFrame);
		skin.selectFrame = Add<Image>("SelectFrame", panelCar);
		s.Watch("framed", () => SkinAt(skin, skin.selectFrame.gameObject));
		s.Watch("random frame", () => SkinAt(skin, skin.randomFrame));
		skin.buttonUnlock = s.Button("unlock", panelCar, _ => skin.ClickUnlock());
		skin.unlock = skin.buttonUnlock.AddComponent<CanvasGroup>();
		// The random button is kept only as its CanvasGroup; Dim reports it as dimmed while its
		// alpha is below 1.
		skin.unlockAll = s.Button("random", panelCar, _ => skin.ClickUnlockRandom()).AddComponent<CanvasGroup>();
		s.Watch("unlock button", () => Dim(skin.unlock));
		s.Watch("random button", () => Dim(skin.unlockAll));
		s.Button("ad", panelCar, _ => skin.ClickAd());
		s.Button("back", panelCar, _ => skin.ClickBack());
		s.Button("home", panelCar, _ => ui.GoHome());

		// One object serves as CtrUI's block panel and as this scene's blocker, so no command gets
		// through while the game shows it.
		ui.panelBlock = s.block = Obj("PanelBlock", canvas);
		ui.panelBlock.SetActive(false);
		ctrGame.panelStartUI = s.Panel("countdown", canvas, false);
		ctrGame.countText = s.Text("count", ctrGame.panelStartUI);
		ctrGame.panelScoreUI = s.Panel("score panel", canvas, false);
		ui.textScore = s.Text("score", ctrGame.panelScoreUI);
		ctrGame.textHitCount = s.Text("hits", ctrGame.panelScoreUI);
		ctrGame.playerMark = Obj("PlayerMark", canvas);
		ctrGame.playerMark.SetActive(false);
		ctrGame.panelClickArea = Add<Image>("PanelClickArea", canvas);
		s.clicks["tap"] = (_ => ctrGame.panelClickArea.gameObject, _ => player.ClickChangeRow());

		ctrGame.panelContinueUI = s.Panel("continue panel", canvas, false);
		var panelContinue = ctrGame.panelContinueUI.AddComponent<PanelContinue>();
		panelContinue.textCount = s.Text("continue in", ctrGame.panelContinueUI);
		panelContinue.scoreCount = s.Text("continue score", ctrGame.panelContinueUI);
		panelContinue.progress = Add<Image>("Progress", ctrGame.panelContinueUI);
		panelContinue.buttonContinue = s.Button("continue", ctrGame.panelContinueUI, _ => panelContinue.ClickContinue());
		panelContinue.buttonNothanks = s.Button("nothanks", ctrGame.panelContinueUI, _ => panelContinue.ClockNoThanks());
		s.Watch("no thanks button", () => panelContinue.buttonNothanks.activeInHierarchy ? "shown" : null);
		ctrGame.panelResultUI = s.Panel("result", canvas, false);
		s.Button("retry", ctrGame.panelResultUI, _ => {
			ctrGame.panelResultUI.SetActive(false);
			ctrGame.GameReset();
		});

		var coinGet = ui._CoinGet = Obj("CoinGet", canvas).AddComponent<CoinGet>();
		coinGet.gameObject.AddComponent<Image>();
		coinGet.gameObject.SetActive(false);
		s.Watch("coin reward", () => coinGet.gameObject.activeInHierarchy ? "open" : "closed");
		Obj("Coins", coinGet.gameObject);
		Obj("Fx", coinGet.gameObject);
		coinGet.textCoin = s.Text("reward", coinGet.gameObject);
		coinGet.Left = Obj("Left", coinGet.gameObject, -300).transform;
		coinGet.Right = Obj("Right", coinGet.gameObject, 300).transform;
		coinGet.Top = Obj("Top", coinGet.gameObject, 0, 300).transform;
		coinGet.Bottom = Obj("Bottom", coinGet.gameObject, 0, -300).transform;
		coinGet.prefabCoin = Obj("Coin", prefabs);
		coinGet.prefabCoin.AddComponent<CoinAnim>();
		coinGet.coinFx = Obj("CoinFx", prefabs);

		// Activating root wakes every object built above, each object's scripts before its
		// children's, in the order they were built.
		root.SetActive(true);
		return s;
	}

	static Scene Title() {
		var s = new Scene();
		s.root = Obj("Title", null);
		var title = s.root.AddComponent<Title>();
		title.logoBratavex = s.Logo("first logo", 1);
		title.logoTitle = s.Logo("title logo", 0);
		title.popupUpdate = s.Panel("update popup", s.root, false);
		s.root.SetActive(true);
		return s;
	}

	static Scene Benchmark03(int spawnType) {
		var s = new Scene();
		s.root = Obj("Benchmark03", null);
		var benchmark = s.root.AddComponent<TMPro.Examples.Benchmark03>();
		benchmark.SpawnType = spawnType;
		benchmark.TheFont = new Font { name = "Arial", material = new Material() };
		// Identical labels are counted together, so three equal texts print once as "3 ×
		// TextMeshPro ...".
		s.Watch("labels", () => string.Join(", ", UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Select(t => $"TextMeshPro \"{t.text}\" size {t.fontSize}")
			.Concat(UnityEngine.Object.FindObjectsOfType<TextMesh>().Select(t => $"TextMesh \"{t.text}\" size {t.fontSize} in {t.font.name}"))
			.GroupBy(label => label).Select(g => $"{g.Count()} × {g.Key}")));
		s.root.SetActive(true);
		return s;
	}

	#endregion

	#region Building

	/// <summary>
	/// Only a parentless object starts inactive; children keep activeSelf true and wake with their
	/// root. SetParent keeps the world position, and the next line then makes x, y and z offsets
	/// from the parent.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0) {
		var obj = new GameObject(name);
		if (parent == null) {
			obj.SetActive(false);
		}
		obj.transform.SetParent(parent?.transform);
		obj.transform.localPosition = new Vector3(x, y, z);
		return obj;
	}

	static T Add<T>(string name, GameObject parent) where T : Component {
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// DriveCo moves carCenter in x and turns carRotate, while Player moves the whole object in z,
	/// so side, heading and row tweens act on different transforms.
	/// </summary>
	static T Drive<T>(string name, GameObject parent, float z) where T : Car {
		var car = Obj(name, parent, 0, 0, z).AddComponent<T>();
		car.carCenter = Obj("CarCenter", car.gameObject);
		car.carRotate = Obj("CarRotate", car.carCenter);
		return car;
	}

	/// <summary>
	/// Slots toward the sides, where a coin can be taken without meeting the car in the middle.
	/// </summary>
	static GameObject[] Coins(GameObject parent, float z) {
		// All four coins start inactive and reach the screen only when the game turns them on.
		return new[] { -3f, -2f, 2f, 3f }.Select(x => {
			var coin = Obj("Coin", parent, x, 0, z);
			coin.SetActive(false);
			return coin;
		}).ToArray();
	}

	GameObject Panel(string label, GameObject parent, bool active) {
		var panel = Obj(label, parent);
		panel.SetActive(active);
		Watch(label, () => panel.activeInHierarchy ? "open" : "closed");
		return panel;
	}

	/// <summary>
	/// A hidden text reads null, so it prints nothing, and it prints again when it reappears even
	/// if the text is unchanged.
	/// </summary>
	TextMeshProUGUI Text(string label, GameObject parent) {
		var text = Add<TextMeshProUGUI>(label, parent);
		Watch(label, () => text.gameObject.activeInHierarchy ? text.text : null);
		return text;
	}

	/// <summary>
	/// Alpha 0 or less reads hidden, 1 or more reads shown, and anything between reads fading.
	/// </summary>
	Image Logo(string label, float alpha) {
		var logo = Add<Image>(label, root);
		logo.color = new Color(1, 1, 1, alpha);
		Watch(label, () => logo.color.a <= 0 ? "hidden" : logo.color.a >= 1 ? "shown" : "fading");
		return logo;
	}

	/// <summary>
	/// The word is the command, as "play" for "Button play"; registering the same word again
	/// replaces its entry.
	/// </summary>
	GameObject Button(string word, GameObject parent, Action<string> click) {
		var button = Add<Button>("Button " + word, parent).gameObject;
		clicks[word] = (_ => button, click);
		return button;
	}

	/// <summary>
	/// Sides are split at ±1.5: x -2 reads left, 1 reads middle, 1.5 reads right.
	/// </summary>
	static string Place(Car car) {
		float x = car.carCenter.transform.position.x;
		return (car.transform.position.z > 0 ? "up" : "down") + " row, " + (x <= -1.5f ? "left" : x >= 1.5f ? "right" : "middle");
	}

	static string SkinAt(PanelCarSkin skin, GameObject frame) {
		// A frame matches a skin only when its world x equals the skin's exactly, so a frame
		// between two skins reads null.
		var item = skin.skinItems.FirstOrDefault(i => i.transform.position.x == frame.transform.position.x);
		return frame.activeInHierarchy && item != null ? "skin " + item.id : null;
	}

	static string Dim(CanvasGroup button) {
		return button.gameObject.activeInHierarchy ? button.alpha < 1 ? "dimmed" : "on" : null;
	}

	#endregion

	#region Playing

	public void Watch(string label, Func<string> state) {
		watches.Add((label, state, null));
	}

	/// <summary>
	/// Prints each watched thing on screen that changed since the last call.
	/// </summary>
	public void Print() {
		// Strings compare by content. A reading that turns null or empty is stored without
		// printing.
		for (int i = 0; i < watches.Count; i++) {
			var (label, state, last) = watches[i];
			var now = state();
			if (now != last) {
				watches[i] = (label, state, now);
				if (!string.IsNullOrEmpty(now)) {
					Console.WriteLine(label + ": " + now);
				}
			}
		}
	}

	/// <summary>
	/// A click reaches its handler only while its button is on screen and takes clicks.
	/// </summary>
	public bool Click(string line) {
		// Splits at the first space only: "skin 3" gives the word skin and the argument 3, and a
		// single word gives a null argument.
		var words = line.Trim().Split(' ', 2);
		var arg = words.Length > 1 ? words[1] : null;
		GameObject button = null;
		if (clicks.TryGetValue(words[0], out var click)) {
			try {
				button = click.button(arg);
			}
			catch (Exception) {
			}
		}
		if (button == null) {
			Console.WriteLine($"\"{line}\" is no button here");
			return false;
		}
		if (!TakesClicks(button)) {
			Console.WriteLine(words[0] + ": not on screen or takes no clicks now");
			return false;
		}
		try {
			// An exception from the action is logged, but the click still counts as taken.
			click.click(arg);
		}
		catch (Exception e) {
			Debug.LogException(e);
		}
		return true;
	}

	bool TakesClicks(GameObject button) {
		// The button and all its parents must be active, and the blocker must be absent or
		// inactive.
		if (!button.activeInHierarchy || block != null && block.activeInHierarchy) {
			return false;
		}
		if (button.GetComponent<Button>() is Button b && !b.interactable || button.GetComponent<Image>() is Image image && !image.raycastTarget) {
			return false;
		}
		// Any CanvasGroup from the button up to the root with blocksRaycasts off refuses the
		// click, as it would stop a real pointer.
		for (var t = button.transform; t != null; t = t.parent) {
			if (t.GetComponent<CanvasGroup>() is CanvasGroup group && !group.blocksRaycasts) {
				return false;
			}
		}
		return true;
	}

	#endregion
}
