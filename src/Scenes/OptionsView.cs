using UnityEngine;

/// <summary>
/// The "Options" scene: the audio objects, and the NGUI root with its camera, Options and the objects it finds by name
/// (the music, sound, vibration and tutorial checkboxes, BackButtonOptions, ResetButton), the MessageBox and its Fade.
/// </summary>
public static class OptionsView
{
	public static void Build()
	{
		SceneKit.AddAudio();

		var root = SceneKit.Object("UI Root").transform;
		var camera = SceneKit.AddCamera("Camera").transform;
		camera.parent = root;
		camera.localPosition = new Vector3(0f, 0f, -70f);

		var options = SceneKit.Add<Options>("Options", root).transform;
		SceneKit.Label("Title", options, "Options").transform.localPosition = new Vector3(0f, 40f, 0f);
		Checkbox("1MusicChBx", options, "Music", 20f);
		Checkbox("2SoundChBx", options, "Sound", 10f);
		Checkbox("3VibroChBx", options, "Vibration", 0f);
		Checkbox("3TutorialChBx", options, "Tutorial", -10f);
		SceneKit.Button("ResetButton", options, "Reset").transform.localPosition = new Vector3(0f, -25f, 0f);
		SceneKit.Button("BackButtonOptions", options, "Back").transform.localPosition = new Vector3(-40f, -35f, 0f);

		SceneKit.AddMessageBox(root);
	}

	/// <summary>An NGUI checkbox: its background, the check mark and a label.</summary>
	private static void Checkbox(string name, Transform parent, string caption, float y)
	{
		var box = SceneKit.Sprite(name, parent, "CheckboxBackground").gameObject;
		box.transform.localPosition = new Vector3(-10f, y, 0f);
		box.AddComponent<UICheckbox>();
		SceneKit.Sprite("Checkmark", box.transform, "Checkmark");
		SceneKit.Label("Label", box.transform, caption).transform.localPosition = new Vector3(15f, 0f, 0f);
	}
}
