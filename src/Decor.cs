/*
 * Decoration part whose Init activates it; SkullDecor extends Init.
 */
using System;
using UnityEngine;
using MagneticTiles;
using Object = System.Object;

public class Decor : PartBase {
	
	public virtual void Init()
    {
        Enabled = true;
    }
}
