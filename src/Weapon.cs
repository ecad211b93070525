using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the runner's "WeaponCollider", a trigger box in front of him: the sword's reach. Gargoyles
/// whose colliders are inside it are the targets a slice can hit (PlayerController checks them).
/// </summary>
public class Weapon : MonoBehaviour
{
	private static readonly List<GameObject> _targets = new List<GameObject>();

	public static List<GameObject> Targets
	{
		get { return _targets; }
	}

	public static void RemoveFromTargets(GameObject target)
	{
		_targets.Remove(target);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (IsGargoyle(other) && !_targets.Contains(other.gameObject))
			_targets.Add(other.gameObject);
	}

	private void OnTriggerExit(Collider other)
	{
		_targets.Remove(other.gameObject);
	}

	/// <summary>
	/// A collider tagged as a flying enemy, or one inside a Gargoyle's hierarchy.
	/// </summary>
	private static bool IsGargoyle(Collider other)
	{
		if (other.tag == Gargoyle.Tag)
			return true;
		for (Transform t = other.transform; t != null; t = t.parent)
		{
			if (t.GetComponent<Gargoyle>() != null)
				return true;
		}
		return false;
	}
}
