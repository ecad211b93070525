using UnityEngine;

/// <summary>
/// The first-run hints, made by Game while Storage.Tutorial is on. The tutorial track calls Show
/// as the runner reaches each lesson. GoodLuck is the last: it turns the tutorial off for later
/// runs, and the object goes once its hint has been shown.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public enum TutorialType
	{
		Jump,
		Crouch,
		Slice,
		Tilt,
		GoodLuck
	}

	public static Tutorial Instance { get; private set; }

	/// <summary>
	/// Seconds of real time a hint stays on screen.
	/// </summary>
	public float HintTime = 3f;

	private UITextInstance _hint;
	// Counts the hints shown, so the timer of a replaced hint leaves the newer one alone.
	private int _hintNumber;

	private void Awake()
	{
		// A run restarted before the tutorial ended makes a new one; the old one goes.
		if (Instance != null)
			Destroy(Instance.gameObject);
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
		if (_hint != null)
			_hint.hidden = true;
	}

	public void Show(TutorialType type)
	{
		if (_hint == null)
		{
			var font = new UIText(UIToolkitContainer.Instance.MainUIToolkit, "Kelmscot", "Kelmscot_0.png");
			_hint = font.addTextInstance(HintText(type), 0, 0);
			// Text scale follows screen width, as in HUD: 0.5 at 1024 px wide.
			_hint.textScale = Screen.width / 2048f;
			_hint.zIndex = -10;
		}
		else
			_hint.text = HintText(type);
		_hint.positionFromCenter(-0.2f, 0f, UIyAnchor.Top, UIxAnchor.Center);
		_hint.hidden = false;

		bool last = type == TutorialType.GoodLuck;
		if (last)
			Storage.Tutorial = false;

		int number = ++_hintNumber;
		this.DelayedStart(() => HintTimeElapsed(number, last), HintTime);
	}

	private void HintTimeElapsed(int number, bool last)
	{
		if (number == _hintNumber)
			_hint.hidden = true;
		if (last)
			Destroy(gameObject);
	}

	private static string HintText(TutorialType type)
	{
		switch (type)
		{
			case TutorialType.Jump:
				return "Swipe up to jump";
			case TutorialType.Crouch:
				return "Swipe down to crouch";
			case TutorialType.Slice:
				return "Swipe across a gargoyle to slice it";
			case TutorialType.Tilt:
				return "Tilt to change lanes";
			default:
				return "Good luck!";
		}
	}
}
