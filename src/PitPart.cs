/*
 * Part type for pit models; its DecorPlaces position a pit's decoration.
 */
using System;
using UnityEngine;
using MagneticTiles;
using Object = System.Object;

public class PitPart : PartBase {
    
}
