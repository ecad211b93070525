/*
 * Part type for the lava plane each block attaches and joins.
 */
using UnityEngine;
using MagneticTiles;

public class Lava : PartBase {
    
}
