/*
 * Sets the monster model path and run shadow size before the shared hound setup runs.
 */
using UnityEngine;

public class MonsterController : HoundController
{
	void Awake()
	{
		HoundModel = "Model/monster";

		RunShadowSize = new Vector2(0.5f, 0.9f);
		BaseAwake();
	}
}
