/*
 * Shows or hides the aura object and all of its children through Enabled.
 */
using UnityEngine;

public class MagnetAura : MonoBehaviour
{

	public MagnetAura()
	{
	}

	public bool Enabled
	{
		get { return gameObject.active; }
		set
		{
			gameObject.SetActiveRecursively(value);
		}
	}
}
