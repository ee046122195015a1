/*
 * Runs a session: menus slide in and out through LeanTween, a pool of cube blocks is built once
 * and reused to extend the path, an energy bar drains while playing and ends the run at zero, and
 * score, high score, diamonds, sound and ball choice persist in PlayerPrefs. Start builds the pool
 * and lays half of it; each UpdatePath call recycles lit blocks that are off-screen and adds one
 * more. gameState gates Update, so energy drains only in Playing. A restart reloads the scene with
 * a "restart" flag that Start reads to skip the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameController : MonoBehaviour {

	public enum GameState{
		Prepare, Playing, Paused, GameOver, Store
	}

	
	public Block startBlock;
	private Block[] blocks;

	public Material blockMaterial;
	public Material glowMaterial;

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so with 5 and 15 each direction lasts 5 to
	/// 14 blocks.
	/// </summary>
	public int minBlocksToChangeDirection = 5;
	public int maxBlocksToChangeDirection = 15;

	private Block currentBlock;
	private PlayerController player;
	private GameState gameState;

	private const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
	
	/// <summary>
	/// Start lays poolSize/2 blocks, e.g. 10 of 20; the rest stay inactive until getFreeBlock hands
	/// them out.
	/// </summary>
	public int poolSize=20;
	
	public float minBlockWidth=0.5f;
	public float maxBlockWidth=3.0f;

	private Block.Direction direction;
	private Block.Direction prevDirection;

	private int blocksToChangeDirectionLeft;

	/// <summary>
	/// Indexes stored as colorID on blocks and lights refer to this array.
	/// </summary>
	public Color[] colorSet = new Color[4];

	public GameObject sparklesPrefab;

	/// <summary>
	/// Fill drained per second; at 0.05 a full bar lasts 20 seconds with no recovery.
	/// </summary>
	public float energyCounterValue = 0.05f;

	public float recoverEnergyValue=0.2f;

	public Image energyBar;
	public Text scoreLabel;
	public Text endScoreLabel;

	private int score=0;

	public RectTransform canvas;

	public RectTransform ingamePanel;
	public RectTransform gameOverPanel;
	public RectTransform helpPanel;
	public RectTransform pausePanel;
	public RectTransform mainPanel;
	public Text gameNameText;
	public RectTransform bottomPanel;

	private Vector2 gameNameStartPos;
	private Vector2 bottomPanelStartPos;

	public Sprite soundOnSprite;
	public Sprite soundOffSprite;
	public Button soundButton;
	public Toggle helpToggle;


	public SoundManager soundManager;

	public float defaultAudioPitch=1f;
	public float audioPitchStep=0.05f;

	private float currentPitch=1.0f;

	/// <summary>
	/// Extra offset past half the canvas height that parks the title and bottom panel off-screen.
	/// </summary>
	private float yShift = 100f;
	private float time = 0.5f;


	public Light mainLight;

	// One material for each ball in the store.
	public Material[] ballMaterials;
	public ZigZag.StoreMenu storeMenu;

	private Vector3 cameraStartPosition = new Vector3 (0.3f, 2.157f, -4f);

	/// <summary>
	/// Zero on the first block of a stair run and verticalShift on each later one, so a run steps
	/// 0.3 per block after the first.
	/// </summary>
	private float verticalShiftCounter = 0.0f;
	private float verticalShift = 0.3f;

	// Use this for initialization
	void Start () {

		if (PlayerPrefs.GetInt ("sound", 1) == 0) {
			soundButton.transform.Find("Image").GetComponent<Image>().sprite = soundOffSprite;

		}
		// The laid-out positions are stored before moving the panels away so that ShowMainMenu can
		// tween them back.
		gameNameStartPos = gameNameText.rectTransform.anchoredPosition;
		bottomPanelStartPos = bottomPanel.anchoredPosition;

		// Example: a canvas 800 high parks the title at y=500 and the bottom panel at y=-500.
		gameNameText.rectTransform.anchoredPosition = new Vector2 (gameNameStartPos.x,canvas.sizeDelta.y*0.5f + yShift);
		bottomPanel.anchoredPosition = new Vector2 (0f,-canvas.sizeDelta.y*0.5f - yShift);

		ShowMainMenu ();

		// The player must be found before ChangeBall, which walks its lights.
		player = FindObjectOfType<PlayerController>();
		ChangeBall ();
		// The first placed block joins startBlock's right edge.
		currentBlock=startBlock;
		direction = (Block.Direction)UnityEngine.Random.Range (0, 5);
		blocksToChangeDirectionLeft = UnityEngine.Random.Range (minBlocksToChangeDirection, maxBlocksToChangeDirection);

		// The pool must exist before PlaceBlock, which draws from it.
		CreateBlockPool();
		for (int i=0; i<poolSize/2; i++) {
			PlaceBlock();
		}

		// The flag is set by RestartGameButtonEvent before the reload; it is cleared so that later
		// loads show the menu again, and the camera is snapped instead of tweened.
		if (PlayerPrefs.GetInt ("restart", 0) == 1) {
			PlayerPrefs.SetInt("restart",0);
			HideMainMenu();
			Camera.main.transform.position = cameraStartPosition;
			FindObjectOfType<CameraFollow>().target = player.transform;
			mainLight.GetComponent<Animation>().Play("show_light");
			ShowIngameMenu();

			gameState = GameState.Playing;
		}


	}

	public void RecordsButtonClickEvent(){

		// When not connected, a click only starts the connection; a later click submits the stored
		// high score and shows the board.
		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
			SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.SubmitScoreById(LEADERBOARD_ID, PlayerPrefs.GetInt("highscore",0), string.Empty);
			SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.ShowLeaderBoardById(LEADERBOARD_ID);
		}else{
			SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
		}

	}

	public void RateButonClickEvent(){
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.lightup");
	}

	public void SetPaused(bool paused){
		soundManager.PlaySound (soundManager.switchSound);
		// Update does nothing outside Playing, so energy stops draining while paused.
		if (paused) {
			gameState = GameState.Paused;
			mainLight.enabled=false;
			pausePanel.gameObject.SetActive(true);
			ingamePanel.gameObject.SetActive(false);
		} else {
			mainLight.enabled=true;
			ingamePanel.gameObject.SetActive(true);
			pausePanel.gameObject.SetActive(false);
			gameState = GameState.Playing;
		}
	}

	public void RestartGameButtonEvent(){
		PlayerPrefs.SetInt ("restart", 1);
		soundManager.PlaySound (soundManager.switchSound);
		// Reloading resets all scene state; only PlayerPrefs, including the restart flag, carries
		// over.
		Application.LoadLevel (Application.loadedLevel);
	}

	public void ExitGameButtonEvent(){
		Application.Quit ();
	}

	public void StartGameButtonEvent(){

		soundManager.PlaySound (soundManager.switchSound);
		HideMainMenu ();
		// The follow target is set only once the tween ends, so CameraFollow does not move the
		// camera during it.
		LeanTween.move (Camera.main.gameObject, cameraStartPosition, 0.7f).setEase (LeanTweenType.easeOutSine).setOnComplete(()=>{
			FindObjectOfType<CameraFollow>().target = player.transform;
			
		});

		// The help panel shows by default; the state stays unchanged until CloseHelpButtonEvent
		// sets Playing.
		if (PlayerPrefs.GetInt ("help", 1) == 1) {
			helpPanel.gameObject.SetActive(true);
			helpPanel.GetComponent<Animation>().Play("show_panel");
			helpPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
		} else {
			mainLight.GetComponent<Animation>().Play("show_light");
			ShowIngameMenu ();
			gameState = GameState.Playing;
		}
	}

	public void StoreButtonClickEvent(){
		soundManager.PlaySound (soundManager.clickSound);
		HideMainMenu ();
		gameState = GameState.Store;
		storeMenu.gameObject.SetActive (true);
		storeMenu.Show ();
	}

	public void SoundButtonClickEvent(){
		if (PlayerPrefs.GetInt ("sound", 1) == 1) {
			PlayerPrefs.SetInt ("sound", 0);
			soundButton.transform.Find("Image").GetComponent<Image>().sprite = soundOffSprite;
		} else {
			PlayerPrefs.SetInt ("sound", 1);
			soundButton.transform.Find("Image").GetComponent<Image>().sprite = soundOnSprite;
		}
		PlayerPrefs.Save ();
		soundManager.PlaySound (soundManager.switchSound);
	}


	public void CloseHelpButtonEvent(){
		// A ticked toggle stores 0 under "help", which makes StartGameButtonEvent skip the panel
		// on later runs.
		if (helpToggle.isOn) {
			PlayerPrefs.SetInt ("help", 0);
		}
		// Speed 3 plays the hide animation three times as fast.
		helpPanel.GetComponent<Animation>()["hide_panel"].speed = 3;
		helpPanel.GetComponent<Animation>().Play("hide_panel");
		helpPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
		mainLight.GetComponent<Animation>().Play("show_light");
		ShowIngameMenu ();
		soundManager.PlaySound (soundManager.switchSound);
		gameState = GameState.Playing;
	}

	public void ShowMainMenu(){
		// blocksRaycasts decides whether the panel takes clicks, so a hidden menu cannot be
		// pressed.
		mainPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;

		LeanTween.moveY (gameNameText.rectTransform, gameNameStartPos.y, time).setEase (LeanTweenType.easeOutSine);
		LeanTween.moveY (bottomPanel, bottomPanelStartPos.y, time).setEase (LeanTweenType.easeOutSine);
	}

	public void HideMainMenu(){
		mainPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
		float gameNameHiddenY = canvas.sizeDelta.y*0.5f + yShift;
		float bottomPanelHiddenY = -canvas.sizeDelta.y*0.5f - yShift;
		LeanTween.moveY (gameNameText.rectTransform, gameNameHiddenY, time).setEase (LeanTweenType.easeInSine);
		LeanTween.moveY (bottomPanel, bottomPanelHiddenY, time).setEase (LeanTweenType.easeInSine);
	}

	public void ShowIngameMenu(){
		ingamePanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
		LeanTween.moveY (ingamePanel, 0f, 0.7f).setEase (LeanTweenType.easeOutSine);
	}

	public void HideIngameMenu(){
		ingamePanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
		LeanTween.moveY (ingamePanel, ingamePanel.position.y+150f, 1f);
	}

	private void CreateBlockPool(){

		// Each block is a primitive cube with Block added, sized like startBlock and tagged
		// "Block"; inactive means free.
		blocks=new Block[poolSize];
		for (int i=0; i<poolSize; i++) {
			blocks[i]=GameObject.CreatePrimitive(PrimitiveType.Cube).AddComponent<Block> ();
			blocks[i].transform.localScale=startBlock.transform.localScale;
			blocks[i].GetComponent<Renderer>().material=blockMaterial;
			blocks[i].GetComponent<Collider>().material=startBlock.GetComponent<Collider>().material;
			blocks[i].tag="Block";

			blocks[i].leftUpperBound=new GameObject("LeftUpperBound").transform;
			blocks[i].leftBottomBound=new GameObject("LeftBottomBound").transform;
			blocks[i].rightUpperBound=new GameObject("RightUpperBound").transform;
			blocks[i].rightBottomBound=new GameObject("RightBottomBound").transform;

			// Parenting comes first so the computed corners then move with the block.
			blocks[i].SetBoundsParent();
			blocks[i].CalculateBounds();

			Transform glowTransform= GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
			glowTransform.position=blocks[i].transform.position;
			// The glow cube is 0.01 larger in y and z and has no collider, so it wraps the block
			// without touching physics; as a child it moves and scales with the block.
			glowTransform.localScale=blocks[i].transform.localScale+new Vector3(0f,0.01f,0.01f);
			glowTransform.GetComponent<Renderer>().material=glowMaterial;
			Destroy(glowTransform.GetComponent<Collider>());
			glowTransform.parent=blocks[i].transform;
			glowTransform.gameObject.SetActive(false);
			blocks[i].glowBlock=glowTransform.gameObject;

			blocks[i].gameObject.SetActive(false);
		}
	}

	private void PlaceBlock(){

		// When the count reaches zero a new run length and direction are drawn; the same direction
		// may come up again.
		blocksToChangeDirectionLeft--;
		if (blocksToChangeDirectionLeft == 0) {

			blocksToChangeDirectionLeft = UnityEngine.Random.Range(minBlocksToChangeDirection,maxBlocksToChangeDirection);

			// Slope values lie above StairDown, so after a slope run only Linear, StairUp or
			// StairDown (0 to 2) can follow.
			if (prevDirection>Block.Direction.StairDown) {
				direction = (Block.Direction)UnityEngine.Random.Range (0, 3);
			}else{
				direction = (Block.Direction)UnityEngine.Random.Range (0, 5);
			}
		}

		Block normalBlock = getFreeBlock ();

		// Rotation is cleared first so CalculateBounds measures an unrotated box.
		normalBlock.transform.rotation = Quaternion.Euler (0, 0, 0);

		Vector3 newScale = normalBlock.transform.localScale;
		// Width falls in [0.5, 3); height and depth are reset to 1, undoing any slope scale from
		// the block's last use.
		newScale.x = UnityEngine.Random.Range (minBlockWidth, maxBlockWidth);
		newScale.y = newScale.z = 1f;

		if (direction == Block.Direction.Linear) {
			normalBlock.transform.localScale = newScale;
			normalBlock.CalculateBounds ();

			// Moving by minus this shift puts the new left-upper corner on the previous
			// right-upper one. Example: previous corner (2,0.5,0), new width 1 at the origin,
			// shift (-2.5,0,0), so the block lands at x=2.5 with its left edge at x=2.
			Vector3 shift = normalBlock.leftUpperBound.position - currentBlock.rightUpperBound.position;
			// After a tilted SlopeDown block the bottom corners are joined instead.
			if (prevDirection == Block.Direction.SlopeDown) {
				shift = normalBlock.leftBottomBound.position - currentBlock.rightBottomBound.position;
			} 

			normalBlock.transform.position = normalBlock.transform.position - shift;
		} else if (direction == Block.Direction.StairUp) {
			normalBlock.transform.localScale = newScale;
			normalBlock.CalculateBounds ();

			Vector3 shift = normalBlock.leftUpperBound.position - currentBlock.rightUpperBound.position;

			if (prevDirection != Block.Direction.StairUp) {
				verticalShiftCounter = 0.0f;
			}else{
				verticalShiftCounter = verticalShift;
			}

			if (prevDirection == Block.Direction.SlopeDown) {
				shift = normalBlock.leftBottomBound.position - currentBlock.rightBottomBound.position;
			} 

			// The corners are children, so they move with the block and stay valid for the next
			// call.
			normalBlock.transform.position = normalBlock.transform.position - shift + Vector3.up*verticalShiftCounter;
		} else if (direction == Block.Direction.StairDown) {
			normalBlock.transform.localScale = newScale;
			normalBlock.CalculateBounds ();

			Vector3 shift = normalBlock.leftUpperBound.position - currentBlock.rightUpperBound.position;

			if (prevDirection != Block.Direction.StairDown) {
				verticalShiftCounter = 0.0f;
			}else{
				verticalShiftCounter = verticalShift;
			}

			if (prevDirection == Block.Direction.SlopeDown) {
				shift = normalBlock.leftBottomBound.position - currentBlock.rightBottomBound.position;
			} 

			normalBlock.transform.position = normalBlock.transform.position - shift - Vector3.up*verticalShiftCounter;
		} else if (direction == Block.Direction.SlopeUp) {
			// Slope blocks are slightly thinner and shallower than flat ones.
			newScale.y = 0.935f;
			newScale.z *= 0.99f;
			normalBlock.transform.localScale = newScale;
			normalBlock.CalculateBounds ();

			// A positive z rotation raises the right end; the corners, being children, turn with
			// the block before the shift is read, so the new bottom-left meets the previous
			// bottom-right.
			normalBlock.transform.rotation = Quaternion.Euler (0, 0, 20);

			Vector3 shift = (normalBlock.leftBottomBound.position - currentBlock.rightBottomBound.position);

			normalBlock.transform.position = normalBlock.transform.position - shift;
		} else if (direction == Block.Direction.SlopeDown) {
			newScale.y = 0.935f;
			newScale.z *= 0.99f;
			normalBlock.transform.localScale = newScale;
			normalBlock.CalculateBounds ();

			normalBlock.transform.rotation = Quaternion.Euler (0, 0, -20);

			// A falling block joins at its upper corners instead.
			Vector3 shift = (normalBlock.leftUpperBound.position - currentBlock.rightUpperBound.position);

			normalBlock.transform.position = normalBlock.transform.position - shift;
		}

		int colorIndex=UnityEngine.Random.Range(0,colorSet.Length);
		normalBlock.GetComponent<Renderer> ().material.color = colorSet [colorIndex];
		normalBlock.colorID = colorIndex;
		normalBlock.direction = direction;
		// The next call builds on this block and direction.
		currentBlock = normalBlock;
		prevDirection = direction;

	}

	private void DisableBlock(Block block){
		// Glow and isActivated are cleared before deactivation, so a reused block starts unlit.
		block.SetGlowEnabled (false);
		block.gameObject.SetActive (false); 
	}

	private Block getFreeBlock(){
		for (int i=0;i<blocks.Length;i++) {
			// Returns the first inactive block in array order, activated; returns null when every
			// pooled block is active.
			if (!blocks[i].gameObject.activeInHierarchy){
				blocks[i].gameObject.SetActive (true);
				return blocks[i];
			}
		}
		return null;
	}

	public void UpdatePath(){

		for (int i=0;i<blocks.Length;i++) {
			// Only lit blocks that no camera renders are freed; one block is then always added,
			// whether or not any was freed.
			if (blocks[i].gameObject.activeInHierarchy && blocks[i].isActivated && !blocks[i].GetComponent<Renderer>().isVisible){
				DisableBlock(blocks[i]);
			}
		}
		PlaceBlock ();
	}

	public void OnGameOver(bool explode){

		// Update can call this every frame at an empty bar, and other callers may too; the guard
		// makes each run end once.
		if (gameState == GameState.GameOver)
			return;

		gameState = GameState.GameOver;

		endScoreLabel.text = "Your Score\n"+score;

		// The high score changes only on a strictly greater score.
		if (score > PlayerPrefs.GetInt ("highscore", 0)) {
			PlayerPrefs.SetInt ("highscore", score);
		}
		// Each point of the run is a diamond to spend in the store.
		PlayerPrefs.SetInt ("diamonds", PlayerPrefs.GetInt ("diamonds", 0) + score);

		StartCoroutine (ExplodePlayer (explode));

		// A ShowAdmob component must sit on this same object.
		GetComponent<ShowAdmob> ().Show ();
	}

	private IEnumerator ExplodePlayer(bool explode){

		if (explode == true) {
			// Each light waits 0.3 s before bursting, e.g. four lights take 1.2 s; lights whose
			// flare is already off are passed over.
			foreach (PlayerLight light in player.lights) {

				yield return new WaitForSeconds (0.3f);

				if (light.GetComponentInChildren<LensFlare> ().enabled) {        
					ExplodeLight (light);
				}
			}   
		}

		LeanTween.moveY (ingamePanel, ingamePanel.position.y+50f, 1f);
		yield return new WaitForSeconds (2f);
		// Clearing the target stops CameraFollow before the game-over panel scales up from zero in
		// 0.5 s.
		FindObjectOfType<CameraFollow>().target = null;

		gameOverPanel.gameObject.SetActive (true);
		gameOverPanel.localScale = Vector3.zero;

		LeanTween.scale(gameOverPanel,Vector3.one,0.5f).setEase(LeanTweenType.easeInSine);
		mainLight.GetComponent<Animation> ().Play ("hide_light");
	}

	public void ExplodeLight(PlayerLight light){

		// A disabled flare marks a light as already burst, so each light bursts once.
		if (!light.GetComponentInChildren<LensFlare> ().enabled) {
			return;    
		}

		light.GetComponentInChildren<LensFlare> ().enabled = false;

		ParticleSystem sparkles = (Instantiate (sparklesPrefab) as GameObject).GetComponent<ParticleSystem> ();
		// The sparkles take the light's colour from colorSet by its colorID and are destroyed
		// after 3 s.
		sparkles.startColor = colorSet[light.colorID];
		sparkles.transform.position = light.transform.position;
		sparkles.Play ();
		Destroy (sparkles.gameObject, 3f);

		light.GetComponent<Renderer> ().enabled = false;
		light.GetComponent<Collider> ().enabled = false;
		soundManager.PlaySound (soundManager.smashSound);

		// All constraints on the player's child bodies are lifted so physics moves them freely.
		foreach (Rigidbody rb in player.GetComponentsInChildren<Rigidbody>()) {
			rb.constraints=RigidbodyConstraints.None;
		}
	}

	public void SetState(GameState state){
		gameState = state;
	}

	/// <summary>
	/// The lights take the material of the ball saved under "ball" and keep their colours.
	/// </summary>
	public void ChangeBall(){
		foreach (PlayerLight light in player.lights) {
			light.GetComponent<Renderer> ().material = ballMaterials [PlayerPrefs.GetInt ("ball", 0)];
			// The colour is reapplied after the material swap so each light keeps its colorSet
			// colour.
			light.GetComponent<Renderer> ().material.color = colorSet [light.colorID];
		}
	}

	public bool isPlaying(){
		return gameState == GameState.Playing;
	}

	public void AddEnergy(){
		// Image clamps fillAmount to 0..1, so 0.2 added to a bar at 0.9 gives 1.
		energyBar.fillAmount += recoverEnergyValue;
	}

	public void AddScore(){
		score += 1;
		scoreLabel.text = "Score \n" + score.ToString ();

		// Pitch rises with IncreasePitch and falls back with ResetPitch: three increases of 0.05
		// from 1 give 1.15.
		soundManager.PlaySound(soundManager.scoreSound, currentPitch);
	}

	public void IncreasePitch(){
		currentPitch += audioPitchStep;
	}

	public void ResetPitch(){
		currentPitch = defaultAudioPitch;
	}

	
	// Update is called once per frame
	void Update () {
		if (!isPlaying ())
			return;

		if (energyBar.fillAmount > 0) {
			// At 0.05 per second and 60 fps each frame takes about 0.00083 off the bar.
			energyBar.fillAmount -= energyCounterValue * Time.deltaTime;
		} else {
			foreach (LensFlare light in player.GetComponentsInChildren<LensFlare>()) {
				light.GetComponent<Animation>().Play("HideFlare");	
			}
			// OnGameOver leaves Playing, so Update stops after this frame.
			OnGameOver(false);
		}
	}

	public void RestartGame(){
		// No restart flag is set here, so the reloaded scene opens at the main menu.
		Application.LoadLevel (Application.loadedLevel);
	}

	private Vector3 getRightBottomCorner(Transform block){
		return new Vector3 (block.GetComponent<Collider> ().bounds.max.x, block.GetComponent<Collider> ().bounds.min.y, block.GetComponent<Collider> ().bounds.min.z);
	}
	
	private Vector3 getRightUpperCorner(Transform block, bool rotated){
		return transform.TransformPoint (new Vector3 (block.GetComponent<Renderer> ().bounds.max.x, block.GetComponent<Renderer> ().bounds.max.y, block.GetComponent<Renderer> ().bounds.min.z));
	}
	
	private Vector3 getLeftBottomCorner(Transform block){
		return block.position - block.GetComponent<Renderer> ().bounds.size/2f;
	}

	private Vector3 getLeftUpperCorner(Transform block){
		return new Vector3 (block.GetComponent<Collider> ().bounds.min.x, block.GetComponent<Collider> ().bounds.max.y, block.GetComponent<Collider> ().bounds.min.z);
	}

}
