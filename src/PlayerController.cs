/*
 * Turns device input into player actions. FixedUpdate averages tilt over a short window and passes
 * it to Player.Shift, and finger drags arrive through FingerGestures events that are subscribed
 * only while the component is enabled. In barrier mode, a vertical drag past a screen-relative
 * distance makes the player jump or crouch. In other modes, drag points are raycast to slice
 * targets and move a trail cursor. A slice sets a flag that blocks barrier swipes until the next
 * drag begins in barrier mode.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof (Player))]
public class PlayerController : MonoBehaviour
{
    private const int AcceleratorSamplesCount = 10;
    public   static    float     MoveThreshold   = 0.13f;
    private const float MaxMoveThreshold = 0.28f;
    private const float ShiftCorrection = 0.3f;
    private const float ThresholdStep = 0.01f;
    	
    public static PlayerController Instance { get; private set; }

	public float JumpCrouchSwipeAngle = 10.0f;

    public static GameMode GameMode { get; set; }

    public bool SliceCursorEnabled
    {
        get
        {
            return _sliceCursor.GetComponent<TrailRenderer>().enabled;
        }

        set
        {
            _sliceCursor.GetComponent<TrailRenderer>().enabled = value;
        }
    }

    private float _shiftVelocity = 2.6f;
    /// <summary>
    /// Sliding window of the last ten clamped tilt samples; ResetShift prefills it with zeros so
    /// the first readings are damped.
    /// </summary>
    private readonly Queue<float> _acceleratorValues = new Queue<float>(AcceleratorSamplesCount);

    private float _iPx;
    private float _lastThreshold;
    private Player _player;
    private GameObject _sliceCursor;
    private bool _stillSlicing;
    /// <summary>
    /// Accumulated vertical drag since the drag started or since the last triggered jump or crouch.
    /// </summary>
    private float _swipeLength;
    private float _swipeLimit;
    private float _oldValue;
    public Camera CameraUI { get; private set; }

    private void FingerGesturesOnDragBegin(Vector2 fingerPos, Vector2 startPos)
    {
        _swipeLength = 0f;

        if (GameMode == GameMode.Barriers)
        {
            _stillSlicing = false;
        }
    }

    private void FingerGesturesOnDragMove(Vector2 fingerPos, Vector2 delta)
    {
        switch (GameMode)
        {
            case GameMode.Barriers:
                if (_stillSlicing)
                    return;

                // Positive y is upward on screen. Example with a 1920-pixel screen: the limit is
                // 57.6, so upward drags summing past it jump and downward ones crouch. The sum
                // then restarts, so one long drag can trigger again. Both actions are skipped
                // under the Boost power-up.
                _swipeLength += delta.y;
                if (Mathf.Abs(_swipeLength) > _swipeLimit)
                {
                    if (_swipeLength > 0f)
                    {
                        if (_player.PowerUpType != PowerUpType.Boost)
                            _player.Jump();
                    }
                    else
                    {
                        if (_player.PowerUpType != PowerUpType.Boost)
                            _player.Crouch();
                    }
                    _swipeLength = 0f;
                }
                break;

            default:
                if (_sliceCursor != null && CameraUI != null)
                {
                    // Samples three points: the current finger position and points one and two
                    // thirds of the way back along this frame's delta, so fast drags do not skip
                    // over thin colliders.
                    for (int i = 0; i < 3; i++)
                    {
                        var newPos = fingerPos - (float) i*delta/3f;
                        Ray ray = Camera.mainCamera.ScreenPointToRay(newPos);

                        var hits = new List<RaycastHit>();
                        hits.AddRange(Physics.RaycastAll(ray));

                        if (hits.Any(h => h.collider.name == "WeaponCollider")
                            && _player.SwordInArm
                            )
                        {
                            _sliceCursor.transform.position = CameraUI.ScreenToWorldPoint(new Vector3(newPos.x, newPos.y, 20f));
                            _stillSlicing = true;

                            if (_player.ActionType != PlayerActionType.Attack && _player.ActionType != PlayerActionType.Stumble)
                                _player.Attack();

                            // Only gargoyle-tagged hits still in the weapon's target set are
                            // sliced, and each is removed from that set so later samples do not
                            // slice it again.
                            var hitObjects = from j in hits
                                where j.collider.tag == Gargoyle.Tag && Weapon.Targets.Contains(j.collider.gameObject)
                                select j;

                            foreach (var j in hitObjects)
                            {
                                _player.OnSlice(j.collider.gameObject);
                                Weapon.RemoveFromTargets(j.collider.gameObject);
                            }
                        }
                    }
                }
                break;
        }
    }

    private void ResetShift()
    {
        _acceleratorValues.Clear();
        for (int i = 0; i < AcceleratorSamplesCount; i++)
            _acceleratorValues.Enqueue(0f);
        _oldValue = 0f;
        _lastThreshold = 0f;
    }

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
        {
            Destroy(gameObject);
            Debug.LogError("PlayerController Singleton: 2 Instances");
            return;
        }

        GameMode = GameMode.Barriers;
        _player = GetComponent<Player>();

        _sliceCursor = GameObject.Find("SliceTrail");
        CameraUI = GameObject.Find("CameraUI").camera;

        _swipeLimit = Screen.height * 0.03f;
     // Tilt sensitivity scales with the stored setting; a Tilt of 1 keeps the base 2.6.
     _shiftVelocity = 2.6f * Storage.Tilt;
    }

    private void FixedUpdate()
    {
        // Example: acceleration 0.5 times sensitivity 2.6 gives 1.3, which is clamped to 1; added
        // to a window of nine zeros, it gives an average of 0.1.
        float x = enabled ? Mathf.Clamp(Input.acceleration.x*_shiftVelocity, -1.0f, 1.0f) : 0.0f;

        if (enabled)
        {
            _acceleratorValues.Enqueue(x);
            while (_acceleratorValues.Count > AcceleratorSamplesCount)
                _acceleratorValues.Dequeue();

            var average = _acceleratorValues.Average();

            // Do not invoke Shift callback if the new value coincide with the old one.
            if (Mathf.Approximately(average, _oldValue))
                return;

            _player.Shift(average);

            _oldValue = average;
        }
    }

    private void OnDisable()
    {
        FingerGestures.OnDragMove -= FingerGesturesOnDragMove;
        FingerGestures.OnDragBegin -= FingerGesturesOnDragBegin;
    }

    private void OnEnable()
    {
        ResetShift();

        FingerGestures.OnDragMove += FingerGesturesOnDragMove;
        FingerGestures.OnDragBegin += FingerGesturesOnDragBegin;
    }
}
