using UnityEngine;

public static class LoadingScene
{
	public static string SceneName { get; private set; }

	public static void Load(Director.Scene sceneName)
	{
		Director.CurrentScene = sceneName;
        // The scene name is the enum member's name, so each Director.Scene member must match a
        // scene name.
        SceneName = sceneName.ToString();
		Debug.Log("Loading " + SceneName);
		// The Loading scene frees memory, then loads SceneName.
		Application.LoadLevel(Loading.SceneName);
	}
}
