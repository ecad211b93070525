public static class StringExtensions
{
	/// <summary>
	/// "banner" gives "Banner". The rest of the string is kept as it is.
	/// </summary>
	public static string FirstLetterToUpper(this string value)
	{
		if (string.IsNullOrEmpty(value))
			return value;
		return char.ToUpperInvariant(value[0]) + value.Substring(1);
	}
}
