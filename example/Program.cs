// The start: it plays the engine's part as host. It builds the scene in code, runs frames of 1/60 s
// and hands the game the touches, keys, button presses and contacts typed on standard input, one
// command a line, then prints one line of what the screen shows.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using ZigZag;

public static class Program
{
	/// <summary>
	/// Each Frames step advances Time.time by this much, so 60 steps make one second of game time.
	/// </summary>
	const float FrameTime = 1f / 60f;
	/// <summary>
	/// Indexed like game.colorSet in BuildScene (0 red, 1 green, 2 blue), so the two arrays must
	/// keep the same order.
	/// </summary>
	static readonly string[] ColorNames = { "red", "green", "blue" };

	public static void Main(string[] args)
	{
		// An optional first argument seeds the random generator so that a run can be repeated; a
		// non-numeric argument throws here, outside Run's catch.
		if (args.Length > 0)
			UnityEngine.Random.InitState(int.Parse(args[0]));
		// Registered so that Application.LoadLevel(0) rebuilds this scene at the end of a frame,
		// once every object has been killed.
		Application.levels[0] = BuildScene;
		BuildScene();
		// The first frame runs Awake and Start on the new behaviours before the opening status
		// line is printed.
		Console.WriteLine(Run("frames 1"));
		string line;
		// hasQuit is tested before reading, so no line is read after the game quits.
		while (!Application.hasQuit && (line = Console.ReadLine()) != null)
			Console.WriteLine(Run(line));
	}

	/// <summary>Level 0: the scene, wired as the engine's scene file would wire it.</summary>
	public static void BuildScene()
	{
		// Set before FixCameraWidth copies them below; the camera's view maths also reads them.
		Screen.width = 480;
		Screen.height = 800;

		Camera camera = Make<Camera>("Main Camera", null);
		// Camera.main finds the camera by this tag, and Renderer.isVisible and the status line
		// depend on it.
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 3.5f, -7f);
		camera.transform.rotation = Quaternion.Euler(20f, 0f, 0f);
		CameraFollow follow = camera.gameObject.AddComponent<CameraFollow>();
		follow.distance = 4f;
		follow.height = 1.5f;
		FixCameraWidth fit = camera.gameObject.AddComponent<FixCameraWidth>();
		fit.targetWidth = Screen.width;
		fit.targetHeight = Screen.height;

		GameController game = Make<GameController>("Game", null);
		game.gameObject.AddComponent<ShowAdmob>();
		game.gameObject.AddComponent<ScreenMaker>();
		// AudioSource.Play prints its object's name, so these child names appear in the output.
		SoundManager sounds = game.soundManager = Make<SoundManager>("Sounds", null);
		sounds.clickSound = Make<AudioSource>("click", sounds.transform);
		sounds.switchSound = Make<AudioSource>("switch", sounds.transform);
		sounds.scoreSound = Make<AudioSource>("score", sounds.transform);
		sounds.smashSound = Make<AudioSource>("smash", sounds.transform);

		game.startBlock = GameObject.CreatePrimitive(PrimitiveType.Cube).AddComponent<Block>();
		// A unit cube scaled to 3 wide and 1 high at the origin, so its top face lies at y 0.5.
		game.startBlock.transform.localScale = new Vector3(3f, 1f, 1f);
		game.startBlock.leftUpperBound = new GameObject("LeftUpperBound").transform;
		game.startBlock.leftBottomBound = new GameObject("LeftBottomBound").transform;
		game.startBlock.rightUpperBound = new GameObject("RightUpperBound").transform;
		game.startBlock.rightBottomBound = new GameObject("RightBottomBound").transform;
		game.startBlock.SetBoundsParent();
		game.startBlock.CalculateBounds();
		game.blockMaterial = new Material("Block");
		game.glowMaterial = new Material("Glow");
		// Status names a colour by exact equality against this array, so light and block colours
		// must be these very values.
		game.colorSet = new[] { new Color(1f, 0f, 0f), new Color(0f, 1f, 0f), new Color(0f, 0f, 1f) };
		game.sparklesPrefab = Make<ParticleSystem>("Sparkles", null).gameObject;
		// Kept inactive so that FindObjectsOfType, and with it the player loop, skips it.
		game.sparklesPrefab.SetActive(false);

		// A triangle of lights resting on the start block, the bottom one first.
		PlayerController player = Make<PlayerController>("Player", null);
		// The block's top is at y 0.5 and a light of scale 0.3 has a radius of 0.15, so 0.65 rests
		// the bottom light on it.
		player.transform.position = new Vector3(0f, 0.65f, 0f);
		Vector3[] spots = { new Vector3(0f, 0f), new Vector3(-0.2f, 0.35f), new Vector3(0.2f, 0.35f) };
		player.lights = new PlayerLight[spots.Length];
		for (int i = 0; i < spots.Length; i++)
		{
			// lights[0] is the bottom light: Hit places the player by it, and Status marks it with
			// *.
			PlayerLight light = player.lights[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere).AddComponent<PlayerLight>();
			light.colorID = i;
			light.transform.parent = player.transform;
			light.transform.localPosition = spots[i];
			light.transform.localScale = Vector3.one * 0.3f;
			// The primitive's renderer already holds its own copy of the material, so this colour
			// changes this light only.
			light.GetComponent<Renderer>().material.color = game.colorSet[i];
			// Status reads the speed from this body's velocity.
			light.gameObject.AddComponent<Rigidbody>();
			LensFlare flare = Make<LensFlare>("Flare", light.transform);
			flare.color = game.colorSet[i];
			flare.gameObject.AddComponent<Animation>();
		}

		// Because the canvas is a RectTransform, every object Make puts under it, or under its UI
		// children, also gets one.
		RectTransform canvas = game.canvas = new GameObject("Canvas").AddComponent<RectTransform>();
		canvas.sizeDelta = new Vector2(480f, 800f);
		game.mainPanel = Panel("MainPanel", canvas, true);
		game.ingamePanel = Panel("IngamePanel", canvas, true);
		game.ingamePanel.anchoredPosition = new Vector2(0f, 150f);
		// With blocksRaycasts off, Status leaves this panel out of its list even while it is
		// active.
		game.ingamePanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
		game.gameOverPanel = Panel("GameOverPanel", canvas, false);
		game.helpPanel = Panel("HelpPanel", canvas, false);
		game.helpPanel.gameObject.AddComponent<Animation>();
		game.pausePanel = Panel("PausePanel", canvas, false);
		game.energyBar = Make<Image>("EnergyBar", game.ingamePanel);
		game.scoreLabel = Make<Text>("Score", game.ingamePanel);
		// Status folds a line break and the whitespace before it into one space, so this prints as
		// Score 0.
		game.scoreLabel.text = "Score \n0";
		game.endScoreLabel = Make<Text>("EndScore", game.gameOverPanel);
		game.endScoreLabel.text = "Your Score\n0";
		game.gameNameText = Make<Text>("Title", game.mainPanel);
		game.gameNameText.rectTransform.anchoredPosition = new Vector2(0f, 300f);
		game.bottomPanel = Make<RectTransform>("BottomPanel", game.mainPanel);
		game.bottomPanel.anchoredPosition = new Vector2(0f, -300f);
		game.soundOnSprite = new Sprite { name = "on" };
		game.soundOffSprite = new Sprite { name = "off" };
		game.soundButton = Make<Button>("SoundButton", game.bottomPanel);
		// Status finds this child by the name Image and prints its sprite's name, on or off.
		Make<Image>("Image", game.soundButton.transform).sprite = game.soundOnSprite;
		game.helpToggle = Make<Toggle>("HelpToggle", game.helpPanel);
		game.mainLight = Make<Light>("Light", null);
		game.mainLight.gameObject.AddComponent<Animation>();

		// Status lists it by its name without Panel, lowercased: store.
		StoreMenu store = game.storeMenu = Make<StoreMenu>("StorePanel", canvas);
		store.gameObject.AddComponent<CanvasGroup>();
		store.canvas = canvas;
		store.diamondsLabel = Make<Text>("Diamonds", store.transform);
		store.selectedColor = new Color(1f, 0.8f, 0f);
		store.defaultColor = new Color(1f, 1f, 1f);
		// ballMaterials takes its length from here, so the two arrays stay the same size.
		store.ballButtons = new Button[4];
		game.ballMaterials = new Material[store.ballButtons.Length];
		for (int i = 0; i < store.ballButtons.Length; i++)
		{
			store.ballButtons[i] = Make<Button>("Ball" + i, store.transform);
			store.ballButtons[i].gameObject.AddComponent<Image>();
			StoreItem item = store.ballButtons[i].gameObject.AddComponent<StoreItem>();
			// The prices are 0, 5, 10 and 15, and only ball 0 starts without its lock overlay.
			item.price = i * 5;
			item.lockOverlay = Make<Image>("Lock", store.ballButtons[i].transform).gameObject;
			item.lockOverlay.SetActive(i > 0);
			game.ballMaterials[i] = new Material("ball" + i);
		}
		// Hidden only after its children are built; Status prints the store part only while it is
		// active.
		store.gameObject.SetActive(false);
	}

	/// <summary>A new object with the component T; a child of a UI object is a UI object.</summary>
	static T Make<T>(string name, Transform parent) where T : Component, new()
	{
		GameObject go = new GameObject(name);
		if (parent is RectTransform)
			go.AddComponent<RectTransform>();
		// A new object starts at the world origin, and the parent setter keeps that world
		// position.
		go.transform.parent = parent;
		// When T is a Transform or RectTransform that is already present, that one is returned
		// rather than adding a second; for example, Make<RectTransform>("BottomPanel", mainPanel)
		// gives the one added above.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>
	/// The cast to RectTransform holds because the canvas is a RectTransform, so Make gave the
	/// panel one.
	/// </summary>
	static RectTransform Panel(string name, Transform canvas, bool active)
	{
		CanvasGroup group = Make<CanvasGroup>(name, canvas);
		// An inactive panel hides its children too, since activeInHierarchy follows the parent
		// chain.
		group.gameObject.SetActive(active);
		return (RectTransform)group.transform;
	}

	/// <summary>Carries out one command and gives the line to print.</summary>
	public static string Run(string line)
	{
		// A blank line gives no words, so FirstOrDefault yields null and falls to the default
		// case.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Looked up on each command because a restart replaces the scene's objects.
		GameController game = UnityEngine.Object.FindObjectOfType<GameController>();
		// Missing words raise IndexOutOfRangeException, bad numbers FormatException and bad key
		// names ArgumentException, and all three become the unknown-command reply; other
		// exceptions pass on.
		try
		{
			switch (w.FirstOrDefault())
			{
				case "frames":
					// A zero or negative count runs no frame.
					Frames(int.Parse(w[1]));
					break;
				case "tap":
					// tap X Y: one frame with a single touch beginning at screen point X, Y.
					Touch(TouchPhase.Began, w, 1);
					break;
				case "hold":
					// hold X Y N: the touch stays Stationary at X, Y for N frames.
					Touch(TouchPhase.Stationary, w, int.Parse(w[3]));
					break;
				case "key":
					// The key is down for exactly one frame, so GetKeyDown sees it once.
					Input.keysDown.Add(Enum.Parse<KeyCode>(w[1]));
					Frames(1);
					Input.keysDown.Clear();
					break;
				case "click":
					if (!Click(game, w))
						return "unknown command: " + line;
					// A reloaded scene starts on the frame after the load.
					Frames(w[1] == "restart" ? 2 : 1);
					break;
				case "hit":
					Hit(game);
					Frames(1);
					break;
				default:
					return "unknown command: " + line;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
		{
			return "unknown command: " + line;
		}
		// Status is printed after every command that ran, even one during which the game quit.
		return Status();
	}

	static void Frames(int count)
	{
		// Stops after the frame in which the game quits.
		for (int i = 0; i < count && !Application.hasQuit; i++)
			PlayerLoop.RunFrame(FrameTime);
	}

	static void Touch(TouchPhase phase, string[] w, int frames)
	{
		// The touch lasts through all the given frames and is cleared afterwards, so later frames
		// see no touch.
		Input.touches = new[] { new UnityEngine.Touch { phase = phase, position = new Vector2(float.Parse(w[1]), float.Parse(w[2])) } };
		Frames(frames);
		Input.touches = new UnityEngine.Touch[0];
	}

	/// <summary>Calls what the scene's button calls; false for no such button.</summary>
	static bool Click(GameController game, string[] w)
	{
		switch (w[1])
		{
			case "start": game.StartGameButtonEvent(); break;
			case "help": game.CloseHelpButtonEvent(); break;
			case "toggle": game.helpToggle.isOn = !game.helpToggle.isOn; break;
			case "pause": game.SetPaused(true); break;
			case "resume": game.SetPaused(false); break;
			case "restart": game.RestartGameButtonEvent(); break;
			case "sound": game.SoundButtonClickEvent(); break;
			case "records": game.RecordsButtonClickEvent(); break;
			case "rate": game.RateButonClickEvent(); break;
			case "exit": game.ExitGameButtonEvent(); break;
			case "store": game.StoreButtonClickEvent(); break;
			case "ball": game.storeMenu.SelectButtonEvent(int.Parse(w[2])); break;
			case "back": game.storeMenu.BackButtonEvent(); break;
			default: return false;
		}
		return true;
	}

	/// <summary>The active block nearest the start, the start block aside, that is not yet lit.</summary>
	public static Block NextBlock(GameController game) => UnityEngine.Object.FindObjectsOfType<Block>().Where(b => b != game.startBlock && !b.isActivated).OrderBy(b => b.transform.position.x).First();

	/// <summary>The bottom light lands on the next block.</summary>
	static void Hit(GameController game)
	{
		// NextBlock picks, from the active blocks other than the start block that are not
		// activated, the one with the lowest x; First throws if there is none.
		Block block = NextBlock(game);
		PlayerController player = UnityEngine.Object.FindObjectOfType<PlayerController>();
		// Gives the centre of the block's top face plus 0.15, so the bottom light (at the player's
		// origin, radius 0.15) just touches the block.
		player.transform.position = block.transform.TransformPoint(new Vector3(0f, 0.5f)) + Vector3.up * 0.15f;
		// Acts as a physics contact: each component on the light with an OnCollisionEnter method,
		// private or not, receives a Collision that names the block.
		player.lights[0].gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = block.gameObject });
	}

	/// <summary>
	/// A disabled renderer prints "out"; otherwise the material colour's index in colorSet picks
	/// the name.
	/// </summary>
	static string ColorName(GameController game, Renderer renderer) => renderer.enabled ? ColorNames[Array.IndexOf(game.colorSet, renderer.material.color)] : "out";

	static string Status()
	{
		GameController game = UnityEngine.Object.FindObjectOfType<GameController>();
		StoreMenu store = game.storeMenu;
		PlayerLight[] lights = UnityEngine.Object.FindObjectOfType<PlayerController>().lights;
		// This order fixes the order of the names after "panels".
		RectTransform[] panels = { game.mainPanel, game.ingamePanel, game.gameOverPanel, game.helpPanel, game.pausePanel, (RectTransform)store.transform };
		// A panel is listed while it is active in the hierarchy and blocks raycasts; GameOverPanel
		// prints as gameover.
		string shown = string.Join(",", panels.Where(p => p.gameObject.activeInHierarchy && p.GetComponent<CanvasGroup>().blocksRaycasts).Select(p => p.gameObject.name.Replace("Panel", "").ToLower()));
		// The bottom light's colour carries a *, as in red* green blue.
		string colors = string.Join(" ", lights.Select((l, i) => ColorName(game, l.GetComponent<Renderer>()) + (i == 0 ? "*" : "")));
		// Each line break is folded into one space, so Your Score\n0 prints as Your Score 0.
		return Regex.Replace($"play {(game.isPlaying() ? "on" : "off")} | panels {shown} | {game.scoreLabel.text} | {game.endScoreLabel.text}"
			+ $" | energy {game.energyBar.fillAmount:0.00} | {lights[0].GetComponent<Renderer>().material.name} {colors} speed {lights[0].GetComponent<Rigidbody>().velocity.magnitude:0.00}"
			+ $" | next {ColorName(game, NextBlock(game).GetComponent<Renderer>())} | camera {Camera.main.transform.position}"
			+ $" | sound {game.soundButton.transform.Find("Image").GetComponent<Image>().sprite.name} | highscore {PlayerPrefs.GetInt("highscore", 0)} diamonds {PlayerPrefs.GetInt("diamonds", 0)}"
			+ (store.gameObject.activeInHierarchy ? $" | store {store.diamondsLabel.text}: {string.Join(" ", store.ballButtons.Select((b, i) => Ball(store, b, i)))}" : ""), @"\s*\n", " ");
	}

	/// <summary>A store ball: * where selected, and its lock while it is not bought.</summary>
	static string Ball(StoreMenu store, Button button, int i) => "ball" + i + (button.image.color.Equals(store.selectedColor) ? "*" : "")
		+ (button.GetComponent<StoreItem>().lockOverlay.activeInHierarchy ? "(locked)" : "");
}
