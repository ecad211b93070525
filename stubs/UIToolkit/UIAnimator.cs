// Stand-in for the UIToolkit plug-in's animations and easing functions (namespace Easing): a hidden runner moves them on in
// real (unscaled) time, since the menus animate while the game is paused.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class UIAnimator : MonoBehaviour
{
	sealed class Tween
	{
		public UIObject target;
		public string property;
		public float start;
		public float duration;
		public Func<float, float> ease;
		public Action<float> apply;
	}

	static UIAnimator _instance;
	readonly List<Tween> _running = new List<Tween>();

	/// <summary>Starts an animation of one property, replacing one already running on it; apply takes the eased 0..1.</summary>
	internal static void Play(UIObject target, string property, float duration, Func<float, float> ease, Action<float> apply)
	{
		if (_instance == null)
		{
			var go = new GameObject("UIToolkitAnimator");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<UIAnimator>();
		}
		_instance._running.RemoveAll(a => a.target == target && a.property == property);
		if (duration <= 0f)
		{
			apply(1f);
			return;
		}
		apply(ease(0f));
		_instance._running.Add(new Tween
		{
			target = target, property = property, start = Time.realtimeSinceStartup, duration = duration, ease = ease, apply = apply
		});
	}

	void Update()
	{
		foreach (Tween a in _running.ToArray())
		{
			if (a.target.destroyed)
			{
				_running.Remove(a);
				continue;
			}
			float t = Mathf.Clamp01((Time.realtimeSinceStartup - a.start) / a.duration);
			a.apply(t >= 1f ? 1f : a.ease(t));
			if (t >= 1f)
				_running.Remove(a);
		}
	}
}

namespace Easing
{
	public static class Linear
	{
		public static float easeIn(float t)
		{
			return t;
		}

		public static float easeOut(float t)
		{
			return t;
		}

		public static float easeInOut(float t)
		{
			return t;
		}
	}

	public static class Quintic
	{
		public static float easeIn(float t)
		{
			return t * t * t * t * t;
		}

		public static float easeOut(float t)
		{
			t -= 1f;
			return t * t * t * t * t + 1f;
		}

		public static float easeInOut(float t)
		{
			if (t < 0.5f)
				return 16f * t * t * t * t * t;
			t -= 1f;
			return 16f * t * t * t * t * t + 1f;
		}
	}
}
