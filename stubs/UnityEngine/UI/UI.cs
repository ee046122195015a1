// Stand-in for the engine's UI components (UnityEngine.UI): they hold what the game sets; nothing
// is drawn.
using System;

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;

		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Image : Component
	{
		float fill = 1f;
		public Sprite sprite;
		public Color color = new Color(1f, 1f, 1f);

		/// <summary>Kept within 0..1.</summary>
		public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
	}

	public class Button : Component
	{
		public Image image => GetComponent<Image>();
	}

	public class Toggle : Component
	{
		public bool isOn;
	}
}
