// Stand-in for the engine's player (not a Unity API): registers the scenes, steps frames of 1/60 s and runs the typed
// commands that play the part of the touch screen, the accelerometer and the Back key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		public static TextWriter Output = Console.Out;
		public static readonly List<Exception> Exceptions = new List<Exception>();
		internal static bool quitRequested;

		public static bool QuitRequested { get { return quitRequested; } }
		public static string SceneName { get { return Engine.loadedLevel; } }

		public static void Print(string line)
		{
			Output.WriteLine(line);
		}

		internal static void ReportException(Exception e)
		{
			Exceptions.Add(e);
			Print("Exception: " + e);
		}

		public static void RegisterScene(string name, Action build)
		{
			Engine.scenes[name] = build;
		}

		/// <summary>Marks an object built by a scene as a prefab: kept out of the scene until instantiated.</summary>
		public static GameObject Prefab(GameObject go)
		{
			go.isPrefab = true;
			return go;
		}

		/// <summary>Loads the named scene at full speed, as the player does at start (objects kept across loads stay).</summary>
		public static void Start(string scene)
		{
			quitRequested = false;
			Input.keys.Clear();
			Input.acceleration = new Vector3(0f, 0f, -1f);
			Engine.Reset();
			Engine.LoadNow(scene);
		}

		public static void Frame()
		{
			Engine.Frame();
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.RoundToInt(seconds / Time.FrameTime);
			for (int i = 0; i < frames && !quitRequested; i++)
				Engine.Frame();
		}

		public static void Back()
		{
			Input.keys.Add(KeyCode.Escape);
			Engine.Frame();
		}

		public static bool Tap(string name)
		{
			bool done = ToolkitBridge.Tap(name) || NGUIBridge.Tap(name);
			if (!done)
				Print("nothing to tap named " + name);
			Engine.Frame();
			return done;
		}

		/// <summary>A drag between two screen points over a few frames.</summary>
		public static void Drag(Vector2 from, Vector2 to)
		{
			const int steps = 6;
			FingerGestures.RaiseDragBegin(from, from);
			Engine.Frame();
			Vector2 prev = from;
			for (int i = 1; i <= steps; i++)
			{
				Vector2 p = from + (to - from) * ((float)i / steps);
				FingerGestures.RaiseDragMove(p, p - prev);
				prev = p;
				Engine.Frame();
			}
			FingerGestures.RaiseDragEnd(to);
			Engine.Frame();
		}

		public static void Swipe(string direction)
		{
			Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
			float d = Screen.height * 0.3f;
			Vector2 delta = direction == "up" ? new Vector2(0, d) : direction == "down" ? new Vector2(0, -d)
				: direction == "left" ? new Vector2(-d, 0) : new Vector2(d, 0);
			Drag(center - delta * 0.5f, center + delta * 0.5f);
		}

		public static IEnumerable<string> Look()
		{
			var lines = new List<string> { "scene " + SceneName };
			lines.AddRange(ToolkitBridge.Look());
			lines.AddRange(NGUIBridge.Look());
			lines.AddRange(ViewAhead());
			return lines;
		}

		/// <summary>In a level: the runner's playing clips and the named objects the camera sees ahead, nearest first.</summary>
		static IEnumerable<string> ViewAhead()
		{
			Camera camera = Camera.main;
			GameObject runner = GameObject.FindGameObjectWithTag("Player");
			if (camera == null || runner == null)
				yield break;
			Animation clips = runner.GetComponent<Animation>();
			yield return "runner at " + runner.transform.position + (clips == null ? "" : ", playing: " + string.Join(", ",
				clips.Cast<AnimationState>().Where(s => clips.IsPlaying(s.name)).Select(s => s.name)));
			var seen = Engine.ActiveComponents<Collider>().Select(c => c.gameObject).Distinct()
				.Where(g => !g.transform.IsChildOf(runner.transform))
				.Select(g => new { g.name, screen = camera.WorldToScreenPoint(g.transform.position), distance = Vector3.Distance(g.transform.position, runner.transform.position) })
				.Where(o => o.screen.z > 0f && o.distance < 60f && o.screen.x >= 0f && o.screen.x <= Screen.width && o.screen.y >= 0f && o.screen.y <= Screen.height)
				.OrderBy(o => o.distance).Take(20);
			foreach (var o in seen)
				yield return string.Format(CultureInfo.InvariantCulture, "ahead {0} at {1:0.0} m, screen ({2:0}, {3:0})", o.name, o.distance, o.screen.x, o.screen.y);
		}

		/// <summary>Runs one typed command; false once the program should end.</summary>
		public static bool Execute(string line)
		{
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				return !quitRequested;
			Func<int, float> num = i => float.Parse(w[i], CultureInfo.InvariantCulture);
			switch (w[0])
			{
				case "look":
					foreach (string l in Look())
						Print(l);
					break;
				case "tap":
					Tap(string.Join(" ", w.Skip(1)));
					break;
				case "swipe":
					Swipe(w[1]);
					break;
				case "drag":
					Drag(new Vector2(num(1), num(2)), new Vector2(num(3), num(4)));
					break;
				case "tilt":
					Input.acceleration = new Vector3(num(1), Input.acceleration.y, Input.acceleration.z);
					Engine.Frame();
					break;
				case "back":
					Back();
					break;
				case "wait":
					Run(num(1));
					break;
				case "quit":
					quitRequested = true;
					break;
				default:
					Print("commands: look, tap NAME, swipe up|down|left|right, drag X1 Y1 X2 Y2, tilt X, back, wait SECONDS, quit");
					break;
			}
			return !quitRequested;
		}

		/// <summary>Loads the first scene and runs commands read from the reader until it ends or the game quits.</summary>
		public static void RunCommands(string firstScene, TextReader input)
		{
			Start(firstScene);
			Run(0.5f);
			string line;
			while (!quitRequested && (line = input.ReadLine()) != null)
			{
				Print("> " + line);
				try
				{
					if (!Execute(line))
						break;
				}
				catch (FormatException)
				{
					Print("bad command: " + line);
				}
				catch (IndexOutOfRangeException)
				{
					Print("bad command: " + line);
				}
			}
		}
	}
}
