// Stand-in for the engine's legacy Animation system (UnityEngine): Animation, AnimationState, AnimationClip, AnimationEvent,
// AnimationCurve, Keyframe and WrapMode. States advance with scaled time; events are sent with SendMessage; curves set members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	/// <summary>Keys with linear interpolation, clamped outside the first and last key.</summary>
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys.OrderBy(k => k.time).ToArray();
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public int length
		{
			get { return keys.Length; }
		}

		/// <summary>
		/// Interpolates in a straight line between neighbouring keys, and Keyframe here has no
		/// tangents. Unity's AnimationCurve follows each key's tangents instead, so values between
		/// keys can differ from the engine's.
		/// </summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					float span = b.time - a.time;
					return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
				}
			return keys[keys.Length - 1].value;
		}
	}

	public class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
		public string stringParameter { get; set; }
	}

	public class AnimationClip : Object
	{
		internal sealed class Binding
		{
			public string path;
			public Type type;
			public string property;
			public AnimationCurve curve;
		}

		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		internal readonly List<Binding> curves = new List<Binding>();

		public AnimationClip()
		{
		}

		/// <summary>Builder: a clip of the given name and length in seconds.</summary>
		public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default)
		{
			this.name = name;
			this.length = length;
			this.wrapMode = wrapMode;
		}

		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		public void AddEvent(AnimationEvent evt)
		{
			events.Add(evt);
		}

		/// <summary>
		/// Animates a float member of the component of the given type on the object at relativePath ("" = the animated
		/// object): "Field" or "Property", or "member.x" for a float field of a struct member (Vector3, Vector2, Color).
		/// The clip's length grows to the curve's last key.
		/// </summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			curves.RemoveAll(b => b.path == (relativePath ?? "") && b.type == type && b.property == propertyName);
			if (curve == null)
				return;
			curves.Add(new Binding { path = relativePath ?? "", type = type, property = propertyName, curve = curve });
			if (curve.keys.Length > 0)
				length = Math.Max(length, curve.keys[curve.keys.Length - 1].time);
		}

		internal AnimationClip Copy(string newName)
		{
			var copy = new AnimationClip(newName, length, wrapMode);
			copy.events.AddRange(events);
			copy.curves.AddRange(curves);
			return copy;
		}
	}

	public class AnimationState
	{
		internal WrapMode ownWrapMode;
		internal bool playing;
		internal bool fresh;
		internal bool backward;
		internal bool held;
		internal float localTime;
		internal int serial;
		float _time;
		readonly List<Transform> _mixing = new List<Transform>();

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
			speed = 1f;
		}

		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float speed { get; set; }
		public int layer { get; set; }
		public float weight { get; set; }
		public float length { get { return clip.length; } }

		public WrapMode wrapMode
		{
			get { return ownWrapMode != WrapMode.Default ? ownWrapMode : clip.wrapMode; }
			set { ownWrapMode = value; }
		}

		public float time
		{
			get { return _time; }
			set
			{
				_time = value;
				held = false;
				backward = false;
				localTime = length <= 0f ? 0f : (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong ? value % length : Math.Min(value, length));
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? _time / length : 0f; }
			set { time = value * length; }
		}

		/// <summary>True while the state plays; false pauses it where it is.</summary>
		public bool enabled
		{
			get { return playing; }
			set
			{
				if (value == playing)
					return;
				playing = value;
				weight = value ? 1f : 0f;
				serial++;
			}
		}

		public void AddMixingTransform(Transform mix)
		{
			// The transform is only kept, and copied with the state, and sampling still drives the
			// whole clip. Unity limits a state with mixing transforms to those transforms and
			// their children.
			_mixing.Add(mix);
		}

		internal void Start()
		{
			time = 0f;
			fresh = true;
			enabled = true;
		}

		internal void Halt()
		{
			enabled = false;
			fresh = false;
			time = 0f;
		}

		internal void Advance(float delta)
		{
			_time += delta;
		}

		internal float SampleTime
		{
			get { return held ? length : backward ? length - localTime : localTime; }
		}

		internal AnimationState Copy(Func<Object, Object> remap)
		{
			var copy = new AnimationState(name, clip);
			copy.speed = speed;
			copy.layer = layer;
			copy.ownWrapMode = ownWrapMode;
			copy._mixing.AddRange(_mixing.Select(t => (Transform)remap(t)));
			return copy;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		/// <summary>The default clip: played by Play() (else the first state) and, with playAutomatically, when the object first
		/// runs unless a script played or stopped something before.</summary>
		public AnimationClip clip;
		public bool playAutomatically = true;

		readonly List<AnimationState> _states = new List<AnimationState>();
		readonly List<AnimationState> _queue = new List<AnimationState>();
		bool _begun;
		bool _touched;

		static readonly Dictionary<string, MemberInfo> members = new Dictionary<string, MemberInfo>();

		public AnimationState this[string name]
		{
			get { return _states.FirstOrDefault(s => s.name == name); }
		}

		public bool isPlaying
		{
			get { return _states.Any(s => s.playing); }
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		/// <summary>Adds a state named newName for the clip; a different name gets a renamed copy of the clip.</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationClip c = clip.name == newName ? clip : clip.Copy(newName);
			AnimationState s = this[newName];
			if (s != null)
				s.clip = c;
			else
				_states.Add(new AnimationState(newName, c));
		}

		public bool Play()
		{
			AnimationState s = DefaultState();
			return s != null && Play(s.name);
		}

		/// <summary>Plays the state (from the start unless it already plays) and stops the others on its layer.</summary>
		public bool Play(string name)
		{
			_touched = true;
			AnimationState s = this[name];
			if (s == null)
				return false;
			StopLayer(s.layer, s);
			if (!s.playing)
				s.Start();
			return true;
		}

		public void CrossFade(string name)
		{
			// Switches to the state at once with no fade. Unity's CrossFade blends the weights
			// from the old states to the new one over a fade time, 0.3 seconds by default.
			Play(name);
		}

		/// <summary>Starts the state when nothing else plays on its layer.</summary>
		public AnimationState PlayQueued(string name)
		{
			_touched = true;
			AnimationState s = this[name];
			if (s == null)
				return null;
			if (_states.Any(x => x.playing && x.layer == s.layer))
				_queue.Add(s);
			else
				s.Start();
			return s;
		}

		public void Stop()
		{
			_touched = true;
			_queue.Clear();
			foreach (AnimationState s in _states)
				s.Halt();
		}

		public void Stop(string name)
		{
			_touched = true;
			AnimationState s = this[name];
			if (s == null)
				return;
			_queue.Remove(s);
			s.Halt();
		}

		/// <summary>Applies the curves of the playing states at their current time.</summary>
		public void Sample()
		{
			foreach (AnimationState s in _states.Where(x => x.playing).OrderBy(x => x.layer).ToArray())
				ApplyCurves(s, s.SampleTime);
		}

		public IEnumerator GetEnumerator()
		{
			return _states.ToArray().GetEnumerator();
		}

		AnimationState DefaultState()
		{
			if (clip == null)
				return _states.FirstOrDefault();
			AnimationState s = _states.FirstOrDefault(x => x.clip == clip) ?? this[clip.name];
			if (s == null)
			{
				AddClip(clip, clip.name);
				s = this[clip.name];
			}
			return s;
		}

		void StopLayer(int layer, AnimationState except)
		{
			_queue.RemoveAll(q => q.layer == layer);
			foreach (AnimationState s in _states)
				if (s != except && s.layer == layer && s.playing)
					s.Halt();
		}

		protected internal override void OnEngineUpdate()
		{
			if (!_begun)
			{
				_begun = true;
				if (playAutomatically && !_touched && clip != null)
					Play();
			}
			float delta = Time.deltaTime;
			foreach (AnimationState s in _states.Where(x => x.playing).OrderBy(x => x.layer).ToArray())
				if (s.playing)
					Step(s, delta * s.speed);
			for (int i = 0; i < _queue.Count; i++)
			{
				AnimationState q = _queue[i];
				if (_states.Any(x => x.playing && x.layer == q.layer))
					continue;
				_queue.RemoveAt(i);
				q.Start();
				Step(q, 0f);
				i = -1;
			}
			// Each playing state writes its curve values outright, higher layers last, so the last
			// one written wins. Unity mixes the states' values by their weights instead.
			foreach (AnimationState s in _states.Where(x => x.playing).OrderBy(x => x.layer).ToArray())
				ApplyCurves(s, s.SampleTime);
		}

		/// <summary>Moves the state on by delta seconds of clip time, firing the events passed and handling the wrap mode.</summary>
		void Step(AnimationState s, float delta)
		{
			float length = s.length;
			int serial = s.serial;
			bool inclusive = s.fresh;
			s.fresh = false;
			s.Advance(delta);
			if (s.held)
				return;
			float t = s.localTime;
			for (int guard = 0; guard < 10000; guard++)
			{
				float end = t + delta;
				if (end < length)
				{
					Fire(s, t, end, inclusive);
					if (s.serial == serial)
						s.localTime = end;
					return;
				}
				Fire(s, t, length, inclusive);
				if (s.serial != serial)
					return;
				delta = end - length;
				WrapMode mode = s.wrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
				{
					if (length <= 0f)
						return;
					if (mode == WrapMode.PingPong)
						s.backward = !s.backward;
					t = 0f;
					s.localTime = 0f;
					inclusive = true;
					continue;
				}
				if (mode == WrapMode.ClampForever)
				{
					s.localTime = length;
					s.held = true;
					return;
				}
				ApplyCurves(s, length);
				s.Halt();
				return;
			}
		}

		void Fire(AnimationState s, float from, float to, bool inclusive)
		{
			// Backwards (PingPong) the turning points belong to the forward halves, which fire them.
			float low = s.backward ? s.length - to : from, high = s.backward ? s.length - from : to;
			int serial = s.serial;
			foreach (AnimationEvent e in s.clip.events.OrderBy(x => x.time).ToArray())
			{
				bool skip = s.backward ? e.time < low || e.time >= high || (e.time == low && low <= 0f)
					: e.time < low || e.time > high || (e.time == low && !inclusive);
				if (skip)
					continue;
				try
				{
					gameObject.SendMessage(e.functionName, e.stringParameter);
				}
				catch (Exception ex)
				{
					Host.ReportException(ex is TargetInvocationException ? ex.InnerException : ex);
				}
				if (s.serial != serial || destroyed)
					return;
			}
		}

		void ApplyCurves(AnimationState s, float time)
		{
			foreach (AnimationClip.Binding b in s.clip.curves.ToArray())
			{
				Transform t = b.path == "" ? transform : transform.Find(b.path);
				Component target = t != null ? t.GetComponent(b.type) : null;
				if (target != null)
					SetMember(target, b.property, b.curve.Evaluate(time));
			}
		}

		static void SetMember(object target, string path, float value)
		{
			string[] parts = path.Split('.');
			MemberInfo m = Member(target.GetType(), parts[0]);
			if (m == null)
				return;
			if (parts.Length == 1)
			{
				SetValue(m, target, value);
				return;
			}
			object inner = m is FieldInfo ? ((FieldInfo)m).GetValue(target) : ((PropertyInfo)m).GetValue(target);
			MemberInfo f = Member(inner.GetType(), parts[1]);
			if (f == null)
				return;
			SetValue(f, inner, value);
			if (m is FieldInfo)
				((FieldInfo)m).SetValue(target, inner);
			else
				((PropertyInfo)m).SetValue(target, inner);
		}

		static void SetValue(MemberInfo m, object target, float value)
		{
			Type type = m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
			object v = type == typeof(float) ? value : Convert.ChangeType(value, type);
			if (m is FieldInfo)
				((FieldInfo)m).SetValue(target, v);
			else
				((PropertyInfo)m).SetValue(target, v);
		}

		static MemberInfo Member(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MemberInfo m;
			if (members.TryGetValue(key, out m))
				return m;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = (MemberInfo)t.GetField(name, flags | BindingFlags.DeclaredOnly) ?? t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
			members[key] = m;
			return m;
		}

		protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
		{
			base.CopyFrom(source, remap);
			Animation a = (Animation)source;
			clip = a.clip;
			playAutomatically = a.playAutomatically;
			foreach (AnimationState s in a._states)
				_states.Add(s.Copy(remap));
		}
	}
}
