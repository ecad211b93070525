/*
 * Enabled mirrors the object's active flag; setting it switches children too.
 */
using UnityEngine;

public class MagnetCollider : MonoBehaviour
{
    public bool Enabled
    {
        get { return gameObject.active; }
        set { gameObject.SetActiveRecursively(value); }
    }
}
