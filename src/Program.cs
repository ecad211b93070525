using System;
using UnityEngine;

/// <summary>
/// The program's start: registers the scenes with the engine's host, loads "Loading" and plays the typed commands read
/// from standard input (see README.md).
/// </summary>
public static class Program
{
	public static void RegisterScenes()
	{
		Host.RegisterScene(Loading.SceneName, LoadingView.Build);
		Host.RegisterScene(MainMenu.SceneName, MenuView.Build);
		Host.RegisterScene(Game.SceneName, LevelView.Build);
		Host.RegisterScene(Store.SceneName, StoreView.Build);
		Host.RegisterScene(Options.SceneName, OptionsView.Build);
		SceneKit.RegisterResources();
	}

	public static void Main(string[] args)
	{
		RegisterScenes();
		Host.RunCommands(Loading.SceneName, Console.In);
	}
}
