/*
 * Base for track obstacles: subclasses supply a Width and extend Init, which records the bands and
 * activates the object. Entering its trigger raises the shared static Hit event, but only for
 * colliders that Player.IsMyCollider accepts.
 */
using UnityEngine;

public abstract class Obstacle : MonoBehaviour
{
    #region Public
    
    public abstract int Width { get; }
    
    /// <summary>
    /// Because Hit is static, one subscriber hears hits from every obstacle instance.
    /// </summary>
    public static event System.Action Hit;
    
    public virtual void Init(Range bands)
    {
        Bands = bands;
        Enabled = true;
    }
    
    public bool Enabled
    {
        get { return gameObject.active; }
        set { gameObject.SetActiveRecursively(value); }
    }
    
    #endregion
    
    #region Event Handlers
    
    private static void OnHit(Collider coll)
    {
        if (Hit != null && Player.IsMyCollider(coll))
        {
            Hit();
        }
    }
    
    #endregion
    
    #region Unity Messages
    
    private void OnTriggerEnter(Collider other)
    {
        OnHit(other);
    }
    
    #endregion

    #region Private And Protected
    
    public Range Bands { get; private set; }
    
    #endregion
}
