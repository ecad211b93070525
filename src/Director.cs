/*
 * Tracks the current scene and raises SceneChanged whenever CurrentScene is assigned, passing the
 * new scene first and then the previous one.
 */
using System;
using UnityEngine;

public static class Director
{
	public enum Scene
	{
		Menu,
		Level,
		Store,
		Options
	}

	#region Properties

	public static event Action<Scene,Scene> SceneChanged;

	private static void OnSceneChanged()
	{
		if (SceneChanged != null)
		{
			SceneChanged(_currentScene,PrevScene);
		}
	}

	private static Scene _currentScene;
	public static Scene CurrentScene
	{
		get{ return _currentScene; }
		set {
			// PrevScene is taken before the overwrite; assigning the same scene still fires the
			// event.
			PrevScene = _currentScene;
			_currentScene = value;
			OnSceneChanged();
		}
	}

	public static Scene PrevScene { get; private set; }

	public static bool IsLowRAM
	{
		get { return false; }//Unsupported
	}

	#endregion

}
