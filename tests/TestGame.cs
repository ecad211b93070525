using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game as the program does: its scenes on the host, with a prefs file of the tests' own.</summary>
public static class TestGame
{
	public static readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "runner-tests-" + Environment.ProcessId, "playerprefs.txt");

	[ModuleInitializer]
	internal static void Init()
	{
		PlayerPrefs.FilePath = PrefsPath;
		Host.Output = TextWriter.Null;
		Program.RegisterScenes();
	}

	/// <summary>Loads a scene afresh (after the given prefs) and lets it settle.</summary>
	public static StringWriter Start(string scene, float seconds = 1f)
	{
		var output = new StringWriter();
		Host.Output = output;
		Host.Exceptions.Clear();
		Host.Start(scene);
		Host.Run(seconds);
		return output;
	}

	public static void NoExceptions()
	{
		Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions.Select(e => e.ToString())));
	}

	public static string Look()
	{
		return string.Join("\n", Host.Look());
	}
}
