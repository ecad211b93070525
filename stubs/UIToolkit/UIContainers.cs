// Stand-in for the UIToolkit plug-in's layout containers (UIAbstractContainer, UIHorizontalLayout).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Holds sprites as its children and places them whenever they change.</summary>
public class UIAbstractContainer : UIObject
{
	public enum UIContainerAlignMode
	{
		alignMakeSpaceBetweenEachObject
	}

	protected readonly List<UISprite2> children = new List<UISprite2>();
	protected readonly int spacing;

	protected UIAbstractContainer(int spacing) : base(null)
	{
		this.spacing = spacing;
	}

	public UIContainerAlignMode alignMode { get; set; }

	public void addChild(params UISprite2[] sprites)
	{
		foreach (UISprite2 sprite in sprites)
		{
			children.Add(sprite);
			sprite.parentUIObject = this;
		}
		LayoutChildren();
	}

	/// <summary>Takes the sprite out; removeFromManager also destroys it.</summary>
	public void removeChild(UISprite2 sprite, bool removeFromManager)
	{
		children.Remove(sprite);
		sprite.parentUIObject = null;
		if (removeFromManager)
			sprite.destroy();
		LayoutChildren();
	}

	protected virtual void LayoutChildren()
	{
	}
}

/// <summary>Puts its children in a row from its position, spacing pixels apart.</summary>
public class UIHorizontalLayout : UIAbstractContainer
{
	float _width;
	float _height;

	public UIHorizontalLayout(int spacing) : base(spacing)
	{
	}

	internal override float Width { get { return _width; } }
	internal override float Height { get { return _height; } }

	protected override void LayoutChildren()
	{
		float x = 0f;
		_height = 0f;
		foreach (UISprite2 sprite in children)
		{
			sprite.position = new Vector3(x, 0f, sprite.position.z);
			x += sprite.width + spacing;
			_height = Mathf.Max(_height, sprite.height);
		}
		_width = Mathf.Max(0f, x - spacing);
	}
}
