/*
 * Part type with no behaviour beyond PartBase's enabling and decor places.
 */
using System;
using UnityEngine;
using Object = System.Object;

public class Pillar : PartBase {
    
}
