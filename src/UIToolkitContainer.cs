using UnityEngine;

/// <summary>
/// Holds the scene's UIToolkit managers: MainUIToolkit for the level (HUD, LevelUI, dialogs),
/// MenuUIToolkit for the main menu. Ones the scene does not fill are made in Awake.
/// </summary>
public class UIToolkitContainer : MonoBehaviour
{
	public static UIToolkitContainer Instance { get; private set; }

	public UIToolkit MainUIToolkit;
	public UIToolkit MenuUIToolkit;

	private void Awake()
	{
		Instance = this;
		if (MainUIToolkit == null)
			MainUIToolkit = new UIToolkit("MainUIToolkit");
		if (MenuUIToolkit == null)
			MenuUIToolkit = new UIToolkit("MenuUIToolkit");
	}
}
