using UnityEngine;

/// <summary>
/// A host for coroutines that must outlive scene loads (the ad code is static and has no
/// MonoBehaviour of its own). Made on first use and kept with DontDestroyOnLoad.
/// </summary>
public class Immortal : MonoBehaviour
{
	private static Immortal _instance;

	public static Immortal Instance
	{
		get
		{
			if (_instance == null)
			{
				var go = new GameObject("Immortal");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<Immortal>();
			}
			return _instance;
		}
	}
}
