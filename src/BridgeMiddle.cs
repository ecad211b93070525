/*
 * Builds an inner bridge segment. It is cached by world and side, attaches a middle part chosen by
 * side, and turns every HoleTrigger beneath it into a Fall event for this block.
 */
using UnityEngine;
using System;
using Object = System.Object;

// Content scripts

public class BridgeMiddle : Bridge {

    private const string PitTriggerName = "HoleTrigger";
    

	private PartBase _bridgeMiddle;
	
	public static BridgeMiddle BuildBridge(CommonResources common, WorldResources resources, BridgeSide side) 
	{
		var bridgeMiddle = Cache.Get(common.BridgeMiddle.GetComponent<BridgeMiddle>(), go => ((Bridge)go).World == resources && ((Bridge)go).Side == side);
		
		bridgeMiddle.Side = side;
		bridgeMiddle.Build(common,resources);
		
		return bridgeMiddle;
	}
	
	protected override void Build(CommonResources common, WorldResources resources)
	{
		if (_bridgeMiddle == null)
		{
			switch (Side)
			{
			case BridgeSide.Center:
				_bridgeMiddle = Cache.Get(resources.Bridge.BridgeMiddleCenterPart.GetComponent<PartBase>());
				break;
				
			case BridgeSide.CenterLeft:
			case BridgeSide.CenterRight:
				_bridgeMiddle = Cache.Get(resources.Bridge.BridgeMiddleSidePart.GetComponent<PartBase>());
				break;
				
			default:
				_bridgeMiddle = Cache.Get(resources.Bridge.BridgeMiddleSlimSidePart.GetComponent<PartBase>());
				break;
			}
			
			_bridgeMiddle.transform.parent = transform;
			_bridgeMiddle.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
			_bridgeMiddle.transform.localPosition = Vector3.zero;
            _bridgeMiddle.Enabled = true;

            // Searched after the part is attached, so triggers inside the part are found; inside
            // the null check, so each trigger is subscribed once.
            foreach (var pitTransform in transform.FindChildsRecursively(PitTriggerName))
            {
                var pitTrigger = pitTransform.GetComponent<TriggerDispatcher>();
                pitTrigger.TriggerEnter += PitTriggerOnTriggerEnter;
            }
		}

		// CenterLeft and Left get the mirrored part; other sides are reset to unit scale.
		if (Side == BridgeSide.CenterLeft || Side == BridgeSide.Left)
		{
			_bridgeMiddle.transform.localScale = new Vector3(-1, 1, 1);
		}
		else
		{
			_bridgeMiddle.transform.localScale = Vector3.one;
		}
		
		base.Build(common,resources);
	}

    /// <summary>
    /// Any collider entering a hole trigger is reported as a fall from this block.
    /// </summary>
    private void PitTriggerOnTriggerEnter(Collider collider1)
    {
        DoFall(this, collider1);
    }
}
