/*
 * Builds the opening segment of a bridge. BuildBridge takes an instance from Cache filtered by
 * world and side, sets the side and builds it, and Build attaches a part chosen by side before the
 * shared block parts.
 */
using UnityEngine;
using System;
using Object = System.Object;

// Content scripts

public class BridgeBegin : Bridge {

	private PartBase _bridgeBegin;

    public static BridgeBegin BuildBridge(CommonResources common, WorldResources resources, BridgeSide side)
    {
        var bridgeBegin = Cache.Get(common.BridgeBegin.GetComponent<BridgeBegin>(), go => ((Bridge)go).World == resources && ((Bridge)go).Side == side);

        // Side must be set before Build, which switches on it.
        bridgeBegin.Side = side;
        bridgeBegin.Build(common,resources);

        return bridgeBegin;
    }

    protected override void Build(CommonResources common, WorldResources resources)
    {
        if (_bridgeBegin == null)
        {
            // Center uses the center part, CenterLeft and CenterRight the side part, and Left and
            // Right fall to the slim side part.
            switch (Side)
            {
                case BridgeSide.Center:
                    _bridgeBegin = Cache.Get(resources.Bridge.BridgeBeginCenterPart.GetComponent<PartBase>());
                    break;

                case BridgeSide.CenterLeft:
                case BridgeSide.CenterRight:
                    _bridgeBegin = Cache.Get(resources.Bridge.BridgeBeginSidePart.GetComponent<PartBase>());
                    break;

                default:
                    _bridgeBegin = Cache.Get(resources.Bridge.BridgeBeginSlimSidePart.GetComponent<PartBase>());
                    break;
            }
        
            _bridgeBegin.transform.parent = transform;
            _bridgeBegin.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
            _bridgeBegin.transform.localPosition = Vector3.zero;
            _bridgeBegin.Enabled = true; 
        }

        // Left-hand sides reuse the right-hand model, mirrored by a negative x scale; otherwise
        // the scale is reset to one, since this runs on every build.
        if (Side == BridgeSide.CenterLeft || Side == BridgeSide.Left)
        {
            _bridgeBegin.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            _bridgeBegin.transform.localScale = Vector3.one;
        }

        base.Build(common,resources);
    }
}
