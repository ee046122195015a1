using UnityEngine;

public class ScreenMaker : MonoBehaviour {

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		// S saves a screenshot at double resolution under a random number.
		if (Input.GetKeyDown (KeyCode.S)) {
			int rnd = Random.Range(100,100000);
			ScreenCapture.CaptureScreenshot("D:\\Screenshots\\screen"+rnd+".png",2);
			Debug.Log("OK");
		}
	}
}
