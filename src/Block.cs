/*
 * Represents one path block: its colour index, direction, glow state and four corner markers. Once
 * SetBoundsParent makes the markers children of the block, CalculateBounds puts them at the
 * collider's four XY corners, so they follow later moves and rotations and GameController can butt
 * each new block against the previous one.
 */
using UnityEngine;

public class Block : MonoBehaviour {

	public int colorID;
	public bool isActivated=false;

	public Transform leftUpperBound;
	public Transform leftBottomBound;
	public Transform rightUpperBound;
	public Transform rightBottomBound;

	public GameObject glowBlock;
	public Direction direction;

	public enum Direction{
		Linear, StairUp, StairDown, SlopeUp, SlopeDown
	}

	public void SetGlowEnabled(bool enabled){
		isActivated = enabled;
		glowBlock.SetActive (enabled);
		
		if (enabled) {
			Color tempColor = GetComponent<Renderer> ().material.color;
			tempColor.a = 0f;
			
			glowBlock.GetComponent<Renderer> ().material.color = tempColor;
			glowBlock.GetComponent<Renderer> ().material.SetColor ("_SpecColor", tempColor);

			LeanTween.alpha (glowBlock, 1f, 0.3f);
		}
	}

	public void DisableGlow(){
		isActivated = false;
		glowBlock.SetActive (true);

		Color tempColor = GetComponent<Renderer> ().material.color;
		tempColor.a = 0.0f;
		glowBlock.GetComponent<Renderer>().material.color = tempColor;
		glowBlock.GetComponent<Renderer>().material.SetColor("_SpecColor", tempColor);

		LeanTween.alpha(glowBlock, 1f, 0.5f);

	}

	public void CalculateBounds(){
		// Bounds is the world axis-aligned box, so the corners are exact only while the block is
		// unrotated. Example: a 2x1 block at the origin gives left-bottom (-1,-0.5,0) and
		// right-upper (1,0.5,0); flipping y then gives (-1,0.5,0) and (1,-0.5,0).
		Vector3 halfSize = GetComponent<Collider> ().bounds.size / 2f;
		halfSize.z = 0.0f;
		leftBottomBound.transform.position = transform.position - halfSize;
		rightUpperBound.transform.position = transform.position + halfSize;

		halfSize.y = -halfSize.y;
		leftUpperBound.transform.position = transform.position - halfSize;
		rightBottomBound.transform.position = transform.position + halfSize;

	}

	public void SetBoundsParent(){
		leftUpperBound.parent = transform;
		leftBottomBound.parent = transform;
		rightUpperBound.parent = transform;
		rightBottomBound.parent = transform;
	}

	void Start () {
	
	}
	

}
