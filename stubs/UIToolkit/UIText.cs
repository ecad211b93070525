// Stand-in for the UIToolkit plug-in's bitmap font (UIText) and its texts (UITextInstance): one sprite per character.
using System.Collections.Generic;
using UnityEngine;

public class UIText
{
	internal readonly UIToolkit toolkit;
	internal readonly string fontName;

	public UIText(UIToolkit toolkit, string fontName, string textureFile)
	{
		this.toolkit = toolkit;
		this.fontName = fontName;
	}

	/// <summary>A text at x, y pixels from the top-left corner of the screen.</summary>
	public UITextInstance addTextInstance(string text, float xPos, float yPos)
	{
		return new UITextInstance(toolkit, text, xPos, yPos);
	}
}

/// <summary>
/// A text: its characters are sprites (children of the text, in a row); setting text or textScale makes them anew.
/// Hidden, color and zIndex pass to the characters.
/// </summary>
public class UITextInstance : UIObject
{
	const float GlyphWidth = 48f;
	const float GlyphHeight = 64f;
	string _text = string.Empty;
	float _textScale = 1f;
	List<UISprite2> _sprites = new List<UISprite2>();

	internal UITextInstance(UIToolkit toolkit, string text, float x, float y) : base(toolkit)
	{
		position = new Vector3(x, -y, 0f);
		this.text = text;
	}

	public string text
	{
		get { return _text; }
		set
		{
			_text = value ?? string.Empty;
			Build();
		}
	}

	public float textScale
	{
		get { return _textScale; }
		set
		{
			_textScale = value;
			Build();
		}
	}

	public List<UISprite2> textSprites { get { return _sprites; } }

	internal override float Width { get { return _text.Length * GlyphWidth * _textScale; } }
	internal override float Height { get { return GlyphHeight * _textScale; } }

	public override bool hidden
	{
		get { return base.hidden; }
		set
		{
			base.hidden = value;
			foreach (UISprite2 sprite in _sprites)
				sprite.hidden = value;
		}
	}

	public override Color color
	{
		get { return base.color; }
		set
		{
			base.color = value;
			foreach (UISprite2 sprite in _sprites)
				sprite.color = value;
		}
	}

	public override float zIndex
	{
		get { return base.zIndex; }
		set
		{
			base.zIndex = value;
			foreach (UISprite2 sprite in _sprites)
				sprite.zIndex = value;
		}
	}

	void Build()
	{
		foreach (UISprite2 sprite in _sprites)
			sprite.Remove();
		_sprites = new List<UISprite2>();
		if (destroyed)
			return;
		float w = GlyphWidth * _textScale;
		float h = GlyphHeight * _textScale;
		for (int i = 0; i < _text.Length; i++)
		{
			var sprite = new UISprite2(toolkit, _text[i].ToString(), w, h);
			sprite.parentUIObject = this;
			sprite.position = new Vector3(i * w, 0f, 0f);
			sprite.hidden = hidden;
			sprite.color = color;
			sprite.zIndex = zIndex;
			_sprites.Add(sprite);
		}
	}

	internal override void Remove()
	{
		base.Remove();
		foreach (UISprite2 sprite in _sprites)
			sprite.Remove();
	}
}
