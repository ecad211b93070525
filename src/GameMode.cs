/// <summary>
/// Barriers: pits, barriers and obstacles to jump or crouch. Slice: the sword is drawn against gargoyles.
/// </summary>
public enum GameMode
{
	Barriers,
	Slice
}
