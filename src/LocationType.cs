/// <summary>
/// Where an ad may be shown. Balance means any location.
/// </summary>
public enum LocationType
{
	None,
	Balance,
	MainMenu,
	Pause,
	Replay
}
