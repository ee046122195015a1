/*
 * Turns touches into control of the player's lights while the game is playing. Taps in the upper
 * half step every light's colour through GameController.colorSet, and held touches in the lower
 * half push the lights sideways.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

	public PlayerLight[] lights;

	private GameController gameController;

	private float moveStartTime;
	private Quaternion targetRotation;

	public float maxForce = 30.0f;
	public float maxVelocity = 2.0f;

	// Use this for initialization
	void Start () {
		gameController = FindObjectOfType<GameController>();
		targetRotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		if(!gameController.isPlaying())
			return;

		foreach(Touch t in Input.touches){
			if(t.phase == TouchPhase.Began){
				// A touch exactly on a midline matches no quadrant and is ignored.
				if((t.position.x < (Screen.width/2)) && t.position.y > (Screen.height/2)){
					SwitchLights(false);
				} else if((t.position.x > (Screen.width/2)) && t.position.y > (Screen.height/2)){
					SwitchLights(true);
				}
			} else if(t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary){
				if(t.position.x < (Screen.width/2) && t.position.y < (Screen.height/2)){
					MovePlayer(-1);
				} else if((t.position.x > (Screen.width/2)) && t.position.y < (Screen.height/2)){
					MovePlayer(1);
				}
			}
		}
	}

	void MovePlayer(int direction)
	{
		foreach(PlayerLight light in lights){
			// Force is added only below maxVelocity, along the light's right axis blended with
			// world right, with direction -1 or 1.
			if(light.GetComponent<Rigidbody>().velocity.magnitude < maxVelocity)
				light.GetComponent<Rigidbody>().AddForce(((light.transform.right + Vector3.right).normalized*direction)*maxForce);
		}
	}

	void SwitchLights(bool moveRight){
		gameController.soundManager.PlaySound(gameController.soundManager.switchSound);
		for(int i = 0; i < lights.Length; i++){
			int index = lights[i].colorID;
			// Indices wrap within lights.Length, so colorSet needs at least that many entries;
			// with three lights, moving right takes 0 to 2.
			if(moveRight){
				index--;
				if(index < 0)
					index = lights.Length-1;
			} else {
				index++;
				if(index >= lights.Length)
					index = 0;
			}
			lights[i].colorID = index;
			lights[i].GetComponent<Renderer>().material.color = gameController.colorSet[index];
			lights[i].GetComponentInChildren<LensFlare>().color = gameController.colorSet[index];
		}
	}
}
