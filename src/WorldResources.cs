/*
 * Holds GameObject arrays, a set of bridge parts, a world type and a lava material as public
 * fields that Unity serializes and shows in the Inspector; it has no logic.
 */
using UnityEngine;

[System.Serializable]
public class WorldResources : MonoBehaviour
{
    /// <summary>
    /// Without this attribute Unity would not serialize the nested class, so the Bridge field's
    /// parts would not be saved or shown in the Inspector.
    /// </summary>
    [System.Serializable]
    public class BridgeHolder
    {
        public PartBase BridgeBeginCenterPart;
        public PartBase BridgeBeginSidePart;
        public PartBase BridgeEndCenterPart;
        public PartBase BridgeEndSidePart;
        public PartBase BridgeMiddleCenterPart;
        public PartBase BridgeMiddleSidePart;
        public PartBase BridgeBeginSlimSidePart;
        public PartBase BridgeEndSlimSidePart;
        public PartBase BridgeMiddleSlimSidePart;
    }

    public GameObject[] Barriers;
    public BridgeHolder Bridge;
    public GameObject[] Cliffs;
    public GameObject[] Pits;
    public GameObject[] Roads;
    public RoadBuilder.WorldTypes Type;
    public Material LavaMaterial;
}
