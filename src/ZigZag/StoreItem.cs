using UnityEngine;

namespace ZigZag
{
	public class StoreItem : MonoBehaviour
	{
		public int price;
		// Covers the ball until it is bought.
		public GameObject lockOverlay;

		public void Unlock()
		{
			lockOverlay.SetActive (false);
		}
	}
}
