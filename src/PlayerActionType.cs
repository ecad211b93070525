/// <summary>
/// Run is the state in which no other action runs.
/// </summary>
public enum PlayerActionType
{
	Run,
	Jump,
	Crouch,
	Stumble,
	Attack
}
