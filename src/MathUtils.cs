using System;

public static class MathUtils
{
	/// <summary>
	/// Rounds to the nearest integer, halves away from zero: 1.5 gives 2, -1.5 gives -2.
	/// </summary>
	public static int RoundToInt(float value)
	{
		return (int)Math.Round(value, MidpointRounding.AwayFromZero);
	}
}
