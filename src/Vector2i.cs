/// <summary>
/// Integer pair, used for banner sizes in pixels (X width, Z height).
/// </summary>
public struct Vector2i
{
	public Vector2i(int x, int z)
		: this()
	{
		X = x;
		Z = z;
	}

	public int X { get; private set; }

	public int Z { get; private set; }
}
