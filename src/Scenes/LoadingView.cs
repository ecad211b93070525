using UnityEngine;

/// <summary>
/// The "Loading" scene: a camera and the Loading object, whose Start checks the version, starts the analytics session and
/// loads the menu (or, after LoadingScene.Load, the scene asked for); and, at the first start, the MmediaAdListener, which
/// stays for the session.
/// </summary>
public static class LoadingView
{
	public static void Build()
	{
		SceneKit.AddCamera();
		SceneKit.Add<Loading>("Loading");
		if (GameObject.Find("MmediaAdListener") == null)
			SceneKit.Add<MmediaAdListener>("MmediaAdListener");
	}
}
