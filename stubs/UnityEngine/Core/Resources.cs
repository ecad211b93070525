// Stand-in for the engine's Resources and PlayerPrefs (UnityEngine): registered prefabs, and preferences kept in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		/// <summary>Host side: makes a prefab loadable by name; it survives scene loads.</summary>
		public static void Register(string name, Object prefab)
		{
			GameObject go = prefab as GameObject;
			if (go != null)
			{
				go.isPrefab = true;
				go.keepOnLoad = true;
			}
			registered[name] = prefab;
		}

		public static Object Load(string name)
		{
			Object o;
			return registered.TryGetValue(name, out o) ? o : null;
		}

		/// <summary>
		/// Empty here; Unity unloads unreferenced assets and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;

		/// <summary>The file the preferences live in: the RUNNER_PREFS setting, else a file under the user's home.</summary>
		public static string FilePath
		{
			get { return _path ?? (_path = Environment.GetEnvironmentVariable("RUNNER_PREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".endless-runner", "playerprefs.txt")); }
			set { _path = value; _values = null; }
		}
		static string _path;

		static Dictionary<string, string> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
								_values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
						}
				}
				return _values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			// Writes the file on every set; Unity keeps changes in memory until Save or quit.
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + kv.Value.Replace("\n", "\\n")));
		}

		/// <summary>
		/// Values are untyped, so GetFloat or GetString reads a key set by SetInt; Unity then
		/// returns the default.
		/// </summary>
		static string Get(string key)
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : null;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			int v;
			return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key, float defaultValue)
		{
			float v;
			return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static string GetString(string key, string defaultValue) { return Get(key) ?? defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}
	}
}
