/*
 * Builds the closing segment of a bridge. It is cached by world and side, its side is set before
 * Build, and one end part chosen by side is attached on the first build.
 */
using UnityEngine;
using System;
using Object = System.Object;

// Content scripts

public class BridgeEnd : Bridge {

	private PartBase _bridgeEnd;
	
	public static BridgeEnd BuildBridge(CommonResources common, WorldResources resources, BridgeSide side) 
	{
		var bridgeEnd = Cache.Get(common.BridgeEnd.GetComponent<BridgeEnd>(), go => ((Bridge)go).World == resources && ((Bridge)go).Side == side);
		
		bridgeEnd.Side = side;
		bridgeEnd.Build(common,resources);
		
		return bridgeEnd;
	}
	
	protected override void Build(CommonResources common, WorldResources resources)
	{
		if (_bridgeEnd == null)
		{
			// Center, the two center sides, and the slim Left and Right sides each map to their
			// own end part.
			switch (Side)
			{
			case BridgeSide.Center:
				_bridgeEnd = Cache.Get(resources.Bridge.BridgeEndCenterPart.GetComponent<PartBase>());
				break;
				
			case BridgeSide.CenterLeft:
			case BridgeSide.CenterRight:
				_bridgeEnd = Cache.Get(resources.Bridge.BridgeEndSidePart.GetComponent<PartBase>());
				break;
				
			default:
				_bridgeEnd = Cache.Get(resources.Bridge.BridgeEndSlimSidePart.GetComponent<PartBase>());
				break;
			}
			
			_bridgeEnd.transform.parent = transform;
			_bridgeEnd.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
			_bridgeEnd.transform.localPosition = Vector3.zero;
			_bridgeEnd.Enabled = true;
		}
		
		// CenterLeft and Left get the mirrored part; unit scale is restored otherwise, on every
		// build.
		if (Side == BridgeSide.CenterLeft || Side == BridgeSide.Left)
		{
			_bridgeEnd.transform.localScale = new Vector3(-1, 1, 1);
		}
		else
		{
			_bridgeEnd.transform.localScale = Vector3.one;
		}
		
		base.Build(common,resources);
	}
}
