// Stand-in glue (not a plug-in API) for the host's look and tap commands over the NGUI objects of the scene.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

internal static class NGUIBridge
{
	/// <summary>Active objects of the scene, root by root in hierarchy order.</summary>
	static IEnumerable<GameObject> Active()
	{
		foreach (GameObject root in Engine.Live().Where(g => g.transform.parent == null && g.activeInHierarchy))
			foreach (Transform t in root.transform.SelfAndDescendants())
				if (t.gameObject.activeInHierarchy)
					yield return t.gameObject;
	}

	static string PathOf(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		return path;
	}

	/// <summary>Has a click listener or checkbox, is a button, or is a widget with a collider.</summary>
	static bool Clickable(GameObject go)
	{
		return go.GetComponent<UIEventListener>() != null || go.GetComponent<UICheckbox>() != null || go.GetComponent<UIButton>() != null
			|| go.GetComponent<Collider>() != null && (go.GetComponent<UISprite>() != null || go.GetComponent<UILabel>() != null);
	}

	/// <summary>On screen: its sprite and label (those it has) are enabled and its position falls on the screen of the camera
	/// that renders it, the camera under the same root (none: on screen).</summary>
	static bool Shown(GameObject go)
	{
		UISprite sprite = go.GetComponent<UISprite>();
		UILabel label = go.GetComponent<UILabel>();
		if (sprite != null && !sprite.enabled || label != null && !label.enabled)
			return false;
		Camera camera = go.transform.root.GetComponentInChildren<Camera>();
		if (camera == null)
			return true;
		Vector3 p = camera.WorldToScreenPoint(go.transform.position);
		return p.z > 0f && p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height;
	}

	/// <summary>For the objects on screen: "label PATH: text" for labels and "button PATH" (with [x] or [ ] for a checkbox)
	/// for clickable objects.</summary>
	public static IEnumerable<string> Look()
	{
		var lines = new List<string>();
		foreach (GameObject go in Active().Where(Shown))
		{
			UILabel label = go.GetComponent<UILabel>();
			if (label != null)
				lines.Add("label " + PathOf(go) + ": " + (label.text ?? "").Replace("\n", "\\n"));
			if (Clickable(go))
			{
				UICheckbox checkbox = go.GetComponent<UICheckbox>();
				lines.Add("button " + PathOf(go) + (checkbox == null ? "" : checkbox.isChecked ? " [x]" : " [ ]"));
			}
		}
		return lines;
	}

	/// <summary>Sends OnClick to the first clickable object on screen whose path or name is name.</summary>
	public static bool Tap(string name)
	{
		name = name.TrimStart('/');
		GameObject target = Active().Where(g => Clickable(g) && Shown(g)).FirstOrDefault(g => PathOf(g) == name || g.name == name);
		if (target == null)
			return false;
		try
		{
			target.SendMessage("OnClick");
		}
		catch (TargetInvocationException e)
		{
			Host.ReportException(e.InnerException);
		}
		return true;
	}
}
