/*
 * Common base for block parts: Enabled toggles the whole object hierarchy, and DecorPlaces finds
 * every DecorPlace child used to position decorations.
 */
using System;
using UnityEngine;
using MagneticTiles;
using Object = System.Object;

public class PartBase : MonoBehaviour {

    private const string DecorPlaceName = "DecorPlace";

    public bool Enabled
    {
        set { gameObject.SetActiveRecursively(value); }
        get { return gameObject.active; }
    }

    public Transform[] DecorPlaces
    {
        get { return transform.FindChildsRecursively(DecorPlaceName); }
    }
}
