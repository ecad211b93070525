// Stand-in for the UIToolkit plug-in's sprite sheet manager (UIToolkit, UI): keeps the elements made on it, in creation order.
using System.Collections.Generic;
using UnityEngine;

public class UIToolkit
{
	internal static readonly List<UIToolkit> live = new List<UIToolkit>();
	internal readonly List<UIObject> elements = new List<UIObject>();
	bool _dead;

	/// <summary>
	/// The manager lives on an object of the current scene: when the scene goes, so do its elements.
	/// </summary>
	public UIToolkit(string name = "UIToolkit")
	{
		new GameObject("UIToolkit:" + name).AddComponent<UIToolkitHolder>().toolkit = this;
		live.Add(this);
	}

	internal void Add(UIObject element)
	{
		if (_dead)
			element.destroyed = true;
		else
			elements.Add(element);
	}

	internal void Kill()
	{
		_dead = true;
		live.Remove(this);
		foreach (UIObject element in elements)
			element.destroyed = true;
		elements.Clear();
	}
}

public static class UI
{
	/// <summary>The first toolkit made that is still alive.</summary>
	public static UIToolkit firstToolkit
	{
		get { return UIToolkit.live.Count > 0 ? UIToolkit.live[0] : null; }
	}
}

internal sealed class UIToolkitHolder : Component
{
	internal UIToolkit toolkit;

	protected internal override void OnEngineDestroy()
	{
		if (toolkit != null)
			toolkit.Kill();
	}
}
