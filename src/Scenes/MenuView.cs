using UnityEngine;

/// <summary>
/// The "Menu" scene: the audio objects, the UIToolkit container (MenuUI draws its frame, title and buttons there), the
/// main camera that MainMenu turns, MainMenu, MenuUI and the menu monster that scratches and idles.
/// </summary>
public static class MenuView
{
	public static void Build()
	{
		SceneKit.AddAudio();
		SceneKit.AddToolkits();

		var camera = SceneKit.AddCamera();
		camera.transform.position = new Vector3(0f, 1.5f, 0f);
		camera.transform.localRotation = Quaternion.Euler(10f, 0f, 0f);

		SceneKit.Add<MainMenu>("MainMenu");
		SceneKit.Add<MenuUI>("MenuUI");

		// The monster sits in front of the camera; its clips are the hound model's.
		var monster = SceneKit.Object("Monster");
		monster.transform.position = new Vector3(0f, 0f, 6f);
		monster.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		var animation = monster.AddComponent<Animation>();
		animation.clip = SceneKit.AddClip(animation, HoundModelController.Idle, 2f, WrapMode.Loop);
		SceneKit.AddClip(animation, HoundModelController.Scratch, 2.5f, WrapMode.Once);
		SceneKit.AddClip(animation, HoundModelController.Run, 0.7f, WrapMode.Loop);
		SceneKit.AddClip(animation, HoundModelController.Tear, 1.5f, WrapMode.Loop);
		SceneKit.AddClip(animation, HoundModelController.Attack, 1f, WrapMode.Once);
		SceneKit.AddClip(animation, HoundModelController.Jump, 1f, WrapMode.Once);
		SceneKit.AddClip(animation, HoundModelController.JumpAttack, 1f, WrapMode.Once);
		monster.AddComponent<MonsterModelController>();
		monster.AddComponent<MonsterMenuController>();
	}
}
