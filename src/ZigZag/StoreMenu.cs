/*
 * Runs a store panel where the player spends diamonds on ball skins or picks an owned one, with
 * diamonds, unlocks and the choice kept in PlayerPrefs. Show reloads that state, then slides the
 * panel in from the right while the camera pans by a matching amount. Hide reverses both slides,
 * and when it ends it deactivates the panel and returns the game to Prepare.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZigZag
{
	public class StoreMenu : MonoBehaviour
	{
		public RectTransform canvas;
		public Text diamondsLabel;
		public Button[] ballButtons;
		public Color selectedColor;
		public Color defaultColor;

		private int diamonds = 0;
		private int currentID = 0;

		private GameController gameController;

		/// <summary>
		/// The off-screen x is half the canvas width plus this, e.g. 540 + 300 = 840 on a 1080-wide
		/// canvas.
		/// </summary>
		private float xShift = 300;
		private float cameraShift;
		private float time = 0.75f;

		void Start()
		{
		}
		void InitStore()
		{
			gameController = FindObjectOfType<GameController>();
			diamonds = PlayerPrefs.GetInt ("diamonds", 0);
			diamondsLabel.text = "x" + diamonds.ToString ();
			for (int i = 0; i < ballButtons.Length; i++)
			{
				StoreItem item = ballButtons [i].GetComponent<StoreItem> ();
				// A stored 1 under "ball" plus the index marks that ball as bought.
				if (PlayerPrefs.GetInt("ball" + i.ToString(), 0) == 1)
				{
					item.Unlock ();
				}
			}
			SelectBall (PlayerPrefs.GetInt("ball", 0));
		}

		public void Show()
		{
			InitStore ();
			// Snapping to the off-screen x first makes every Show slide in from the same place.
			GetComponent<RectTransform> ().anchoredPosition = new Vector3 (canvas.sizeDelta.x * 0.5f + xShift, GetComponent<RectTransform>().anchoredPosition.y);
			LeanTween.moveX (GetComponent<RectTransform> (), 0, time).setEase (LeanTweenType.easeOutSine);

			// The shift is kept so Hide can pan back by the same amount, and clicks are allowed
			// again only once the pan ends.
			cameraShift = 3f * Camera.main.ViewportToWorldPoint (Vector3.one).x;
			// move camera
			LeanTween.moveX(Camera.main.gameObject, cameraShift, time).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>{GetComponent<CanvasGroup>().blocksRaycasts = true;});
		}
		public void Hide()
		{
			// new position
			LeanTween.moveX (GetComponent<RectTransform>(), canvas.sizeDelta.x * 0.5f + xShift, time).setEase(LeanTweenType.easeInSine);
			LeanTween.moveX (Camera.main.gameObject, Camera.main.transform.position.x - cameraShift, time).setEase (LeanTweenType.easeOutSine).setOnComplete (() => { OnHideCompleted(); });
			// Clicks are blocked at once, so no button can fire while the panel slides out.
			GetComponent<CanvasGroup>().blocksRaycasts = false;
		}
		void OnHideCompleted()
		{
			gameObject.SetActive (false);
			gameController.SetState (GameController.GameState.Prepare);
		}

		public void SelectButtonEvent(int itemID)
		{
			// Ball 0 is always free, and a bought ball is only selected, not charged again.
			if (itemID == 0 || PlayerPrefs.GetInt ("ball" + itemID.ToString (), 0) == 1)
			{
				// check it!
				SelectBall (itemID);
				// click clack
				gameController.soundManager.PlaySound (gameController.soundManager.clickSound);
			}
			else
			{
				StoreItem item = ballButtons [itemID].GetComponent<StoreItem> ();
				// With too few diamonds nothing happens, and a purchase unlocks the ball without
				// selecting it.
				if (diamonds >= item.price)
				{
					diamonds -= item.price;
					// update cnt
					diamondsLabel.text = "x" + diamonds.ToString ();
					PlayerPrefs.SetInt ("diamonds", diamonds);
					PlayerPrefs.SetInt ("ball" + itemID.ToString (), 1);
					item.Unlock ();
					// click clack
					gameController.soundManager.PlaySound (gameController.soundManager.clickSound);
				}
			}
		}
		private void SelectBall(int id)
		{
			// find prior and color
			var priorSelectedBall = PlayerPrefs.GetInt ("ball", 0);
			// The stored choice is read before the SetInt below overwrites it, so the old highlight
			// can be cleared. The ids must stay within ballButtons, or indexing throws.
			ballButtons [priorSelectedBall].image.color = defaultColor;
			ballButtons [id].image.color = selectedColor;

			// set it
			PlayerPrefs.SetInt("ball",id);
		}
		/// <summary>
		/// The main menu is shown halfway through the hide slide.
		/// </summary>
		public void BackButtonEvent()
		{
			// change ball
			gameController.ChangeBall ();
			// delayed call show menu
			LeanTween.delayedCall (time / 2, () => { gameController.ShowMainMenu (); });
			// hide
			Hide ();
			// click!
			gameController.soundManager.PlaySound (gameController.soundManager.clickSound);
		}
	}
}
