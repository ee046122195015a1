// Stand-in for the engine's object model (UnityEngine): objects, game objects, components,
// transforms, coroutines and the player loop that the host runs frame by frame. It is not the
// engine: there is no scene file, no rendering and no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) => o is object && !o.destroyed;

		/// <summary>Takes effect at the end of the frame, or t seconds later.</summary>
		public static void Destroy(Object obj, float t = 0f) => PlayerLoop.destroys.Add((obj, Time.time + t));

		internal virtual void Kill() => destroyed = true;

		public static Object Instantiate(Object original)
		{
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)") { tag = source.tag, activeSelf = source.activeSelf };
			copy.transform.position = source.transform.position;
			foreach (Component c in source.components.Where(c => !(c is Transform)))
			{
				Component clone = (Component)c.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			return copy;
		}

		public static T[] FindObjectsOfType<T>() => PlayerLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
	}

	public enum PrimitiveType { Sphere, Cube }

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			PlayerLoop.objects.Add(this);
			AddComponent<Transform>();
		}

		/// <summary>A unit primitive with a renderer and a box collider.</summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject primitive = new GameObject(type.ToString());
			primitive.AddComponent<Renderer>().material = new Material();
			primitive.AddComponent<Collider>();
			return primitive;
		}

		/// <summary>Adding a RectTransform replaces the plain Transform, as a UI object has.</summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			if (component is Transform t)
			{
				components.Remove(transform);
				transform = t;
			}
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public void SetActive(bool value) => activeSelf = value;

		public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

		/// <summary>Calls the method of that name on each component that has one, private or not.</summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
				PlayerLoop.Send(c, methodName, value);
		}

		internal override void Kill()
		{
			foreach (Transform t in transform.Tree().ToArray())
			{
				t.gameObject.destroyed = true;
				t.gameObject.components.ForEach(c => c.destroyed = true);
				PlayerLoop.objects.Remove(t.gameObject);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public bool enabled = true;

		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => transform.Tree().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

		internal override void Kill()
		{
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		/// <summary>Runs the routine to its first yield now; the player loop resumes it.</summary>
		public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(this, routine);
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// Local position, rotation and scale under a parent; world values follow the parent chain.
	/// </summary>
	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>Setting the parent keeps the world position.</summary>
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 world = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = world;
			}
		}

		public Vector3 position
		{
			get => parent ? parent.TransformPoint(localPosition) : localPosition;
			set => localPosition = parent ? parent.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => parent ? parent.rotation * localRotation : localRotation;
			set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
		}

		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 right => rotation * Vector3.right;

		public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parent ? parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = Quaternion.Inverse(localRotation) * ((parent ? parent.InverseTransformPoint(point) : point) - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}

		internal IEnumerable<Transform> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);

		/// <summary>The world box around the unit cube that this transform places.</summary>
		internal Bounds Box() => Bounds.Around(Bounds.Corners(c => TransformPoint(c - Vector3.one / 2f)));
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		public Vector2 anchoredPosition
		{
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
	}

	/// <summary>
	/// The engine's frame: the host and the tests call RunFrame once per frame.
	/// </summary>
	public static class PlayerLoop
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(Object obj, float time)> destroys = new List<(Object, float)>();
		static List<(MonoBehaviour owner, IEnumerator routine, float time)> routines = new List<(MonoBehaviour, IEnumerator, float)>();

		/// <summary>
		/// Awake, then Start, on the components that are new on active objects; Update and
		/// LateUpdate on all; tweens; the coroutines and destroys that are due; a level load.
		/// </summary>
		public static void RunFrame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			MonoBehaviour[] fresh = Behaviours().Where(b => !b.started).ToArray();
			foreach (MonoBehaviour b in fresh)
				Send(b, "Awake");
			foreach (MonoBehaviour b in fresh)
			{
				b.started = true;
				Send(b, "Start");
			}
			foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
				Send(b, "Update");
			LeanTween.Update();
			foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
				Send(b, "LateUpdate");
			foreach (var r in routines.Where(r => r.time <= Time.time).ToArray())
			{
				routines.Remove(r);
				if (r.owner)
					Resume(r.owner, r.routine);
			}
			foreach (var d in destroys.Where(d => d.time <= Time.time).ToArray())
			{
				destroys.Remove(d);
				d.obj.Kill();
			}
			if (Application.levelToLoad is int level)
			{
				Application.levelToLoad = null;
				foreach (GameObject g in objects.ToArray())
					g.Kill();
				Application.loadedLevel = level;
				Application.levels[level]();
			}
		}

		static MonoBehaviour[] Behaviours() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
		}

		/// <summary>Engine messages are found by name, as they are private.</summary>
		internal static void Send(Component c, string message, params object[] args)
		{
			c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}
}
