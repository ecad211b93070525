/*
 * Builds an obstacle block that takes a random barrier model for its world from the cache and
 * passes its trigger hits to the base block's DoHit. BuildBarrier fetches a cached Barrier whose
 * World matches the given resources. Build attaches the part and wires the trigger only the first
 * time that object is built.
 */
using UnityEngine;

public class Barrier : BlockBase
{
	private const string BarrierTriggerName = "BarrierTrigger";
	
	private BarrierPart _barrier;
	private TriggerDispatcher _barrierTrigger;

	public static Barrier BuildBarrier(CommonResources common, WorldResources resources)
	{
		var barrier = Cache.Get<Barrier>(common.Barrier.GetComponent<Barrier>(), go => ((BlockBase)go).World == resources);
		barrier.Build(common, resources);
		return barrier;
	}

	protected override void Build(CommonResources common, WorldResources resources)
	{
		if (_barrier == null)
		{
			// Random.Range with int bounds excludes the upper bound, so with three prefabs the
			// index is 0, 1 or 2.
			_barrier = Cache.Get<BarrierPart>(resources.Barriers[Random.Range(0, resources.Barriers.Length)].GetComponent<BarrierPart>());
			_barrier.transform.parent = transform;
			_barrier.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
			_barrier.transform.localPosition = Vector3.zero;
		
			var barrierTriggerCollider = transform.FindChildRecursively(BarrierTriggerName).GetComponent<Collider>();
			var barrierTriggerDispatcher = barrierTriggerCollider.GetComponent<TriggerDispatcher>();
			// Done once per Barrier under the null check, so a reused cached Barrier doesn't
			// subscribe twice.
			barrierTriggerDispatcher.TriggerEnter += BarrierTriggerOnTriggerEnter;
		}
		base.Build(common, resources);
	}

	private void BarrierTriggerOnTriggerEnter(Collider collider1)
	{
		DoHit(this, collider1);
	}

	public override void Dispose()
	{
		base.Dispose();
	}
}
