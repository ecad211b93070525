/*
 * Singleton HUD that shows a respawn countdown label. The label is built in Start, so
 * ShowResurrection and HideResurrection need Start to have run first.
 */
using System;
using UnityEngine;

public class HUD : MonoBehaviour
{
	public static HUD Instance { get; private set; }
	/// <summary>
	/// Reads and toggles the whole HUD object tree through Instance, so a HUD must exist in the
	/// scene.
	/// </summary>
	public static bool Enabled
	{
		get
		{
			return Instance.gameObject.active;
		}

		set
		{
			Instance.gameObject.SetActiveRecursively(value);
		}
	}

	private UIButton _btnResurrection;

	private UITextInstance _respawnCounterLabel;

	void Awake()
	{
		if (Instance == null)
			Instance = this;
		else
			throw new Exception("Duplicate HUD object");
	}

	void Start()
	{
		var font = new UIText(UIToolkitContainer.Instance.MainUIToolkit, "Kelmscot", "Kelmscot_0.png");

		_respawnCounterLabel = font.addTextInstance(string.Empty, Screen.width / 2, Screen.height / 2 + 50);
		// The scale follows screen width, so a screen 1024 pixels wide gives 0.5.
		_respawnCounterLabel.textScale = Screen.width / 2048f;
		_respawnCounterLabel.color = new Color(0.99215686274509803921568627450980f, 0.99215686274509803921568627450980f, 0.88627450980392156862745098039216f);
		_respawnCounterLabel.positionFromCenter(-0.3f, 0f, UIyAnchor.Top, UIxAnchor.Center);
		_respawnCounterLabel.hidden = true;
	}

	public void ShowResurrection(int estimate)
	{
		_respawnCounterLabel.hidden = false;
		_respawnCounterLabel.text = string.Format("RESPAWN IN {0}", estimate);
	}

	public void HideResurrection()
	{
		_respawnCounterLabel.hidden = true;
	}
}
