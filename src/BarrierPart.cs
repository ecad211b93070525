/// <summary>
/// Barrier model type that Barrier fetches from the cache; it adds nothing to PartBase.
/// </summary>
public class BarrierPart : PartBase
{
}
