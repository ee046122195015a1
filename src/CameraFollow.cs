/*
 * Keeps the camera a fixed distance behind a target, easing its yaw and height toward the target's
 * each frame in LateUpdate, after objects have moved; GameController sets and clears the target.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
	
	public Transform target;
	
	public float distance = 10.0f;
	public float height = 5.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;

	void Awake(){
	}

	void LateUpdate() {
		// Following pauses while the target is left of the camera on x.
		if (!target || target.position.x < transform.position.x)
			return;
		
		FollowTarget ();
	}
	
	void FollowTarget()
	{
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;
		
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		// Lerp by damping times frame time: with heightDamping 2 at 60 fps, each frame closes
		// about 3% of the height gap.
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		transform.position = target.position; 
		transform.position -= currentRotation * Vector3.forward * distance;
		Vector3 newPos = transform.position;
		newPos.y = currentHeight;
		transform.position = newPos;
	}
}
