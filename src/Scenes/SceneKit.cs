using System.Reflection;
using UnityEngine;

/// <summary>
/// Pieces every scene builder shares: named objects, the audio objects with placeholder clips, the UIToolkit container
/// and the prefabs registered for Resources.Load.
/// </summary>
public static class SceneKit
{
	public static GameObject Object(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Object(name, parent).AddComponent<T>();
	}

	/// <summary>Audio with its music source, and AudioContainer with a placeholder clip (name and length) per field.</summary>
	public static void AddAudio()
	{
		var audio = Object("Audio");
		audio.AddComponent<AudioSource>();
		audio.AddComponent<Audio>();
		var container = Add<AudioContainer>("AudioContainer");
		foreach (FieldInfo f in typeof(AudioContainer).GetFields())
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(container, AudioClip.Create(f.Name, f.Name == "Background" ? 60f : 0.5f));
	}

	public static UIToolkitContainer AddToolkits()
	{
		return Add<UIToolkitContainer>("UIToolkitContainer");
	}

	public static Camera AddCamera(string name = "Main Camera")
	{
		var camera = Add<Camera>(name);
		camera.tag = "MainCamera";
		return camera;
	}

	public static void RegisterResources()
	{
		var agent = new GameObject("MmediaAdAgent");
		agent.AddComponent<MmediaAdAgent>();
		Resources.Register("MmediaAdAgent", agent);
	}

	/// <summary>Adds a placeholder clip (a name, a length and a wrap mode) to the animation.</summary>
	public static AnimationClip AddClip(Animation animation, string name, float length, WrapMode wrapMode)
	{
		var clip = new AnimationClip(name, length, wrapMode);
		animation.AddClip(clip, name);
		return clip;
	}

	/// <summary>A trigger box on the object, with the centre and size given in its own space.</summary>
	public static void Trigger(GameObject go, Vector3 center, Vector3 size)
	{
		var box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = center;
		box.size = size;
	}

	/// <summary>An NGUI label showing the text.</summary>
	public static UILabel Label(string name, Transform parent, string text)
	{
		var label = Add<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	/// <summary>An NGUI sprite showing the named sprite of the atlas.</summary>
	public static UISprite Sprite(string name, Transform parent, string spriteName)
	{
		var sprite = Add<UISprite>(name, parent);
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>An NGUI button: a sprite with a UIButton and a "Label" child with the caption.</summary>
	public static GameObject Button(string name, Transform parent, string caption)
	{
		var button = Sprite(name, parent, "Button").gameObject;
		button.AddComponent<UIButton>();
		Label("Label", button.transform, caption);
		return button;
	}

	/// <summary>The NGUI MessageBox (Text, YesButton, NoButton, OkButton) and the Fade overlay it shows with it.</summary>
	public static void AddMessageBox(Transform parent)
	{
		var box = Add<MessageBox>("MessageBox", parent).gameObject;
		Label("Text", box.transform, "");
		Button("YesButton", box.transform, "Yes");
		Button("NoButton", box.transform, "No");
		Button("OkButton", box.transform, "OK");
		Sprite("Fade", parent, "Fade").gameObject.AddComponent<Fade>();
	}
}
