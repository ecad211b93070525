/*
 * Puts the Run clip on layer -1, below the default layer, and plays Idle at quarter speed.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class CerberusModelController : HoundModelController
{
	void Awake()
	{
		animation[Run].layer = -1;
		animation[Idle].speed = 0.25f;
	}
}
