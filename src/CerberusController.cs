/*
 * Sets the cerberus model path and both shadow sizes before the shared hound setup runs.
 */
using UnityEngine;

public class CerberusController : HoundController
{
	void Awake()
	{
		HoundModel = "Model/cerberus";
		RunShadowSize = new Vector2(1f, 1.8f);
		IdleShadowSize = new Vector2(0.3f, 0.4f);

		BaseAwake();
	}
}
