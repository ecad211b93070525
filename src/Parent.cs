/// <summary>
/// None is the zero member, so default(Parent) is None.
/// </summary>
public enum Parent
{
	None,
	Hotbar
}
