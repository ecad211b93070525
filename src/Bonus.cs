/*
 * A collectible that reports contact through two static events: Picked when the player's own
 * collider enters its trigger, and Affected when the player's magnet collider does. Fly detaches
 * it and lets Update pull it toward a target each frame, and OnEnable resets that drag state
 * whenever the object is activated.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using MagneticTiles;

public abstract class Bonus : MonoBehaviour {

	#region Events

	public static event Action<Bonus> Picked;
	public static event Action<Bonus> Affected;

	#endregion

	#region CommonProperties

    public const string BonusTag = "Bonus";

    public int Level { get; private set; }
	public PowerUpType Type { get; protected set; }

    private Transform _dragTarget;
    private bool _dragMode;
    private Vector3 _dragVelocity;
    private float _dragTime;

    private void OnEnable()
    {
        _dragMode = false;
        _dragVelocity = Vector3.zero;
        // Smoothing time restarts at 0.3 s on each activation.
        _dragTime = 0.3f;
    }

	#endregion

	#region Properties

	public bool Enabled
	{
		get { return gameObject.active; }
		private set { gameObject.SetActiveRecursively(value); }
	}

    public BlockBase Parent
	{
	   get { return transform.parent != null ? transform.parent.GetComponent<BlockBase>() : null; }
	}

    public void Fly(Transform target)
    {
        _dragTarget = target;

        _dragMode = true;
        // Unparenting stops Parent from finding a block and lets Update move the bonus in world
        // space.
        transform.parent = null;
    }

    private void Update()
    {
        if(!_dragMode) return;

        var newPosition = Vector3.SmoothDamp(transform.position, _dragTarget.position, ref _dragVelocity, _dragTime);

        // Smoothing time falls by the frame time and is clamped to 0..1, so it reaches 0 after
        // about 0.3 s and the pull toward the target tightens.
        _dragTime = Mathf.Clamp01(_dragTime - Time.deltaTime);
        transform.position = newPosition;
    }

    public virtual void Pick()
	{
        Enabled = false;
	}

	#endregion

	#region Handlers

	private void OnTriggerEnter(Collider other)
	{
		// The player collider is checked first, so a collider matching both checks raises only
		// Picked.
		if (Player.IsMyCollider(other))
		{
			DoPicked();
			return;
		}
	
		if (Player.IsMyMagnetCollider(other))
		{
			DoAffected();
			return;
		}
	}

	#endregion

	#region References

	private void DoPicked()
	{
		if (Picked != null)
            Picked(this);
	}

	private void DoAffected()
	{
		if (Affected != null)
			Affected(this);
	}

    #endregion


	/// <summary>
    /// Init Bonus
    /// </summary>
    public abstract void Init();

    /// <summary>
    /// Init Bonus
    /// </summary>
    /// <param name="level">Index of block</param>
    protected virtual void Init(int level = 0)
    {
        Level = level;
        Enabled = true;
    }

    public void Disable()
    {
        Enabled = false;
    }

    public virtual int Length
    {
        get;
        protected set;
    }

    /// <summary>
    /// Re-queried on each enumeration; a tagged object without a Bonus component yields null.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<Bonus> GetAll { get { return System.Linq.Enumerable.Select(GameObject.FindGameObjectsWithTag(BonusTag), go => go.GetComponent<Bonus>()); } }
}
