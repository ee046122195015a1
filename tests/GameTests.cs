/*
 * Plays the game end to end under xUnit, one fresh instance per test. The constructor clears saved
 * preferences, sets level 0 to the scene Program.BuildScene makes, sends console output to a
 * buffer and loads the level. Tests then drive it through Program.Run commands such as taps,
 * holds, clicks, keys, hits and frame counts. Play, Turn, Score and Miss build on one another, and
 * checks read the live scene or the captured text. Preferences, Application, Console and Random
 * are shared statics, which is why parallel runs are switched off.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using ZigZag;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the start runs it: the scene that example/ builds, as level 0, frames of the
/// stand-in's player loop, and touches, keys, buttons and contacts handed on as the host does.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Set on UnityEngine.Random right after the load frame, so later random choices come out the
	/// same on every run.
	/// </summary>
	const int Seed = 1;
	/// <summary>
	/// Holds every console write; tests search it for lines such as "sound smash", "interstitial"
	/// or "submitted 1000".
	/// </summary>
	readonly StringWriter output = new StringWriter();

	/// <summary>
	/// Order matters: level 0 and the console writer must be in place before Load, or the load
	/// would use another scene or lose its output.
	/// </summary>
	public GameTests()
	{
		// Tests set keys such as "help", "highscore" and "diamonds", and a leftover value would
		// change the next test's flow.
		PlayerPrefs.DeleteAll();
		Application.hasQuit = false;
		Application.levels[0] = Program.BuildScene;
		Console.SetOut(output);
		Load();
		Run("frames 1");
	}

	/// <summary>Loads level 0 afresh; its scripts start on the next frame.</summary>
	static GameController Load()
	{
		Application.LoadLevel(0);
		PlayerLoop.RunFrame(1f / 60f);
		UnityEngine.Random.InitState(Seed);
		return Game;
	}

	static string Run(string command) => Program.Run(command);
	/// <summary>
	/// Looked up on each use rather than kept, because a restart reloads the level and brings a new
	/// controller, as RestartSkipsTheMainMenu checks.
	/// </summary>
	static GameController Game => UnityEngine.Object.FindObjectOfType<GameController>();
	static PlayerLight[] Lights => UnityEngine.Object.FindObjectOfType<PlayerController>().lights;
	static Vector3 CameraAt => Camera.main.transform.position;
	/// <summary>
	/// Reads the bar's fill, which Image keeps within 0..1.
	/// </summary>
	static float Energy => Game.energyBar.fillAmount;

	/// <summary>The laid blocks, the start block aside, in path order.</summary>
	static Block[] Path() => UnityEngine.Object.FindObjectsOfType<Block>().Where(b => b != Game.startBlock).OrderBy(b => b.transform.position.x).ToArray();

	/// <summary>
	/// With "help" at 0, start goes straight into play; 45 frames, 0.75 s at 60 fps, bring the
	/// camera to its resting point.
	/// </summary>
	static void Play()
	{
		PlayerPrefs.SetInt("help", 0);
		Run("click start");
		Run("frames 45");
	}

	/// <summary>Turns the lights until the bottom one has the next block's colour, or another.</summary>
	static void Turn(bool match)
	{
		// Each tap at x 400 in the top half turns the colours one place, so three tries show every
		// colour at the bottom once. If none fits, the loop stops anyway.
		for (int i = 0; i < 3 && (Lights[0].colorID == Program.NextBlock(Game).colorID) != match; i++)
			Run("tap 400 600");
	}

	static void Score(int hits)
	{
		// Each hit passes one block, so the score rises by hits.
		for (int i = 0; i < hits; i++)
		{
			Turn(true);
			Run("hit");
		}
	}

	static void Miss()
	{
		// Makes the bottom colour differ from the next block, so the hit is a wrong colour.
		Turn(false);
		Run("hit");
	}

	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		// Compares the distance between the points, since positions built from float steps are
		// never exact.
		Assert.True((expected - actual).magnitude < 0.001f, $"{expected} != {actual}");
	}

	[Fact]
	public void StartSlidesTheMenuInAndLaysHalfThePoolJoined()
	{
		// Before the intro frames the title sits above 400 and the panel below -400; 40 frames
		// later they rest at 300 and -300.
		Assert.True(Game.gameNameText.rectTransform.anchoredPosition.y > 400f);
		Assert.True(Game.bottomPanel.anchoredPosition.y < -400f);
		Run("frames 40");
		Assert.Equal(300f, Game.gameNameText.rectTransform.anchoredPosition.y, 3);
		Assert.Equal(-300f, Game.bottomPanel.anchoredPosition.y, 3);

		Block[] path = Path();
		// At start half the pool is laid, for example 10 blocks for a pool of 20.
		Assert.Equal(Game.poolSize / 2, path.Length);
		Block previous = Game.startBlock;
		foreach (Block block in path)
		{
			// A left corner meets a right corner of the block before, a stair's step apart at most.
			float gap = new[] { block.leftUpperBound, block.leftBottomBound }.Min(l => new[] { previous.rightUpperBound, previous.rightBottomBound }.Min(r => (l.position - r.position).magnitude));
			// The bound allows a 0.3 stair step plus float error.
			Assert.True(gap < 0.301f, $"gap {gap}");
			previous = block;
		}
	}

	[Fact]
	public void HelpShowsAndPlayWaitsUntilItIsClosed()
	{
		Run("click start");
		Assert.True(Game.helpPanel.gameObject.activeInHierarchy);
		Assert.False(Game.isPlaying());
		Run("click toggle");
		Run("click help");
		Assert.True(Game.isPlaying());
		// Passing a default of 1 proves that closing the help wrote 0.
		Assert.Equal(0, PlayerPrefs.GetInt("help", 1));
	}

	[Fact]
	public void WithHelpOffPlayBeginsAtOnceAndTheCameraFollows()
	{
		PlayerPrefs.SetInt("help", 0);
		Run("click start");
		Assert.True(Game.isPlaying());
		Assert.False(Game.helpPanel.gameObject.activeInHierarchy);
		Run("frames 45");
		AssertNear(new Vector3(0.3f, 2.157f, -4f), CameraAt);
		Score(1);
		// After a hit the camera tracks the bottom light, keeping the same x and staying 4 units
		// behind it in z.
		Assert.Equal(Lights[0].transform.position.x, CameraAt.x, 3);
		Assert.Equal(Lights[0].transform.position.z - 4f, CameraAt.z, 3);
	}

	[Fact]
	public void TapsInTheTopHalfTurnTheColours()
	{
		Play();
		Run("tap 400 600");
		Assert.Equal(new[] { 2, 0, 1 }, Lights.Select(l => l.colorID));
		// Taps at x 100 turn the other way: two of them take {2, 0, 1} through {0, 1, 2} to {1, 2,
		// 0}.
		Run("tap 100 600");
		Run("tap 100 600");
		Assert.Equal(new[] { 1, 2, 0 }, Lights.Select(l => l.colorID));
		Run("tap 240 600");
		Assert.Equal(new[] { 1, 2, 0 }, Lights.Select(l => l.colorID));
		// The bottom light's material and its flare both take colorSet at its colour id.
		Assert.Equal(Game.colorSet[1], Lights[0].GetComponent<Renderer>().material.color);
		Assert.Equal(Game.colorSet[1], Lights[0].GetComponentInChildren<LensFlare>().color);
	}

	[Fact]
	public void HoldingTheBottomHalfPushesUpToTheMaximumSpeed()
	{
		Play();
		Run("hold 100 100 1");
		// One frame held at x 100 gives -0.6; 60 frames held at x 400 bring every light to between
		// 2 and 2.6.
		Assert.Equal(-0.6f, Lights[0].GetComponent<Rigidbody>().velocity.x, 3);
		Run("hold 400 100 60");
		foreach (PlayerLight light in Lights)
			Assert.InRange(light.GetComponent<Rigidbody>().velocity.x, 2f, 2.6f);
	}

	[Fact]
	public void AMatchingBlockGlowsScoresAndLaysTheNext()
	{
		Play();
		Run("frames 60");
		float energy = Energy;
		int laid = Path().Length;
		Block next = Program.NextBlock(Game);
		Score(1);
		Assert.True(next.isActivated && next.glowBlock.activeInHierarchy);
		Assert.Equal("Score \n1", Game.scoreLabel.text);
		Assert.True(Energy > energy);
		Assert.Equal(laid + 1, Path().Length);

		// The pool of 20 serves a long run, and the score's pitch climbs but for flat blocks.
		float pitch = Game.soundManager.scoreSound.pitch;
		for (int i = 0; i < 60; i++)
		{
			Block.Direction direction = Program.NextBlock(Game).direction;
			Score(1);
			// For example stair, stair, flat from 1 gives 1.05, 1.1, then 1 again.
			pitch = direction == Block.Direction.Linear ? 1f : pitch + 0.05f;
			Assert.Equal(pitch, Game.soundManager.scoreSound.pitch, 3);
		}
		Assert.True(Game.isPlaying());
		Assert.Equal("Score \n61", Game.scoreLabel.text);
	}

	[Fact]
	public void AWrongColourExplodesAndEndsTheRun()
	{
		PlayerPrefs.SetInt("highscore", 1);
		PlayerPrefs.SetInt("diamonds", 10);
		Play();
		Score(2);
		Miss();
		Assert.False(Game.isPlaying());
		Assert.False(Lights[0].GetComponent<Renderer>().enabled);
		Assert.Contains("sound smash", output.ToString());
		// The best score rises from 1 to the run's 2, and diamonds grow by the score: 10 + 2 = 12.
		Assert.Equal(2, PlayerPrefs.GetInt("highscore", 0));
		Assert.Equal(12, PlayerPrefs.GetInt("diamonds", 0));

		Run("click restart");
		Miss();
		// A run that ends at score 0 leaves both values as they were.
		Assert.Equal(2, PlayerPrefs.GetInt("highscore", 0));
		Assert.Equal(12, PlayerPrefs.GetInt("diamonds", 0));
	}

	[Fact]
	public void TheEnergyRunsOutUnlessPaused()
	{
		Play();
		Run("click pause");
		float energy = Energy;
		// About 21.7 s of frames with no drain. Once resumed, about 20.8 s empties the bar and
		// ends the run.
		Run("frames 1300");
		Assert.Equal(energy, Energy);
		Run("click resume");
		Run("frames 1250");
		Assert.False(Game.isPlaying());
		// Running out keeps the lights drawn, unlike a smash, and plays the flare-hiding clip.
		Assert.True(Lights.All(l => l.GetComponent<Renderer>().enabled));
		Assert.Equal("HideFlare", Lights[0].GetComponentInChildren<Animation>().clip);
	}

	[Fact]
	public void GameOverShowsTheScoreAfterTwoSeconds()
	{
		Play();
		Score(1);
		Miss();
		// Three lights burst 0.3 s apart, then 2 s pass.
		Run("frames 170");
		Assert.False(Game.gameOverPanel.gameObject.activeInHierarchy);
		Assert.NotNull(Camera.main.GetComponent<CameraFollow>().target);
		Run("frames 40");
		Assert.True(Game.gameOverPanel.gameObject.activeInHierarchy);
		// When the panel shows, the camera drops its target, the panel reaches full scale and the
		// score is printed.
		Assert.Null(Camera.main.GetComponent<CameraFollow>().target);
		Assert.Equal("Your Score\n1", Game.endScoreLabel.text);
		AssertNear(Vector3.one, Game.gameOverPanel.localScale);
	}

	[Fact]
	public void RestartSkipsTheMainMenu()
	{
		Play();
		Miss();
		GameController before = Game;
		Run("click restart");
		Assert.NotSame(before, Game);
		Assert.True(Game.isPlaying());
		Assert.False(Game.mainPanel.GetComponent<CanvasGroup>().blocksRaycasts);
		// After a restart the camera is at its resting point straight away, with no 45-frame wait.
		AssertNear(new Vector3(0.3f, 2.157f, -4f), CameraAt);
		Run("click restart");
		Run("frames 1");
		Assert.True(Game.isPlaying());
	}

	[Fact]
	public void TheSoundSwitchSilencesTheGame()
	{
		Func<Sprite> icon = () => Game.soundButton.transform.Find("Image").GetComponent<UnityEngine.UI.Image>().sprite;
		Run("click sound");
		Assert.Equal(0, PlayerPrefs.GetInt("sound", 1));
		Assert.Same(Game.soundOffSprite, icon());
		Play();
		Score(1);
		Run("click restart");
		Assert.Same(Game.soundOffSprite, icon());
		// No line starting "sound " is written while muted, but turning sound back on plays "sound
		// switch".
		Assert.DoesNotContain("sound ", output.ToString());
		Run("click sound");
		Assert.Equal(1, PlayerPrefs.GetInt("sound", 0));
		Assert.Same(Game.soundOnSprite, icon());
		Assert.Contains("sound switch", output.ToString());
	}

	[Fact]
	public void RecordsConnectFirstThenShowTheLeaderboard()
	{
		GooglePlayConnection.State = GPConnectionState.STATE_DISCONNECTED;
		PlayerPrefs.SetInt("highscore", 1000);
		// The first click only connects; only the second submits the best score and shows the
		// leaderboard.
		Run("click records");
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
		Assert.DoesNotContain("leaderboard", output.ToString());
		Run("click records");
		Assert.Contains("submitted 1000", output.ToString());
		Assert.Contains("best 1000", output.ToString());
	}

	[Fact]
	public void TheStoreSellsAndSelectsBalls()
	{
		PlayerPrefs.SetInt("diamonds", 7);
		Run("click store");
		Run("frames 50");
		StoreMenu store = Game.storeMenu;
		Assert.Equal("x7", store.diamondsLabel.text);
		Run("click ball 1");
		// Ball 1 costs 5 of the 7 diamonds. The 2 left cannot buy ball 2, so it stays locked.
		Assert.Equal(2, PlayerPrefs.GetInt("diamonds", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("ball1", 0));
		Assert.False(store.ballButtons[1].GetComponent<StoreItem>().lockOverlay.activeInHierarchy);
		Run("click ball 2");
		Assert.Equal("x2", store.diamondsLabel.text);
		Assert.True(store.ballButtons[2].GetComponent<StoreItem>().lockOverlay.activeInHierarchy);
		Assert.Equal(0, PlayerPrefs.GetInt("ball2", 0));
		// Clicking a ball already owned selects it: "ball" becomes 1 and only that button takes
		// the selected colour.
		Run("click ball 1");
		Assert.Equal(1, PlayerPrefs.GetInt("ball", 0));
		Assert.Equal(store.selectedColor, store.ballButtons[1].image.color);
		Assert.Equal(store.defaultColor, store.ballButtons[0].image.color);

		Run("click back");
		Run("frames 50");
		Assert.False(store.gameObject.activeInHierarchy);
		Assert.True(Game.mainPanel.GetComponent<CanvasGroup>().blocksRaycasts);
		// The state field is private, so it is read by reflection; back from the store the game
		// waits in Prepare.
		Assert.Equal(GameController.GameState.Prepare, typeof(GameController).GetField("gameState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game));
		Assert.All(Lights, l => Assert.Equal("ball1", l.GetComponent<Renderer>().material.name));
		// The chosen ball's material keeps each light's colour and survives a restart.
		Assert.All(Lights, l => Assert.Equal(Game.colorSet[l.colorID], l.GetComponent<Renderer>().material.color));
		Run("click restart");
		Assert.Equal("ball1", Lights[0].GetComponent<Renderer>().material.name);
	}

	[Fact]
	public void AnInterstitialShowsOnlyOnceLoaded()
	{
		ShowAdmob ads = Game.GetComponent<ShowAdmob>();
		// Before an ad is loaded, Show writes nothing.
		ads.Show();
		Assert.DoesNotContain("interstitial", output.ToString());
		AndroidAdMobController.Instance.LoadInterstitialAd();
		ads.Show();
		Assert.Contains("interstitial", output.ToString());
	}

	[Fact]
	public void TheCameraFitsTheWidthAndWaitsForItsTarget()
	{
		Load();
		Screen.width = 1920;
		Screen.height = 1080;
		Run("frames 1");
		// At 1920x1080 the field of view becomes 20.25.
		Assert.Equal(20.25f, Camera.main.fieldOfView, 3);

		Play();
		Run("frames 30");
		AssertNear(new Vector3(0.3f, 2.157f, -4f), CameraAt);
	}

	[Fact]
	public void ScreenshotRateAndExit()
	{
		Run("key S");
		Assert.Contains(" 960x1600", output.ToString());
		Run("click rate");
		Assert.Contains("open https://play.google.com/store/apps/details?id=", output.ToString());
		Run("click exit");
		Assert.True(Application.hasQuit);
	}

	[Fact]
	public void ThePathFollowsItsRules()
	{
		// Reloading and then changing the settings before the next frame lays a pool of 40 by
		// these rules, giving 20 blocks.
		GameController game = Load();
		// Runs of two blocks: the direction changes at every odd block.
		game.minBlocksToChangeDirection = 2;
		game.maxBlocksToChangeDirection = 3;
		game.poolSize = 40;
		Run("frames 1");
		Block[] path = Path();
		int stairs = 0;
		for (int i = 1; i < path.Length; i++)
		{
			Block previous = path[i - 1], block = path[i];
			// Anything above StairDown is a slope. A slope run ends at an odd index, so the block
			// after it is flat or a stair.
			if (i % 2 == 1 && previous.direction > Block.Direction.StairDown)
				Assert.True(block.direction <= Block.Direction.StairDown);
			if (block.direction == previous.direction && (block.direction == Block.Direction.StairUp || block.direction == Block.Direction.StairDown))
			{
				// Two stairs in a row differ by one step: +0.3 up, -0.3 down.
				float step = block.leftUpperBound.position.y - previous.rightUpperBound.position.y;
				Assert.Equal(block.direction == Block.Direction.StairUp ? 0.3f : -0.3f, step, 3);
				stairs++;
			}
			if (block.direction > Block.Direction.StairDown)
				Assert.Equal(block.direction == Block.Direction.SlopeUp ? 20f : 340f, block.transform.eulerAngles.z, 2);
		}
		Assert.True(stairs > 1 && path.Any(b => b.direction > Block.Direction.StairDown));
	}
}
