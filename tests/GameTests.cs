/*
 * Tests for the game's scenes, each played in simulated time by moving the engine clock forward
 * with Engine.Advance instead of waiting in real time. The constructor resets the engine and
 * captures console output, so each test starts fresh and can check logged lines such as sign-in,
 * ad and URL messages. Play, Started and Crash build on one another: they load the play scene,
 * then count down to START, then run the player into the other car. The assembly attribute turns
 * off parallel runs because the tests share static state: the engine, PlayerPrefs, singletons,
 * Time.timeScale and the console writer.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads a scene through the start's own code and plays it in simulated time.
/// </summary>
public class GameTests {

	/// <summary>
	/// Collects everything written to the console, since services such as sign-in, ads and URL
	/// opening only report through log lines.
	/// </summary>
	readonly StringWriter output = new StringWriter();

	/// <summary>
	/// xUnit makes a new instance for each test, so this reset and console redirect run before
	/// every test.
	/// </summary>
	public GameTests() {
		Engine.Reset();
		Console.SetOut(output);
	}

	/// <summary>
	/// The coin count is stored before the scene loads so the UI reads it at start, and the 0.1 s
	/// step lets the scene's start code run.
	/// </summary>
	static Scene Play(int coins = 0) {
		PlayerPrefs.SetInt(World.player_coin, coins);
		var scene = Scene.Load(World.scene_play, null);
		Engine.Advance(0.1f);
		return scene;
	}

	static CtrGame Game => CtrGame.instance;
	static PanelCarSkin Skin => CtrGame.instance._PanelCarSkin;

	/// <summary>Plays from the title to START.</summary>
	static Scene Started() {
		// The 4.1 s step covers the 1.1 s camera turn and the 3 s countdown that TapToPlay checks
		// separately.
		var scene = Play();
		Assert.True(scene.Click("play"));
		Engine.Advance(4.1f);
		return scene;
	}

	/// <summary>Goes to the down row and waits for the car there.</summary>
	static void Crash(Scene scene) {
		// The tap moves the player to the down row; the loop then runs at most 300 frames of 1/60
		// s, which is 5 simulated seconds, and stops as soon as the crash pauses the game.
		Assert.True(scene.Click("tap"));
		for (int i = 0; i < 300 && !Game.isPause; i++) {
			Engine.Advance(1 / 60f);
		}
		Assert.True(Game.isPause);
	}

	[Fact]
	public void Title_FadesTheLogosAndOpensTheUpdatePopupAt4s() {
		Scene.Load(World.scene_title, null);
		var title = Object.FindObjectOfType<Title>();
		Engine.Advance(2);
		// Two seconds in, the first logo is partway through its fade; at 3.9 s it is gone, and the
		// update popup opens between 3.9 s and 4.1 s.
		Assert.InRange(title.logoBratavex.color.a, 0.01f, 0.99f);
		Engine.Advance(1.9f);
		Assert.Equal(0, title.logoBratavex.color.a);
		Assert.Equal(1, title.logoTitle.color.a);
		Assert.False(title.popupUpdate.activeSelf);
		Engine.Advance(0.2f);
		Assert.True(title.popupUpdate.activeSelf);
	}

	[Fact]
	public void Load_SignsInAsksForAnAdPlaysTheBgmAndShowsTheCoins() {
		Play(1234);
		Assert.Contains("Sign-in: signed in", output.ToString());
		Assert.Contains("Ad: interstitial loaded", output.ToString());
		Assert.Equal(World.sound_bgm_title_default, Singleton<SoundManager>.Instance.activeBGM.clip.name);
		Assert.Equal("1,234", CtrUI.instance.textCoin.text);
		// The drag threshold is half a centimetre in pixels, which is dpi / 2.54 pixels per cm
		// times 0.5, truncated; for example, 254 dpi gives 50.
		Assert.Equal((int)(0.5f * Screen.dpi / 2.54f), Object.FindObjectOfType<EventSystem>().pixelDragThreshold);
	}

	[Fact]
	public void TapToPlay_TurnsTheCameraCountsDownAndDrives() {
		var scene = Play();
		Assert.True(scene.Click("play"));
		Engine.Advance(1.1f);
		Assert.Equal(53.58f, Camera.main.transform.eulerAngles.x, 2);
		Assert.False(CtrUI.instance.panelTitle.activeSelf);
		Assert.Equal("3", Game.countText.text);
		// Once the title panel is hidden, the play button can no longer be clicked.
		Assert.False(scene.Click("play"));
		Engine.Advance(3);
		Assert.Equal("START", Game.countText.text);
		Assert.True(Game.player.isStart);
		Engine.Advance(0.5f);
		Assert.True(Game.car.carCenter.transform.position.x > 1);
		Assert.True(Game.player.carCenter.transform.position.x < -1);
	}

	[Fact]
	public void Play_ACoinInTheRowIsTakenAndTheNextComesOnTheOtherRow() {
		var scene = Started();
		var coin = Game.coinsDown.Single(c => c.activeSelf);
		// The coin is moved to x = -3 on the down row so that the tap drives the player through
		// it; the score, the hit counter and the saved coins all rise by one, and the next coin
		// appears on the up row.
		coin.transform.position = new Vector3(-3, 0, Game.downZ);
		Assert.True(scene.Click("tap"));
		Engine.Advance(0.9f);
		Assert.False(coin.activeSelf);
		Assert.Equal("1", CtrUI.instance.textScore.text);
		Assert.Equal("1", Game.textHitCount.text);
		Assert.Equal(1, PlayerPrefs.GetInt(World.player_coin));
		Assert.Single(Game.coinsUp, c => c.activeSelf);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "FxCoin(Clone)");
	}

	[Fact]
	public void Play_TapsCountOnlyWhilePlayingAndEveryFifthPointSpeedsUpBelow3() {
		var scene = Play();
		Assert.True(scene.Click("tap"));
		// A tap before START does not move the player off the up row.
		Engine.Advance(1);
		Assert.Equal(Game.upZ, Game.player.transform.position.z);
		for (int i = 0; i < 4; i++) {
			// Four points leave the speed alone; the fifth raises timeScale from 1 to 1.25; once
			// timeScale is 2.75, five more points leave it unchanged.
			CtrUI.instance.AddScore(1);
		}
		Engine.Advance(1.1f);
		Assert.Equal(1, Time.timeScale);
		CtrUI.instance.AddScore(1);
		Engine.Advance(1.1f);
		Assert.Equal(1.25f, Time.timeScale, 3);
		Time.timeScale = 2.75f;
		CtrUI.instance.AddScore(5);
		Engine.Advance(1.1f);
		Assert.Equal(2.75f, Time.timeScale);
	}

	[Fact]
	public void Crash_OpensTheContinuePanelAndContinueResumesAtItsSpeed() {
		var scene = Started();
		// timeScale is set to 1.5 before the crash so the test can show that continuing restores
		// this speed rather than 1.
		Time.timeScale = 1.5f;
		Crash(scene);
		Assert.True(Game.player.UIhit.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Game.panelContinueUI.activeSelf);
		Assert.Equal("9", Game.panelContinueUI.GetComponent<PanelContinue>().textCount.text);
		// No thanks cannot be clicked during the first second of the continue panel, but continue
		// can be clicked after 1.05 s.
		Assert.False(scene.Click("nothanks"));
		Engine.Advance(1.05f);
		Assert.True(scene.Click("continue"));
		Assert.Contains("Ad: reward shown", output.ToString());
		Assert.False(Game.player.UIhit.activeSelf);
		Assert.False(Game.panelContinueUI.activeSelf);
		Assert.Equal(Game.upZ, Game.player.transform.position.z);
		Assert.Equal(1.5f, Time.timeScale);
		Assert.False(Game.isPause);
	}

	[Fact]
	public void GameOver_AtTheEndOfTheCountdownAndRetryStartsAgain() {
		var scene = Started();
		Crash(scene);
		// The continue countdown starts at 9, so 10.5 s runs past its end into game over, and
		// timeScale goes back to 1 for the result panel.
		Engine.Advance(10.5f);
		Assert.True(Game.isGameOver);
		Assert.True(Game.panelResultUI.activeSelf);
		Assert.False(Game.panelContinueUI.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.True(scene.Click("retry"));
		Assert.False(Game.panelResultUI.activeSelf);
		Assert.Equal("0", CtrUI.instance.textScore.text);
		Assert.Equal("3", Game.countText.text);
		// Retry puts everything back in place and removes all coins; a single coin appears once
		// the new countdown reaches START.
		Assert.Equal(0, Game.player.carCenter.transform.position.x);
		Assert.Equal(Game.upZ, Game.player.transform.position.z);
		Assert.DoesNotContain(Game.coinsUp.Concat(Game.coinsDown), c => c.activeSelf);
		Engine.Advance(3.1f);
		Assert.Equal("START", Game.countText.text);
		Assert.Single(Game.coinsUp.Concat(Game.coinsDown), c => c.activeSelf);
	}

	[Fact]
	public void CoinReward_PopsCoinsThenCreditsThemAndRechecksTheCarButton() {
		// With 100 coins the car button does not pulse at first. The reward pops 20 coin
		// animations under the first child of CoinGet and credits nothing until they finish; after
		// that the total and the best coin are 200 and the button pulses.
		var scene = Play(100);
		Assert.False(DOTween.IsTweening(CtrUI.instance.buttonCar.transform));
		Assert.True(scene.Click("gold"));
		Engine.Advance(1);
		Assert.Equal(20, Object.FindObjectsOfType<CoinAnim>().Length);
		Assert.All(Object.FindObjectsOfType<CoinAnim>(), coin => Assert.Same(CtrUI.instance._CoinGet.transform.GetChild(0), coin.transform.parent));
		Assert.Equal(100, PlayerPrefs.GetInt(World.player_coin));
		Engine.Advance(3);
		Assert.Equal("+100", CtrUI.instance._CoinGet.textCoin.text);
		Assert.False(CtrUI.instance._CoinGet.gameObject.activeSelf);
		Assert.Equal("200", CtrUI.instance.textCoin.text);
		Assert.Equal(200, PlayerPrefs.GetInt(World.player_best_coin));
		Assert.True(DOTween.IsTweening(CtrUI.instance.buttonCar.transform));
	}

	[Fact]
	public void FreeGold_CountsAnHourThenReadsGetAgain() {
		var scene = Play();
		var timer = Object.FindObjectOfType<DailyEventTimer>();
		Assert.Equal("Get", timer.timeText.text);
		Assert.True(scene.Click("gold"));
		Engine.Advance(1.5f);
		Assert.False(timer.getGoldButton.interactable);
		// Right after claiming, the timer shows about an hour left, which starts with either "59:"
		// or "0:".
		Assert.Matches("^(59|0):", timer.timeText.text);
		Assert.False(scene.Click("gold"));
		// The claim time is stored as a binary DateTime string; moving it back 3601 s means the
		// hour has passed, so the button reads Get again.
		PlayerPrefs.SetString("sysString", DateTime.Now.AddSeconds(-3601).ToBinary().ToString());
		Engine.Advance(0.1f);
		Assert.Equal("Get", timer.timeText.text);
		Assert.True(timer.getGoldButton.interactable);
	}

	[Fact]
	public void Skins_FrameUnlockForCoinsAndRandomUnlock() {
		PlayerPrefs.SetInt(World.player_select_skin, 0);
		// Skin 3 costs 500 of the 640 coins, leaving 140, and once unlocked its unlock button can
		// no longer be clicked. The random unlock spends all 150 coins, blocks back while it rolls
		// for 2 s, then selects the result and gives it its "car N" sprite.
		var scene = Play(640);
		Assert.True(scene.Click("car"));
		Assert.Equal(Skin.skinItems[0].transform.position.x, Skin.selectFrame.transform.position.x);
		Assert.True(scene.Click("skin 3"));
		Assert.Equal(Skin.skinItems[3].transform.position.x, Skin.selectFrame.transform.position.x);
		Assert.True(scene.Click("unlock"));
		Assert.True(Skin.skinItems[3].isUnLock);
		Assert.Equal(3, PlayerPrefs.GetInt(World.player_select_skin));
		Assert.Equal(140, PlayerPrefs.GetInt(World.player_coin));
		Assert.False(scene.Click("unlock"));
		PlayerPrefs.SetInt(World.player_coin, 150);
		Skin.CheckCoin();
		Assert.True(scene.Click("random"));
		Assert.False(scene.Click("back"));
		Engine.Advance(2.1f);
		Assert.True(Skin.resultItem.isUnLock);
		Assert.Equal(Skin.resultItem.id, PlayerPrefs.GetInt(World.player_select_skin));
		Assert.Equal(0, PlayerPrefs.GetInt(World.player_coin));
		Assert.Equal("car " + Skin.resultItem.id, Skin.resultItem.GetComponent<UnityEngine.UI.Image>().sprite.name);
		Assert.True(scene.Click("back"));
		Assert.True(CtrUI.instance.panelTitle.activeSelf);
	}

	[Fact]
	public void Skins_AllUnlockedDimsRandomAndStopsTheCarButtonPulse() {
		// With all six skins unlocked, random is dimmed to alpha 0.1 and cannot be clicked, and
		// going home stops the car button's pulse.
		for (int i = 0; i < 6; i++) {
			PlayerPrefs2.SetBool(World.player_skin_unlock + i, true);
		}
		var scene = Play(1000);
		Assert.True(DOTween.IsTweening(CtrUI.instance.buttonCar.transform));
		Assert.True(scene.Click("car"));
		Assert.Equal(0.1f, Skin.unlockAll.alpha);
		Assert.False(scene.Click("random"));
		Assert.True(scene.Click("home"));
		Assert.False(DOTween.IsTweening(CtrUI.instance.buttonCar.transform));
	}

	[Fact]
	public void Skins_AdEndsInTheCoinReward() {
		var scene = Play();
		scene.Click("car");
		Assert.True(scene.Click("ad"));
		Engine.Advance(4);
		// The ad ends in the same 100-coin reward as the gold button.
		Assert.Equal(100, PlayerPrefs.GetInt(World.player_coin));
	}

	[Fact]
	public void LinksAndRanking_OpenTheirAddressesAndTheLeaderboard() {
		var scene = Play();
		Assert.True(scene.Click("store"));
		Assert.True(scene.Click("storelist"));
		Assert.True(scene.Click("facebook"));
		Assert.True(scene.Click("rank"));
		// Splitting on the prefix gives one more piece than there are matches, so this counts
		// three opened addresses; the rank button shows the leaderboard instead.
		Assert.Equal(3, output.ToString().Split("Open URL: https://").Length - 1);
		Assert.Contains("Sign-in: leaderboard shown", output.ToString());
	}

	[Fact]
	public void Clicks_OffScreenOrUnknownChangeNothing() {
		var scene = Play();
		// Buttons that are not on screen return false, and a name that matches no button is
		// logged.
		Assert.False(scene.Click("continue"));
		Assert.False(scene.Click("skin 1"));
		Assert.False(scene.Click("fly"));
		Assert.Contains("\"fly\" is no button here", output.ToString());
		Assert.False(Game.panelContinueUI.activeSelf);
	}

	[Fact]
	public void Sound_BgmKeepsOrChangesAfterAFadeEffectsRemoveThemselvesVoicePausesAndStops() {
		var sound = Singleton<SoundManager>.Instance;
		sound.PlayBGM(World.sound_bgm_title_default);
		var bgm = sound.activeBGM;
		// Asking for the playing BGM again keeps its source. Asking for a different clip fades the
		// old one out within 0.2 s and destroys it, which is why Unity's == null check is true.
		sound.PlayBGM(World.sound_bgm_title_default);
		Assert.Same(bgm, sound.activeBGM);
		sound.PlayBGM(World.sound_play_sfx_score);
		Engine.Advance(0.2f);
		Assert.True(bgm == null);
		Assert.Equal(World.sound_play_sfx_score, sound.activeBGM.clip.name);
		// Each effect adds its own AudioSource, which removes itself within 0.6 s; an unknown clip
		// name throws.
		sound.PlayEffect(World.sound_play_sfx_coin);
		Assert.Equal(2, Object.FindObjectsOfType<AudioSource>().Length);
		Engine.Advance(0.6f);
		Assert.Single(Object.FindObjectsOfType<AudioSource>());
		Assert.Throws<NullReferenceException>(() => sound.PlayEffect("no_such_sound"));

		// Pausing fades the voice to 0 and resuming brings it back to 0.5; stopping clears
		// activeVoice.
		sound.PlayVoice(World.sound_play_sfx_score, 1);
		sound.PauseVoice();
		Engine.Advance(0.2f);
		Assert.Equal(0, sound.activeVoice.volume);
		sound.ResumeVoice();
		Engine.Advance(0.2f);
		Assert.Equal(0.5f, sound.activeVoice.volume);
		sound.StopVoice();
		Engine.Advance(0.2f);
		Assert.Null(sound.activeVoice);
	}

	[Fact]
	public void Time_LocalTimeArrivesAndGivesTheTimeToTheNextDay() {
		var time = Singleton<TimeManager>.Instance;
		long refreshed = -1;
		time.TimeRefreshed += t => refreshed = t;
		// Before any time has been fetched, the day count is -1. In local-time mode the refresh
		// event gets the current Unix seconds, and the time to the next day matches the time left
		// until midnight, within 2 s.
		Assert.Equal(-1, time.getDayCountFromLastPlayDay());
		time.GetTime();
		Engine.Advance(0.1f);
		Assert.InRange(refreshed, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 2);
		Assert.Equal(refreshed, time.GetCurrentTime());
		Assert.InRange(time.getTimeLeftToNextDay() - (DateTime.Today.AddDays(1) - DateTime.Now), TimeSpan.FromSeconds(-2), TimeSpan.FromSeconds(2));
	}

	[Fact]
	public void Time_ServerTimeIsAskedAgainUntilItAnswersAndCountsDays() {
		// Binding to port 0 and stopping again leaves a free port with nothing listening on it, so
		// the first requests fail and the time stays -1 until TimeServer starts there.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		var time = Singleton<TimeManager>.Instance;
		time.url = $"http://127.0.0.1:{port}/";
		time.IsUsingLocalTime = false;
		time.GetTime();
		WaitFor(() => false, 0.5f);
		Assert.Equal(-1, time.GetCurrentTime());
		new TimeServer(port);
		WaitFor(() => time.GetCurrentTime() > 0, 5);
		Assert.InRange(time.GetCurrentTime(), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 2);
		// The first call after the time arrives returns 1 and the next returns 0; AddDay brings it
		// back to 1.
		Assert.Equal(1, time.getDayCountFromLastPlayDay());
		Assert.Equal(0, time.getDayCountFromLastPlayDay());
		time.AddDay();
		Assert.Equal(1, time.getDayCountFromLastPlayDay());
	}

	/// <summary>
	/// Waits in real time, because the web request runs outside simulated time, and moves the
	/// engine 0.02 s after each 20 ms sleep so the waiting code can see the answer. It returns when
	/// done is true or the time runs out; with a done that is always false, it waits the whole
	/// time.
	/// </summary>
	static void WaitFor(Func<bool> done, float seconds) {
		for (var end = DateTime.Now.AddSeconds(seconds); !done() && DateTime.Now < end;) {
			Thread.Sleep(20);
			Engine.Advance(0.02f);
		}
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void Benchmark03_SpawnsTwelveLabelsOfItsType(int spawnType) {
		// The spawn type is passed to the scene as a string: 0 makes TextMeshPro labels, and 1
		// makes TextMesh labels that use the benchmark's font and its material.
		Scene.Load("Benchmark03", spawnType.ToString());
		Engine.Advance(0.1f);
		var font = Object.FindObjectOfType<TMPro.Examples.Benchmark03>().TheFont;
		var labels = spawnType == 0
			? Object.FindObjectsOfType<TextMeshPro>().Select(t => t.text)
			: Object.FindObjectsOfType<TextMesh>().Where(t => t.font == font && t.sharedMaterial == font.material).Select(t => t.text);
		Assert.Equal(Enumerable.Repeat("@", 12), labels);
	}
}
