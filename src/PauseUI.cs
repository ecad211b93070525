using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pause panel of the level: Resume, New Game and Main Menu buttons, made with UIToolkit like
/// LevelUI. Everything callers use is static and acts on the one PauseUI of the scene.
/// </summary>
public class PauseUI : MonoBehaviour
{
	public static event Action PauseOff;
	public static event Action NewGameClicked;
	public static event Action MainMenuClicked;

	private static PauseUI _instance;

	private readonly List<UITextButton> _buttons = new List<UITextButton>();

	private void Awake()
	{
		_instance = this;
	}

	private void Start()
	{
		// The same scale as LevelUI: against a 2048x1576 reference, the smaller axis for both.
		float scale = Mathf.Min(Screen.width / 2048f, Screen.height / 1576f);
		UIToolkit toolkit = UIToolkitContainer.Instance.MainUIToolkit;

		_buttons.Add(CreateButton(toolkit, "Resume", -0.2f, scale, OnResume));
		_buttons.Add(CreateButton(toolkit, "New Game", 0f, scale, OnNewGame));
		_buttons.Add(CreateButton(toolkit, "Main Menu", 0.2f, scale, OnMainMenu));
	}

	private static UITextButton CreateButton(UIToolkit toolkit, string text, float fromCenter, float scale, Action<UIButton2> onClick)
	{
		var button = UITextButton.Create(toolkit, "Button.png", "Button.png", 0, 0,
			"Magic", "Magic_0.png", text, 0, 0, scale);
		button.setSize(Screen.width * 0.4f, Screen.height * 0.15f);
		// One column in the middle of the screen, 20% of its height apart.
		button.positionFromCenter(fromCenter, 0f);
		button.Text.positionCenter();
		// In front of the level's frames and buttons (zIndex 0 to 10).
		button.zIndex = -10;
		button.onTouchUpInside += b => onClick(b);
		button.hidden = true;
		return button;
	}

	/// <summary>
	/// Shows the buttons at once. onShown is called after time seconds of real time, since the
	/// game slows time down while it pauses.
	/// </summary>
	public static void Show(Action onShown, float time)
	{
		foreach (var button in _instance._buttons)
			button.hidden = false;

		_instance.DelayedStart(() =>
		{
			if (onShown != null)
				onShown();
		}, time);
	}

	/// <summary>
	/// Hides the buttons at once, animated or not, and drops an onShown still waiting.
	/// </summary>
	public static void Hide(bool animated, float time)
	{
		_instance.StopAllCoroutines();
		foreach (var button in _instance._buttons)
			button.hidden = true;
	}

	private static void OnResume(UIButton2 button)
	{
		Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
		if (PauseOff != null)
			PauseOff();
	}

	private static void OnNewGame(UIButton2 button)
	{
		Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
		if (NewGameClicked != null)
			NewGameClicked();
	}

	private static void OnMainMenu(UIButton2 button)
	{
		Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
		if (MainMenuClicked != null)
			MainMenuClicked();
	}
}
