/*
 * Part type for the cliffs that BlockBase.Build attaches to each block.
 */
using System;
using UnityEngine;
using MagneticTiles;
using Object = System.Object;

public class Cliffs : PartBase {
    
}
