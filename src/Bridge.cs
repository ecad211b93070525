/*
 * Base for bridge blocks, with a builder that hands out a bridge of fixed length one segment at a
 * time, all on one side: a BridgeBegin first, a BridgeEnd last and BridgeMiddle segments between.
 */
using UnityEngine;
using System;
using Object = System.Object;

// Content scripts

public abstract class Bridge : BlockBase {

    #region Builder

    public class BridgeBuilder
    {
        private readonly int _length;
        private int _count;

        public BridgeBuilder(BridgeSide side, int length)
        {
            Side = side;
            _length = length;
        }

        public BridgeSide Side { get; private set; }

        public Bridge Build(CommonResources common, WorldResources resources)
        {
            // Length 3 gives Begin, Middle, End; length 2 gives Begin, End; length 1 gives only a
            // Begin; length 0 or less throws on the first call.
            if (IsBuildingEnded) throw new InvalidOperationException("Bridge building already finished!");
            
            Bridge bridge;
            if (_count == 0)
            {
                bridge = BridgeBegin.BuildBridge(common, resources, Side);
            }
            else if (_count == _length - 1)
            {
                bridge = BridgeEnd.BuildBridge(common, resources, Side);
            }
            else
            {
                bridge = BridgeMiddle.BuildBridge(common, resources, Side);
            }
            _count++;
            return bridge;
        }

        public bool IsBuildingEnded { get { return _count > _length - 1; } }
    }

    #endregion

    #region CommonProperties

    public enum BridgeSide : int
    {
        CenterLeft = 0,
        Center = 1,
        CenterRight = 2,
        Left = 3,
        Right = 4,
    }

    public BridgeSide Side { get; protected set; }

    #endregion

}
