using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
	/// <summary>
	/// The first descendant with the given name, depth first (a child's subtree before its next
	/// sibling), or null. The transform itself is not checked.
	/// </summary>
	public static Transform FindChildRecursively(this Transform transform, string name)
	{
		foreach (Transform child in transform)
		{
			if (child.name == name)
				return child;
			var found = child.FindChildRecursively(name);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// Every descendant with the given name, in depth-first order. Empty when there is none.
	/// </summary>
	public static Transform[] FindChildsRecursively(this Transform transform, string name)
	{
		var found = new List<Transform>();
		Collect(transform, name, found);
		return found.ToArray();
	}

	private static void Collect(Transform transform, string name, List<Transform> found)
	{
		foreach (Transform child in transform)
		{
			if (child.name == name)
				found.Add(child);
			Collect(child, name, found);
		}
	}
}
