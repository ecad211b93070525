/// <summary>
/// Each value is the distance the pack keeps behind the player (HoundController reads it as
/// (int)HoundState). Catch is nearest, the chasing states are in sight of the third-person camera
/// (about 5 behind the player), Normal and QuickNormal are out of sight, Disabled is farthest.
/// </summary>
public enum HoundState
{
	Catch = 1,
	Close = 3,
	Near = 5,
	Stop = 7,
	Normal = 20,
	QuickNormal = 21,
	Disabled = 30
}
