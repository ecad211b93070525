using UnityEngine;

public static class DisplayMetricsUtil
{
	/// <summary>
	/// Screen density relative to 160 dpi, the baseline density: 1 at 160 dpi, 2 at 320 dpi.
	/// </summary>
	public static float GetScale()
	{
		return Screen.dpi / 160f;
	}
}
