using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Runs the built program (Game.dll next to the tests) as a new process on a prefs file, typed commands on stdin.</summary>
public static class ProgramRun
{
	public static string Run(string prefsPath, string commands)
	{
		var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Game.dll") + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false
		};
		start.Environment["RUNNER_PREFS"] = prefsPath;
		using (Process process = Process.Start(start))
		{
			process.StandardInput.Write(commands.Replace(";", "\n") + "\nquit\n");
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd();
			Assert.True(process.WaitForExit(60000), "the program did not end");
			return output;
		}
	}

	public static string NewPrefs(string contents)
	{
		string path = Path.Combine(Path.GetTempPath(), "runner-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		File.WriteAllText(path, contents);
		return path;
	}
}

/// <summary>The start-up and the main menu.</summary>
public class StartMenuTests
{
	[Fact]
	public void StartUpUpdatesTheVersionStartsTheAnalyticsSessionShowsTheMenuAndAttachesTheAdListener()
	{
		string prefs = ProgramRun.NewPrefs("Version\t0.9\n");
		// Leaving the store starts the ads session, whose events the Loading scene's MmediaAdListener logs.
		string output = ProgramRun.Run(prefs, "look;tap S T O R E;wait 1;back;wait 1");

		Assert.Contains("[analytics] session started", output);
		Assert.Contains("scene Menu", output);
		// One listener for the session, though each scene switch passes through the Loading scene.
		Assert.Single(output.Split('\n'), l => l.StartsWith("MmediaAdListener - OnReceiveAdInterstitial() Fired."));
		Assert.Contains("Version\t1.0.0", File.ReadAllText(prefs));
		File.Delete(prefs);
	}

	[Theory]
	[InlineData("P L A Y", Director.Scene.Level)]
	[InlineData("S T O R E", Director.Scene.Store)]
	[InlineData("O P T I O N S", Director.Scene.Options)]
	public void EachMenuButtonLoadsItsScene(string button, Director.Scene scene)
	{
		StringWriter output = TestGame.Start("Menu");
		string look = TestGame.Look();
		foreach (string caption in new[] { "P L A Y", "S T O R E", "O P T I O N S" })
			Assert.Contains("\"" + caption + "\"", look);

		Assert.True(Host.Tap(button));
		Host.Run(0.2f);
		Assert.Contains("[scene] Loading", output.ToString());
		Assert.Equal(scene.ToString(), Host.SceneName);
		Assert.Equal(scene, Director.CurrentScene);
		TestGame.NoExceptions();
	}

	[Fact]
	public void BackInTheMenuQuits()
	{
		Director.CurrentScene = Director.Scene.Menu;
		TestGame.Start("Menu");
		Assert.False(Host.QuitRequested);
		Host.Back();
		Assert.True(Host.QuitRequested);
	}
}
