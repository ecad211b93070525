using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game-over dialog of the level: "Game Over", the run's distance and gold, and the Replay
/// and Menu buttons, made with UIToolkit like LevelUI. The buttons only report through Closed;
/// Game decides what follows and hides the dialog.
/// </summary>
public class GameOverUI : MonoBehaviour
{
	public enum GameOverDialogResult
	{
		Replay,
		Menu
	}

	public static event Action<GameOverDialogResult> Closed;

	public static GameOverUI Instance { get; private set; }

	private UITextInstance _title;
	private UITextInstance _score;
	private readonly List<UITextButton> _buttons = new List<UITextButton>();

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		// The same scales as LevelUI: buttons against a 2048x1576 reference using the smaller
		// axis, text by screen width.
		float scale = Mathf.Min(Screen.width / 2048f, Screen.height / 1576f);
		float scaleFont = Screen.width / 2048f;
		UIToolkit toolkit = UIToolkitContainer.Instance.MainUIToolkit;

		var font = new UIText(toolkit, "Kelmscot", "Kelmscot_0.png");
		_title = font.addTextInstance("Game Over", 0, 0);
		_title.textScale = scaleFont * 2;
		_title.zIndex = -10;
		_title.positionFromCenter(-0.3f, 0f, UIyAnchor.Top, UIxAnchor.Center);
		_title.hidden = true;

		_score = font.addTextInstance(string.Empty, 0, 0);
		_score.textScale = scaleFont;
		_score.zIndex = -10;
		_score.hidden = true;

		_buttons.Add(CreateButton(toolkit, "Replay", -0.2f, scale, OnReplay));
		_buttons.Add(CreateButton(toolkit, "Menu", 0.2f, scale, OnMenu));
	}

	private static UITextButton CreateButton(UIToolkit toolkit, string text, float fromCenter, float scale, Action<UIButton2> onClick)
	{
		var button = UITextButton.Create(toolkit, "Button.png", "Button.png", 0, 0,
			"Magic", "Magic_0.png", text, 0, 0, scale);
		button.setSize(Screen.width * 0.3f, Screen.height * 0.15f);
		// Side by side below the middle of the screen.
		button.positionFromCenter(0.15f, fromCenter);
		button.Text.positionCenter();
		// In front of the level's frames and buttons (zIndex 0 to 10).
		button.zIndex = -10;
		button.onTouchUpInside += b => onClick(b);
		button.hidden = true;
		return button;
	}

	public void Show()
	{
		_score.text = string.Format("{0} m   {1} gold", (int)Player.Instance.RunningDistance, Player.Instance.Gold);
		_score.positionFromCenter(-0.1f, 0f, UIyAnchor.Top, UIxAnchor.Center);

		_title.hidden = false;
		_score.hidden = false;
		foreach (var button in _buttons)
			button.hidden = false;
	}

	/// <summary>
	/// Hides the dialog at once, animated or not.
	/// </summary>
	public void Hide(bool animated, float time)
	{
		// Nothing is made before Start, so there is nothing to hide yet.
		if (_title == null)
			return;

		_title.hidden = true;
		_score.hidden = true;
		foreach (var button in _buttons)
			button.hidden = true;
	}

	private static void OnReplay(UIButton2 button)
	{
		Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
		OnClosed(GameOverDialogResult.Replay);
	}

	private static void OnMenu(UIButton2 button)
	{
		Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.ButtonClick);
		OnClosed(GameOverDialogResult.Menu);
	}

	private static void OnClosed(GameOverDialogResult result)
	{
		if (Closed != null)
			Closed(result);
	}
}
