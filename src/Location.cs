/// <summary>
/// Holds one ad location's settings: its type, whether it is enabled, its parent and reserve
/// parent, banner type, pivot, refresh frequency and X/Y values. The longer constructor chains to
/// the two-argument one, which leaves the other fields at their defaults, such as 0 for X, Y and
/// RefreshFrequency. Only Parent and ReserveParent can be changed after construction.
/// </summary>
public class Location
{
	public Location(
		LocationType locationType
		, bool enabled
		, int x
		, int y

		, Parent parent
		, AdBannerType bannerType
		, AdPivot adPivot
		, int refreshFrequency
		, Parent reserveParent
	) : this(locationType, enabled)
	{
		AdPivot = adPivot;
		RefreshFrequency = refreshFrequency;
		ReserveParent = reserveParent;
		BannerType = bannerType;
		Parent = parent;
		X = x;
		Y = y;
	}

	public Location(
		LocationType locationType
		, bool enabled
	)
	{
		Enabled = enabled;
		LocationType = locationType;
	}

	public AdPivot AdPivot
	{
		get;
		private set;
	}

	public int RefreshFrequency
	{
		get;
		private set;
	}

	public Parent ReserveParent
	{
		get;
		set;
	}

	public AdBannerType BannerType
	{
		get;
		private set;
	}

	public bool Enabled
	{
		get;
		private set;
	}

	public LocationType LocationType
	{
		get;
		private set;
	}

	public Parent Parent
	{
		get;
		set;
	}

	public int X
	{
		get;
		private set;
	}

	public int Y
	{
		get;
		private set;
	}
}
