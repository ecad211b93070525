using System;
using UnityEngine;

/// <summary>
/// Sits on a trigger collider inside a block and passes its trigger messages on as events, so the
/// block script on a parent object can handle them.
/// </summary>
public class TriggerDispatcher : MonoBehaviour
{
	public event Action<Collider> TriggerEnter;
	public event Action<Collider> TriggerExit;

	private void OnTriggerEnter(Collider other)
	{
		if (TriggerEnter != null)
			TriggerEnter(other);
	}

	private void OnTriggerExit(Collider other)
	{
		if (TriggerExit != null)
			TriggerExit(other);
	}
}
