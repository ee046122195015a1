// Stand-in for the engine's built-in components (UnityEngine): camera, renderer, collider, rigid
// body, effects, animation and sound. They hold what the game sets and compute what it reads; no
// picture, physics step or sound is made, and a sound that plays is printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Component
	{
		public float fieldOfView = 60f;
		public Rect rect;

		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");

		/// <summary>The view's half width and height at depth 1.</summary>
		Vector2 Half()
		{
			float h = (float)Math.Tan(fieldOfView * Math.PI / 360);
			return new Vector2(h * Screen.width / Screen.height, h);
		}

		/// <summary>p.x and p.y from 0 to 1 across the view, p.z the depth in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector2 half = Half();
			return transform.position + transform.rotation * new Vector3((2 * p.x - 1) * half.x * p.z, (2 * p.y - 1) * half.y * p.z, p.z);
		}

		internal Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector2 half = Half();
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((v.x / v.z / half.x + 1) / 2, (v.y / v.z / half.y + 1) / 2, v.z);
		}
	}

	public class Material : Object
	{
		public Color color = new Color(1f, 1f, 1f);
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(string name = "Default")
		{
			this.name = name;
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public void SetColor(string name, Color value) => colors[name] = value;
	}

	public class Renderer : Component
	{
		Material own;

		/// <summary>Assigning a material gives the renderer its own copy.</summary>
		public Material material { get => own; set => own = new Material(value); }

		public Bounds bounds => transform.Box();

		/// <summary>True while part of the bounds lies in the main camera's view.</summary>
		public bool isVisible
		{
			get
			{
				Bounds b = bounds;
				Vector3[] p = Bounds.Corners(c => Camera.main.WorldToViewportPoint(b.min + Vector3.Scale(c, b.size))).Where(v => v.z > 0).ToArray();
				return p.Length > 0 && p.Min(v => v.x) < 1 && p.Max(v => v.x) > 0 && p.Min(v => v.y) < 1 && p.Max(v => v.y) > 0;
			}
		}
	}

	public class PhysicMaterial : Object { }

	public class Collider : Component
	{
		public PhysicMaterial material;

		public Bounds bounds => transform.Box();
	}

	public enum RigidbodyConstraints { None }

	/// <summary>Forces change the velocity over one fixed step of 0.02 s; nothing else moves it.</summary>
	public class Rigidbody : Component
	{
		public float mass = 1f;
		public Vector3 velocity;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force) => velocity += force * (0.02f / mass);
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public class LensFlare : Component
	{
		public Color color;
	}

	public class ParticleSystem : Component
	{
		public Color startColor;

		public void Play() { }
	}

	public class AnimationState
	{
		public float speed = 1f;
	}

	/// <summary>Remembers the clip played last.</summary>
	public class Animation : Component
	{
		public string clip;
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public void Play(string name) => clip = name;

		public AnimationState this[string name] => states.TryGetValue(name, out AnimationState state) ? state : states[name] = new AnimationState();
	}

	public class AudioSource : Component
	{
		public float pitch = 1f;

		public void Play() => Debug.Log($"sound {gameObject.name} pitch {pitch:0.00}");
	}

	public class Light : Component { }

	public class CanvasGroup : Component
	{
		public bool blocksRaycasts = true;
	}

	public class Sprite : Object { }
}
