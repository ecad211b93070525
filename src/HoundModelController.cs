/*
 * Animation clip names shared by the hound model subclasses to index their Animation component.
 */
using UnityEngine;

public class HoundModelController : MonoBehaviour
{
	public const string Attack = "Attack";

	public const string Idle = "Idle";

	public const string Jump = "Jump";

	public const string JumpAttack = "JumpAttack";

	public const string Run = "Run";

	public const string Scratch = "Scratch";

	public const string Tear = "Tear";
}
