/// <summary>
/// None is the zero member, so default(PurchaseIcon) is None.
/// </summary>
public enum PurchaseIcon
{
	None,
	Gold,
	Boost,
	Magnet,
	Invisibility,
	Resurrection
}
