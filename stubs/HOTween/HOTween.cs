// Stand-in for the HOTween tweening plug-in (Holoville.HOTween): tweens float, int, Vector3 and Color fields or properties
// of an object by name over scaled time, with an ease, OnStart at the first step and OnComplete at the end; the overwrite
// manager stops an older tween of the same target and property. A hidden runner object steps the tweens every frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	/// <summary>
	/// Only three of HOTween's ease types exist in this stub; HOTween also offers others, such as
	/// EaseInQuad and the elastic and bounce eases.
	/// </summary>
	public enum EaseType
	{
		Linear,
		EaseOutQuad,
		EaseInOutQuad
	}

	public static class HOTween
	{
		private static readonly List<Tweener> _tweens = new List<Tweener>();
		private static HOTweenRunner _runner;
		private static bool _overwrite;

		/// <summary>
		/// The three options are ignored in this stub, while HOTween's Init uses them to set up its
		/// runner instance.
		/// </summary>
		public static void Init(bool permanentInstance, bool renameInstance, bool autoKillOnEnd)
		{
		}

		public static void EnableOverwriteManager()
		{
			_overwrite = true;
		}

		public static Tweener To(object target, float duration, string property, object endValue)
		{
			return To(target, duration, new TweenParms().Prop(property, endValue));
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			if (_runner == null)
			{
				// A new runner means the old one went with the scene objects: its tweens go too.
				_tweens.Clear();
				var go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<HOTweenRunner>();
			}
			var tweener = new Tweener(target, duration, parms);
			_tweens.Add(tweener);
			return tweener;
		}

		public static void Kill(object target)
		{
			_tweens.RemoveAll(t => ReferenceEquals(t.Target, target));
		}

		internal static void Step(float deltaTime)
		{
			foreach (Tweener t in _tweens.ToArray())
			{
				if (!_tweens.Contains(t))
					continue;
				var unityObject = t.Target as UnityEngine.Object;
				if (!ReferenceEquals(unityObject, null) && unityObject == null)
				{
					_tweens.Remove(t);
					continue;
				}
				if (!t.Started)
				{
					t.Begin();
					if (_overwrite)
						Overwrite(t);
					if (t.Parms.StartCallback != null)
						t.Parms.StartCallback();
					if (!_tweens.Contains(t))
						continue;
				}
				if (t.Advance(deltaTime))
				{
					_tweens.Remove(t);
					if (t.Parms.CompleteCallback != null)
						t.Parms.CompleteCallback();
				}
			}
		}

		/// <summary>Takes the properties of a starting tween away from older tweens of the same target.</summary>
		private static void Overwrite(Tweener newer)
		{
			foreach (Tweener older in _tweens.ToArray())
			{
				if (older == newer || !older.Started || !ReferenceEquals(older.Target, newer.Target))
					continue;
				older.Props.RemoveAll(p => newer.Props.Exists(n => n.Name == p.Name));
				if (older.Props.Count == 0)
					_tweens.Remove(older);
			}
		}
	}

	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> Props = new List<KeyValuePair<string, object>>();
		internal EaseType EaseType = EaseType.EaseOutQuad;
		internal TweenDelegate.TweenCallback StartCallback;
		internal TweenDelegate.TweenCallback CompleteCallback;

		public TweenParms Prop(string propName, object endValue)
		{
			Props.Add(new KeyValuePair<string, object>(propName, endValue));
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			EaseType = easeType;
			return this;
		}

		public TweenParms OnStart(TweenDelegate.TweenCallback callback)
		{
			StartCallback = callback;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback callback)
		{
			CompleteCallback = callback;
			return this;
		}
	}

	public class Tweener
	{
		internal sealed class TweenedMember
		{
			public string Name;
			public FieldInfo Field;
			public PropertyInfo Property;
			public object From;
			public object To;

			public Type Type
			{
				get { return Field != null ? Field.FieldType : Property.PropertyType; }
			}

			public void Set(object target, object value)
			{
				if (Field != null)
					Field.SetValue(target, value);
				else
					Property.SetValue(target, value, null);
			}

			public object Get(object target)
			{
				return Field != null ? Field.GetValue(target) : Property.GetValue(target, null);
			}
		}

		private float _elapsed;

		internal readonly object Target;
		internal readonly TweenParms Parms;
		internal readonly List<TweenedMember> Props = new List<TweenedMember>();
		internal bool Started;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			Target = target;
			this.duration = duration;
			Parms = parms;
		}

		public float duration { get; private set; }

		/// <summary>First step: finds the members by name (public or not) and takes their values as the start.</summary>
		internal void Begin()
		{
			Started = true;
			foreach (KeyValuePair<string, object> prop in Parms.Props)
			{
				TweenedMember member = FindMember(Target.GetType(), prop.Key);
				if (member == null)
					continue;
				Type type = member.Type;
				// A member of any type other than float, int, Vector3 or Color is skipped here and
				// never changes, unlike HOTween, which can also tween types such as Vector2 and
				// Quaternion.
				if (type == typeof(float))
					member.To = Convert.ToSingle(prop.Value);
				else if (type == typeof(int))
					member.To = Convert.ToInt32(prop.Value);
				else if (type == typeof(Vector3) || type == typeof(Color))
					member.To = prop.Value;
				else
					continue;
				member.From = member.Get(Target);
				Props.Add(member);
			}
		}

		/// <summary>Moves the tween on; true when it has reached its end.</summary>
		internal bool Advance(float deltaTime)
		{
			_elapsed += deltaTime;
			float p = duration > 0f ? Mathf.Clamp01(_elapsed / duration) : 1f;
			float k = Ease(Parms.EaseType, p);
			foreach (TweenedMember m in Props)
				m.Set(Target, Lerp(m.From, m.To, k));
			return p >= 1f;
		}

		private static float Ease(EaseType ease, float p)
		{
			switch (ease)
			{
				case EaseType.Linear:
					return p;
				case EaseType.EaseInOutQuad:
					return p < 0.5f ? 2f * p * p : -1f + (4f - 2f * p) * p;
				default:
					return -p * (p - 2f);
			}
		}

		private static object Lerp(object from, object to, float k)
		{
			if (from is float)
				return (float)from + ((float)to - (float)from) * k;
			if (from is int)
				return (int)Math.Round((int)from + ((int)to - (int)from) * k);
			if (from is Vector3)
			{
				Vector3 a = (Vector3)from;
				return a + ((Vector3)to - a) * k;
			}
			Color c = (Color)from;
			Color d = (Color)to;
			return new Color(c.r + (d.r - c.r) * k, c.g + (d.g - c.g) * k, c.b + (d.b - c.b) * k, c.a + (d.a - c.a) * k);
		}

		private static TweenedMember FindMember(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, flags);
				if (field != null)
					return new TweenedMember { Name = name, Field = field };
				PropertyInfo property = t.GetProperty(name, flags);
				if (property != null && property.CanRead && property.CanWrite)
					return new TweenedMember { Name = name, Property = property };
			}
			return null;
		}
	}

	/// <summary>The hidden runner: steps every tween once a frame with the scaled frame time.</summary>
	internal sealed class HOTweenRunner : MonoBehaviour
	{
		private void Update()
		{
			HOTween.Step(Time.deltaTime);
		}
	}
}

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}
