// Replacement for the LeanTween tween library: the calls that the game makes, along the real easing
// curves, advanced by the player loop each frame. Tweens of destroyed objects are dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeInSine, easeOutSine }

public class LTDescr
{
	internal UnityEngine.Object owner;
	internal float time, passed;
	/// <summary>Reads the start value on the tween's first frame and gives the step to the eased value.</summary>
	internal Func<Action<float>> begin;
	Action<float> step;
	LeanTweenType ease;
	Action onComplete;

	public LTDescr setEase(LeanTweenType ease)
	{
		this.ease = ease;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	/// <summary>True once the tween has ended.</summary>
	internal bool Advance(float deltaTime)
	{
		step = step ?? begin();
		passed += deltaTime;
		float t = Math.Min(passed / time, 1f);
		step(ease == LeanTweenType.easeInSine ? 1f - (float)Math.Cos(t * Math.PI / 2) : ease == LeanTweenType.easeOutSine ? (float)Math.Sin(t * Math.PI / 2) : t);
		if (t < 1f)
			return false;
		onComplete?.Invoke();
		return true;
	}
}

public static class LeanTween
{
	static List<LTDescr> tweens = new List<LTDescr>();

	static LTDescr Tween(UnityEngine.Object owner, float time, Func<Action<float>> begin)
	{
		LTDescr tween = new LTDescr { owner = owner, time = time, begin = begin };
		tweens.Add(tween);
		return tween;
	}

	static Func<Action<float>> Line(Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> target) => () =>
	{
		Vector3 from = get(), to = target(from);
		return t => set(from + (to - from) * t);
	};

	public static LTDescr move(GameObject go, Vector3 to, float time) => Tween(go, time, Line(() => go.transform.position, p => go.transform.position = p, p => to));
	public static LTDescr moveX(GameObject go, float to, float time) => Tween(go, time, Line(() => go.transform.position, p => go.transform.position = p, p => new Vector3(to, p.y, p.z)));
	public static LTDescr moveX(RectTransform rt, float to, float time) => Tween(rt, time, Line(() => rt.anchoredPosition, p => rt.anchoredPosition = p, p => new Vector3(to, p.y)));
	public static LTDescr moveY(RectTransform rt, float to, float time) => Tween(rt, time, Line(() => rt.anchoredPosition, p => rt.anchoredPosition = p, p => new Vector3(p.x, to)));
	public static LTDescr scale(RectTransform rt, Vector3 to, float time) => Tween(rt, time, Line(() => rt.localScale, s => rt.localScale = s, s => to));

	/// <summary>Tweens the alpha of the renderer's material colour.</summary>
	public static LTDescr alpha(GameObject go, float to, float time)
	{
		Material material = go.GetComponent<Renderer>().material;
		return Tween(go, time, Line(() => new Vector3(material.color.a, 0f), a => material.color.a = a.x, a => new Vector3(to, 0f)));
	}

	public static LTDescr delayedCall(float delay, Action callback) => Tween(null, delay, () => t => { }).setOnComplete(callback);

	internal static void Update()
	{
		foreach (LTDescr tween in tweens.ToArray())
			if (tween.owner is object && !tween.owner || tween.Advance(Time.deltaTime))
				tweens.Remove(tween);
	}
}
