/*
 * Once at startup, rescales the vertical field of view by screen aspect against 800x480 to keep
 * the designed width in view, then fills the screen.
 */
using UnityEngine;

public class FixCameraWidth : MonoBehaviour {

	public float targetWidth = 800.0f;
	public float targetHeight = 480.0f;

	void Awake () {
		// Example: 60° on 1920x1080 becomes 60/480*800/1920*1080 = 56.25°.
		float fov = GetComponent<Camera>().fieldOfView/targetHeight*targetWidth;

		GetComponent<Camera>().fieldOfView =  fov / Screen.width * Screen.height;

		GetComponent<Camera>().rect = new Rect (0, 0, 1, 1);
		
	}
}
