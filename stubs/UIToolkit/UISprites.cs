// Stand-in for the UIToolkit plug-in's sprite and buttons (its UISprite and UIButton, renamed by the project to UISprite2 and
// UIButton2) and UITextButton; images are placeholders of a fixed size unless setSize is called.
using System;
using System.IO;
using UnityEngine;

public class UISprite2 : UIObject
{
	internal const float ImageWidth = 256f;
	internal const float ImageHeight = 128f;
	internal readonly string imageName;
	float _width;
	float _height;

	internal UISprite2(UIToolkit toolkit, string imageName, float width, float height) : base(toolkit)
	{
		this.imageName = imageName;
		_width = width;
		_height = height;
	}

	public float width { get { return _width * scale.x; } }
	public float height { get { return _height * scale.y; } }
	internal override float Width { get { return width; } }
	internal override float Height { get { return height; } }

	public void setSize(float width, float height)
	{
		_width = width;
		_height = height;
	}

	public void destroy()
	{
		Remove();
	}
}

public class UIButton2 : UISprite2
{
	public event Action<UIButton2> onTouchDown;
	public event Action<UIButton2> onTouchUp;
	public event Action<UIButton2> onTouchUpInside;

	internal UIButton2(UIToolkit toolkit, string filename, int x, int y)
		: base(toolkit, Path.GetFileNameWithoutExtension(filename), ImageWidth, ImageHeight)
	{
		position = new Vector3(x, -y, 0f);
	}

	/// <summary>A button at x, y pixels from the top-left corner of the screen.</summary>
	public static UIButton2 create(UIToolkit toolkit, string filename, string highlightedFilename, int x, int y)
	{
		return new UIButton2(toolkit, filename, x, y);
	}

	internal bool HasHandlers
	{
		get { return onTouchDown != null || onTouchUp != null || onTouchUpInside != null; }
	}

	/// <summary>A touch that begins and ends on the button.</summary>
	internal void Touch()
	{
		if (onTouchDown != null)
			onTouchDown(this);
		if (onTouchUp != null)
			onTouchUp(this);
		if (onTouchUpInside != null)
			onTouchUpInside(this);
	}
}

/// <summary>An image button carrying a text, which is its child (placed relative to the button).</summary>
public class UITextButton : UIButton2
{
	UITextButton(UIToolkit toolkit, string filename, int x, int y) : base(toolkit, filename, x, y)
	{
	}

	public UITextInstance Text { get; private set; }

	public static UITextButton Create(UIToolkit toolkit, string filename, string highlightedFilename, int x, int y,
		string fontName, string fontFile, string text, float textX, float textY, float textScale = 1f)
	{
		var button = new UITextButton(toolkit, filename, x, y);
		button.Text = new UIText(toolkit, fontName, fontFile).addTextInstance(text, textX, textY);
		button.Text.parentUIObject = button;
		button.Text.textScale = textScale;
		return button;
	}

	internal override void Remove()
	{
		base.Remove();
		Text.Remove();
	}
}
