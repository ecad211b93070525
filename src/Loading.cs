/*
 * Intermediate scene. With no requested scene it runs first-launch setup, then loads Menu, or
 * Level on low-RAM devices. Otherwise it frees unused assets and memory, then loads the requested
 * scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Loading : MonoBehaviour
{
	public const string SceneName = "Loading";

	void Start()
	{
		if (string.IsNullOrEmpty(LoadingScene.SceneName))
		{
			if(Storage.Version != "1.0.0")
			{
				Storage.UpdateVersionToCurrent();
            }
			Flurry.StartSession();
			Flurry.LogEventWithParameters("Device", new Dictionary<string, string>() {{ "IsLowRAM", Director.IsLowRAM.ToString() }});
			Director.CurrentScene = Director.Scene.Menu;
			Application.LoadLevel(Director.IsLowRAM ? "Level" : "Menu" );
		}
		else
		{
			Resources.UnloadUnusedAssets();
			GC.Collect();
			Application.LoadLevel(LoadingScene.SceneName);
		}
	}
}
