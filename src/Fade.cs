using UnityEngine;

/// <summary>
/// The dimming overlay behind dialogs and purchases. Callers show and hide it through the
/// GameObject in Instance. It hides itself once awake, so it starts hidden.
/// </summary>
public class Fade : MonoBehaviour
{
	public static GameObject Instance { get; private set; }

	private void Awake()
	{
		Instance = gameObject;
		gameObject.SetActive(false);
	}
}
