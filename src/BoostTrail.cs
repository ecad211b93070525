/*
 * Enabled reads the object's active flag and sets it recursively, so children follow.
 */
using UnityEngine;

public class BoostTrail : MonoBehaviour
{
    public bool Enabled
    {
        get { return gameObject.active; }
        set { gameObject.SetActiveRecursively(value); }
    }
}
