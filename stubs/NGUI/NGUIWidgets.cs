// Stand-in for the NGUI plug-in's widgets and event components (UILabel, UISprite, UIButton, UICheckbox, UITable, UIEventListener).
using System;
using System.Linq;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
}

public class UISprite : MonoBehaviour
{
	public string spriteName = string.Empty;
}

public class UIButton : MonoBehaviour
{
}

/// <summary>A click toggles it.</summary>
public class UICheckbox : MonoBehaviour
{
	public bool isChecked;

	void OnClick()
	{
		isChecked = !isChecked;
	}
}

/// <summary>Reposition lays the active children out in a row along x, cellWidth apart, ordered by name.</summary>
public class UITable : MonoBehaviour
{
	public float cellWidth = 100f;

	public void Reposition()
	{
		Transform[] children = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
			.OrderBy(t => t.name, StringComparer.Ordinal).ToArray();
		for (int i = 0; i < children.Length; i++)
			children[i].localPosition = new Vector3(i * cellWidth, 0f, children[i].localPosition.z);
	}
}

/// <summary>Raises onClick(gameObject) when the object is clicked (sent OnClick).</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	void OnClick()
	{
		if (onClick != null)
			onClick(gameObject);
	}
}
