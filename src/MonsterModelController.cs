/*
 * Puts the Run clip on layer -1, below the default layer, and plays Tear at 0.7 speed.
 */
using UnityEngine;

[RequireComponent(typeof (Animation))]
public class MonsterModelController : HoundModelController
{
	void Awake()
	{
		animation[Run].layer = -1;
		animation[Tear].speed = 0.7f;
	}
}
