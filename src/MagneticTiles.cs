namespace MagneticTiles
{
	/// <summary>
	/// The block scripts import this namespace; nothing of it is used. This type only makes the
	/// namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
