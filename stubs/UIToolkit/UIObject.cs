// Stand-in for the UIToolkit plug-in's UIObject with its relative layout and animation helpers, and the UIxAnchor/UIyAnchor enums.
using System;
using UnityEngine;

public enum UIxAnchor
{
	Left,
	Right,
	Center
}

public enum UIyAnchor
{
	Top,
	Bottom,
	Center
}

/// <summary>
/// An element: position is its top-left corner in screen pixels from the top-left corner of its parent (or of the
/// screen), with y negative downward. The position helpers take fractions of the parent's size (or of the screen).
/// </summary>
public class UIObject
{
	internal readonly UIToolkit toolkit;
	internal bool destroyed;
	Vector3 _position;
	Vector3 _scale = Vector3.one;
	Color _color = Color.white;
	bool _hidden;
	float _zIndex;

	internal UIObject(UIToolkit toolkit)
	{
		this.toolkit = toolkit;
		if (toolkit != null)
			toolkit.Add(this);
	}

	public UIObject parentUIObject { get; set; }

	public Vector3 position
	{
		get { return _position; }
		set { _position = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public virtual Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public virtual bool hidden
	{
		get { return _hidden; }
		set { _hidden = value; }
	}

	public virtual float zIndex
	{
		get { return _zIndex; }
		set { _zIndex = value; }
	}

	internal virtual float Width { get { return 0f; } }
	internal virtual float Height { get { return 0f; } }

	internal bool Visible
	{
		get { return !destroyed && !_hidden && (parentUIObject == null || parentUIObject.Visible); }
	}

	/// <summary>Top-left corner on the screen (y negative downward).</summary>
	internal Vector3 ScreenPosition
	{
		get { return parentUIObject == null ? _position : parentUIObject.ScreenPosition + _position; }
	}

	internal virtual void Remove()
	{
		destroyed = true;
		if (toolkit != null)
			toolkit.elements.Remove(this);
	}

	float AreaWidth { get { return parentUIObject != null ? parentUIObject.Width : Screen.width; } }
	float AreaHeight { get { return parentUIObject != null ? parentUIObject.Height : Screen.height; } }

	void Place(float x, float down)
	{
		_position = new Vector3(x, -down, _position.z);
	}

	public void positionFromTopLeft(float percentFromTop, float percentFromLeft)
	{
		Place(percentFromLeft * AreaWidth, percentFromTop * AreaHeight);
	}

	public void positionFromTopRight(float percentFromTop, float percentFromRight)
	{
		Place(AreaWidth - Width - percentFromRight * AreaWidth, percentFromTop * AreaHeight);
	}

	public void positionFromBottomLeft(float percentFromBottom, float percentFromLeft)
	{
		Place(percentFromLeft * AreaWidth, AreaHeight - Height - percentFromBottom * AreaHeight);
	}

	public void positionFromBottomRight(float percentFromBottom, float percentFromRight)
	{
		Place(AreaWidth - Width - percentFromRight * AreaWidth, AreaHeight - Height - percentFromBottom * AreaHeight);
	}

	/// <summary>At percentFromTop below the top edge, centred across with an offset of percentFromCenter.</summary>
	public void positionFromTop(float percentFromTop, float percentFromCenter)
	{
		Place((AreaWidth - Width) / 2f + percentFromCenter * AreaWidth, percentFromTop * AreaHeight);
	}

	public void positionCenter()
	{
		Place((AreaWidth - Width) / 2f, (AreaHeight - Height) / 2f);
	}

	/// <summary>The centre goes to the area's centre moved down by percentFromTop and right by percentFromLeft.</summary>
	public void positionFromCenter(float percentFromTop, float percentFromLeft)
	{
		positionFromCenter(percentFromTop, percentFromLeft, UIyAnchor.Center, UIxAnchor.Center);
	}

	/// <summary>As above, but the given anchor point of the element goes there.</summary>
	public void positionFromCenter(float percentFromTop, float percentFromLeft, UIyAnchor yAnchor, UIxAnchor xAnchor)
	{
		float x = AreaWidth / 2f + percentFromLeft * AreaWidth;
		float down = AreaHeight / 2f + percentFromTop * AreaHeight;
		x -= xAnchor == UIxAnchor.Left ? 0f : xAnchor == UIxAnchor.Center ? Width / 2f : Width;
		down -= yAnchor == UIyAnchor.Top ? 0f : yAnchor == UIyAnchor.Center ? Height / 2f : Height;
		Place(x, down);
	}

	public void positionFromTo(float duration, Vector3 start, Vector3 target, Func<float, float> ease)
	{
		UIAnimator.Play(this, "position", duration, ease, t => position = Vector3.Lerp(start, target, t));
	}

	public void scaleFromTo(float duration, Vector3 start, Vector3 target, Func<float, float> ease)
	{
		UIAnimator.Play(this, "scale", duration, ease, t => scale = Vector3.Lerp(start, target, t));
	}

	public void scaleTo(float duration, Vector3 target, Func<float, float> ease)
	{
		scaleFromTo(duration, scale, target, ease);
	}

	public void colorTo(float duration, Color target, Func<float, float> ease)
	{
		Color start = color;
		UIAnimator.Play(this, "color", duration, ease, t => color = Color.Lerp(start, target, t));
	}
}
