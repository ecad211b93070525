/// <summary>
/// Ad networks. The names are parsed from the lower-case configuration with the first letter raised.
/// </summary>
public enum AdProvider
{
	Millenial,
	Unityads
}
