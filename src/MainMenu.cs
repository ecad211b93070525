/*
 * Menu scene setup that restores time settings and frees memory. It then shows the menu, starts a
 * slow endless camera turn from a random yaw, and plays background music.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	public const string SceneName = "Menu";

	void Awake()
	{
		Time.timeScale = 1;
		Time.fixedDeltaTime = 0.02F;

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	void Start()
	{
		MenuUI.InitShow();

		var p = Camera.mainCamera.transform.localRotation.eulerAngles;
		Camera.mainCamera.transform.localRotation = Quaternion.Euler(p.x, Random.Range(0, 360), p.z);
		// iTween RotateBy counts full turns, so y 1 over 60 s is one revolution per minute.
		iTween.RotateBy(Camera.mainCamera.gameObject, iTween.Hash(
			"y", 1,
			"time", 60f,
			"looptype", iTween.LoopType.loop,
			"easetype", iTween.EaseType.linear));

		// background music
		Audio.Instance.PlayMusicAudioClip(AudioContainer.Instance.Background, true, 1f, 1f);
	}
}
