// Stand-in for the iTween tweening plug-in: each tween is an iTween component added to the object it moves, advanced in its
// Update (scaled time, or real time with "ignoretimescale") and removed at its end, when "oncomplete" is sent to the object.
// MoveTo (position | x/y/z | path, time | speed, islocal, easetype, orienttopath), RotateBy (turns), ShakePosition and the
// camera fade (a GameObject with a GUITexture whose colour's alpha is the fade amount); a newer tween of a kind replaces the
// older one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeOutExpo
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	private const string Move = "MoveTo";
	private const string Rotate = "RotateBy";
	private const string Shake = "ShakePosition";
	private const string Fade = "CameraFadeTo";

	private static GameObject _fadeHost;
	private static GameObject _cameraFade;

	private string _kind;
	private Hashtable _args;
	private bool _started;
	private bool _stopped;
	private bool _reverse;
	private float _time;
	private float _elapsed;
	private bool _realTime;
	private bool _local;
	private bool _orient;
	private EaseType _ease;
	private LoopType _loop;
	private string _onComplete;

	private Vector3[] _points;
	private float[] _distances;
	private Quaternion _fromRotation;
	private Vector3 _turns;
	private Vector3 _amount;
	private Vector3 _offset;
	private Vector3 _written;
	private float _fadeFrom;
	private float _fadeTo;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
		// An odd last argument is dropped and a repeated key keeps its last value in this stub,
		// whereas iTween's Hash logs an error and gives null for an odd count and throws on a
		// repeated key.
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>Names the object (the camera) whose iTween component runs the camera fade.</summary>
	public static void Init(GameObject target)
	{
		_fadeHost = target;
	}

	public static Texture2D CameraTexture(Color color)
	{
		// The colour argument is ignored in this stub, which gives a blank 1x1 texture, whereas
		// iTween fills the texture with that colour.
		return new Texture2D(1, 1);
	}

	public static GameObject CameraFadeAdd()
	{
		// A second call gives the existing fade object in this stub, whereas iTween gives null.
		if (_cameraFade != null)
			return _cameraFade;
		_cameraFade = new GameObject("iTween Camera Fade");
		var overlay = _cameraFade.AddComponent<GUITexture>();
		overlay.texture = CameraTexture(Color.black);
		overlay.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		return _cameraFade;
	}

	public static void CameraFadeTo(Hashtable args)
	{
		GameObject host = _fadeHost != null ? _fadeHost : _cameraFade;
		// Without a fade object this stub returns silently, whereas iTween logs an error.
		if (_cameraFade == null || host == null)
			return;
		Launch(host, Fade, args);
	}

	public static void CameraFadeTo(float amount, float time)
	{
		CameraFadeTo(Hash("amount", amount, "time", time));
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Shake, Hash("amount", amount, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Move, args);
	}

	public static void RotateBy(GameObject target, Hashtable args)
	{
		Launch(target, Rotate, args);
	}

	public static void Stop(GameObject target)
	{
		Stop(target, string.Empty);
	}

	/// <summary>Stops the object's tweens whose kind starts with type (e.g. "ShakePosition", "move").</summary>
	public static void Stop(GameObject target, string type)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween._kind != null && tween._kind.StartsWith(type, StringComparison.OrdinalIgnoreCase))
				tween.Halt();
		}
	}

	private static void Launch(GameObject target, string kind, Hashtable args)
	{
		Stop(target, kind);
		var tween = target.AddComponent<iTween>();
		tween._kind = kind;
		tween._args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		tween._time = tween.Float("time", 1f);
		tween._realTime = tween.Bool("ignoretimescale");
		tween._local = tween.Bool("islocal");
		tween._orient = tween.Bool("orienttopath");
		tween._ease = tween._args.ContainsKey("easetype") ? (EaseType)tween._args["easetype"] : EaseType.easeOutExpo;
		tween._loop = tween._args.ContainsKey("looptype") ? (LoopType)tween._args["looptype"] : LoopType.none;
		// This stub does not read keys such as delay and oncompletetarget, so it starts at once
		// and sends oncomplete to the tweened object, whereas iTween waits out a delay and sends
		// oncomplete to oncompletetarget when one is given.
		tween._onComplete = tween._args["oncomplete"] as string;
	}

	private float Float(string key, float defaultValue)
	{
		return _args.ContainsKey(key) ? Convert.ToSingle(_args[key]) : defaultValue;
	}

	private bool Bool(string key)
	{
		return _args.ContainsKey(key) && Convert.ToBoolean(_args[key]);
	}

	private void Update()
	{
		if (_stopped)
			return;
		if (_kind == null)
		{
			// A copy made by Instantiate carries no tween.
			Halt();
			return;
		}
		if (!_started)
		{
			_started = true;
			Begin();
		}
		_elapsed += _realTime ? Time.unscaledDeltaTime : Time.deltaTime;
		float p = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
		Apply(_reverse ? 1f - p : p);
		if (p < 1f)
			return;
		if (_loop != LoopType.none)
		{
			_elapsed = _time > 0f ? _elapsed - _time : 0f;
			if (_loop == LoopType.pingPong)
				_reverse = !_reverse;
			return;
		}
		Halt();
		if (_onComplete != null)
			gameObject.SendMessage(_onComplete);
	}

	/// <summary>First step: takes the start values from the object as it is now.</summary>
	private void Begin()
	{
		switch (_kind)
		{
			case Move:
				Vector3 from = _local ? transform.localPosition : transform.position;
				var points = new List<Vector3> { from };
				if (_args.ContainsKey("path"))
				{
					var path = (Vector3[])_args["path"];
					for (int i = 0; i < path.Length; i++)
					{
						if (i > 0 || path[i] != from)
							points.Add(path[i]);
					}
				}
				else
				{
					Vector3 to = _args.ContainsKey("position") ? (Vector3)_args["position"] : from;
					to = new Vector3(Float("x", to.x), Float("y", to.y), Float("z", to.z));
					points.Add(to);
				}
				// This stub moves along straight segments between the path's points, whereas
				// iTween moves along a curve through them.
				_points = points.ToArray();
				_distances = new float[_points.Length];
				for (int i = 1; i < _points.Length; i++)
					_distances[i] = _distances[i - 1] + Vector3.Distance(_points[i - 1], _points[i]);
				if (_args.ContainsKey("speed"))
					_time = _distances[_distances.Length - 1] / Float("speed", 1f);
				break;
			case Rotate:
				_fromRotation = transform.localRotation;
				_turns = new Vector3(Float("x", 0f), Float("y", 0f), Float("z", 0f));
				break;
			case Shake:
				_amount = (Vector3)_args["amount"];
				_offset = Vector3.zero;
				break;
			case Fade:
				_fadeFrom = _cameraFade != null ? _cameraFade.guiTexture.color.a : 0f;
				_fadeTo = Float("amount", 0f);
				break;
		}
	}

	private void Apply(float p)
	{
		float k = _ease == EaseType.linear || p >= 1f ? p : 1f - (float)Math.Pow(2f, -10f * p);
		switch (_kind)
		{
			case Move:
				Vector3 direction;
				Vector3 position = PointAt(k * _distances[_distances.Length - 1], out direction);
				if (_local)
					transform.localPosition = position;
				else
					transform.position = position;
				if (_orient && direction.sqrMagnitude > 0f)
				{
					if (_local)
						transform.localRotation = Quaternion.LookRotation(direction);
					else
						transform.rotation = Quaternion.LookRotation(direction);
				}
				break;
			case Rotate:
				transform.localRotation = _fromRotation * Quaternion.Euler(_turns * (360f * k));
				break;
			case Shake:
				RemoveShake();
				float left = 1f - p;
				_offset = new Vector3(UnityEngine.Random.Range(-_amount.x, _amount.x) * left,
					UnityEngine.Random.Range(-_amount.y, _amount.y) * left, UnityEngine.Random.Range(-_amount.z, _amount.z) * left);
				transform.position += _offset;
				_written = transform.position;
				break;
			case Fade:
				if (_cameraFade != null)
				{
					Color c = _cameraFade.guiTexture.color;
					_cameraFade.guiTexture.color = new Color(c.r, c.g, c.b, _fadeFrom + (_fadeTo - _fadeFrom) * k);
				}
				break;
		}
	}

	/// <summary>The point at that distance along the path, and the direction of its segment.</summary>
	private Vector3 PointAt(float distance, out Vector3 direction)
	{
		int last = _points.Length - 1;
		for (int i = 1; i <= last; i++)
		{
			if (distance > _distances[i] && i < last)
				continue;
			direction = _points[i] - _points[i - 1];
			float length = _distances[i] - _distances[i - 1];
			float t = length > 0f ? Mathf.Clamp01((distance - _distances[i - 1]) / length) : 1f;
			return _points[i - 1] + direction * t;
		}
		direction = Vector3.zero;
		return _points[last];
	}

	/// <summary>Takes the last shake offset off again, unless something else has placed the object since.</summary>
	private void RemoveShake()
	{
		if (_kind == Shake && _offset != Vector3.zero && transform.position == _written)
			transform.position -= _offset;
		_offset = Vector3.zero;
	}

	private void Halt()
	{
		if (_stopped)
			return;
		_stopped = true;
		if (_started)
			RemoveShake();
		Destroy(this);
	}
}
