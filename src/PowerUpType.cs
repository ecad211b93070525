/// <summary>
/// None is the zero member, so default(PowerUpType) is None.
/// </summary>
public enum PowerUpType
{
	None,
	Magnet,
	Boost,
	Invisibility
}
