using System.Collections.Generic;

/// <summary>
/// One ad network entry of the ads configuration: its weight, its location settings, and its
/// slice (Start, End] of the running weight total the random pick falls into.
/// </summary>
public class AdConfig
{
	public AdConfig(AdProvider network, int weight, List<Location> locations, int start, int end)
	{
		AdNetworkName = network;
		Weight = weight;
		Locations = locations;
		Start = start;
		End = end;
	}

	public AdProvider AdNetworkName { get; private set; }

	public int Weight { get; private set; }

	public List<Location> Locations { get; private set; }

	public int Start { get; private set; }

	public int End { get; private set; }
}
