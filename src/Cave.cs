/*
 * Cave block: BuildCave takes any cached Cave, with no world filter, and runs the shared block
 * build.
 */
using UnityEngine;
using MagneticTiles;
using Object = System.Object;


public class Cave : BlockBase {

    public static Cave BuildCave(CommonResources common, WorldResources resources)
    {
        var cave = Cache.Get(common.Cave.GetComponent<Cave>());
        cave.Build(common, resources);

        return cave;
    }
}
