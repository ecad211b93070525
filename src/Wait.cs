using UnityEngine;

/// <summary>
/// The "please wait" overlay shown while a purchase is in progress. Callers show and hide it
/// through the GameObject in Instance. It hides itself once awake, so it starts hidden.
/// </summary>
public class Wait : MonoBehaviour
{
	public static GameObject Instance { get; private set; }

	private void Awake()
	{
		Instance = gameObject;
		gameObject.SetActive(false);
	}
}
