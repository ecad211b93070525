/*
 * Decoration that, once activated, turns to a random direction facing back along -z and toward x =
 * 0.
 */
using System;
using UnityEngine;
using MagneticTiles;
using Object = System.Object;

public class SkullDecor : Decor {

    public override void Init()
    {
        base.Init();

        // Left of x = 0 the x component is positive, otherwise it is negative; z is never
        // positive.
        transform.localRotation = Quaternion.LookRotation(transform.localPosition.x < 0
                                                          ? new Vector3(UnityEngine.Random.value, 0, -UnityEngine.Random.value)
                                                          : new Vector3(-UnityEngine.Random.value, 0, -UnityEngine.Random.value));
    }
}
