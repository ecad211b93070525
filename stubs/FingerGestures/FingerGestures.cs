// Stand-in for the FingerGestures touch plug-in: the drag events, raised by the host's typed swipe and drag commands.
using System;
using UnityEngine;

public class FingerGestures
{
	public static event Action<Vector2, Vector2> OnDragBegin;
	public static event Action<Vector2, Vector2> OnDragMove;
	public static event Action<Vector2> OnDragEnd;

	internal static void RaiseDragBegin(Vector2 pos, Vector2 startPos)
	{
		if (OnDragBegin != null)
			OnDragBegin(pos, startPos);
	}

	internal static void RaiseDragMove(Vector2 pos, Vector2 delta)
	{
		if (OnDragMove != null)
			OnDragMove(pos, delta);
	}

	internal static void RaiseDragEnd(Vector2 pos)
	{
		if (OnDragEnd != null)
			OnDragEnd(pos);
	}
}
