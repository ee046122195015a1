using UnityEngine;

public class PlayerLight : MonoBehaviour {

	public int colorID;

	private GameController gameController;

	// Use this for initialization
	void Start () {
		gameController = FindObjectOfType<GameController>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnCollisionEnter(Collision other){
		if(!gameController.isPlaying())
			return;
		
		if(other.gameObject.tag == "Block"){
			Block block = other.gameObject.GetComponent<Block>();
			// Only blocks not yet activated count. A matching block glows and scores, and a
			// flat block resets the pitch instead of raising it. A non-matching one ends the game.
			if(block.colorID == colorID && !block.isActivated){
				block.SetGlowEnabled(true);
				if(block.direction == Block.Direction.Linear){
					gameController.ResetPitch();
				} else {
					gameController.IncreasePitch();
				}
				gameController.UpdatePath();
				gameController.AddEnergy();
				gameController.AddScore();
			} else if(block.colorID != colorID && !block.isActivated){
				Debug.Log("Game Over");
				gameController.ExplodeLight(this);
				gameController.OnGameOver(true);
			}
		}
	}
}
