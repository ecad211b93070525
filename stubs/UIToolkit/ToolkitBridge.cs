// Stand-in glue (not a plug-in API) for the host's look and tap commands over the UIToolkit elements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

internal static class ToolkitBridge
{
	static IEnumerable<UIObject> Shown()
	{
		return UIToolkit.live.ToArray().SelectMany(t => t.elements.ToArray()).Where(o => o.Visible && OnScreen(o));
	}

	/// <summary>Whether any part of the element (any character of a text) overlaps the screen.</summary>
	static bool OnScreen(UIObject o)
	{
		UITextInstance text = o as UITextInstance;
		UIObject[] parts = text != null ? text.textSprites.ToArray() : new[] { o };
		return parts.Any(s => s.ScreenPosition.x + s.Width > 0f && s.ScreenPosition.x < Screen.width
			&& s.ScreenPosition.y > -Screen.height && s.ScreenPosition.y - s.Height < 0f);
	}

	/// <summary>
	/// In creation order: "button NAME" (an image button with handlers; "image NAME" without), a text button with its text
	/// in quotes, and other texts as text "TEXT"; each at its centre in screen pixels (origin bottom-left, y up).
	/// </summary>
	public static IEnumerable<string> Look()
	{
		var lines = new List<string>();
		foreach (UIObject o in Shown())
		{
			UIButton2 button = o as UIButton2;
			UITextInstance text = o as UITextInstance;
			if (button != null)
			{
				UITextButton textButton = button as UITextButton;
				string caption = textButton != null && Showing(textButton.Text) ? " \"" + textButton.Text.text + "\"" : "";
				lines.Add((button.HasHandlers ? "button " : "image ") + button.imageName + caption + At(button));
			}
			else if (text != null && !(text.parentUIObject is UITextButton) && Showing(text))
				lines.Add("text \"" + text.text + "\"" + At(text));
		}
		return lines;
	}

	static bool Showing(UITextInstance text)
	{
		return text.Visible && text.text.Length > 0 && text.textSprites.Any(s => s.Visible);
	}

	/// <summary>The centre of the element (of a text's characters, which a layout may have moved).</summary>
	static string At(UIObject o)
	{
		UITextInstance text = o as UITextInstance;
		UIObject[] parts = text != null ? text.textSprites.ToArray() : new[] { o };
		float left = parts.Min(s => s.ScreenPosition.x);
		float right = parts.Max(s => s.ScreenPosition.x + s.Width);
		float top = parts.Max(s => s.ScreenPosition.y);
		float bottom = parts.Min(s => s.ScreenPosition.y - s.Height);
		return string.Format(CultureInfo.InvariantCulture, " at ({0}, {1})",
			Mathf.RoundToInt((left + right) / 2f), Mathf.RoundToInt(Screen.height + (top + bottom) / 2f));
	}

	/// <summary>
	/// Touches the first visible button whose image name or text is name (spaces and case aside), preferring one
	/// with handlers: onTouchDown, onTouchUp, onTouchUpInside.
	/// </summary>
	public static bool Tap(string name)
	{
		List<UIButton2> matches = Shown().OfType<UIButton2>().Where(b => Named(b, name)).ToList();
		UIButton2 button = matches.FirstOrDefault(b => b.HasHandlers) ?? matches.FirstOrDefault();
		if (button == null)
			return false;
		try
		{
			button.Touch();
		}
		catch (Exception e)
		{
			Host.ReportException(e);
		}
		return true;
	}

	static bool Named(UIButton2 button, string name)
	{
		UITextButton textButton = button as UITextButton;
		return Same(button.imageName, name) || textButton != null && Same(textButton.Text.text, name);
	}

	static bool Same(string a, string b)
	{
		return string.Equals(a.Replace(" ", ""), b.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);
	}
}
