/*
 * Drives a camera that follows the player along the current block, using offset sets from a static
 * table and easing between some of them with HOTween. The view setter and the player's crouch, hit
 * and fall handlers only swap the active coefficients. LateUpdate reads those coefficients every
 * frame and smooth-damps both the camera and a look-at point toward targets built from the current
 * block's frame. For tweened views, HOTween animates the public Animated fields by name, and an
 * animation flag makes LateUpdate copy them into the active coefficients.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class PlayerCameraTracker : MonoBehaviour
{
    private const string PlayerTag = "Player";

    /// <summary>
    /// In each entry, y and z are offsets along up and forward from the player's point on the
    /// block. x is not an offset: LateUpdate divides it by the player's speed coefficient and uses
    /// the result as the SmoothDamp smooth time.
    /// </summary>
    public struct CameraTrackingCoeffs
    {
        public Vector3 Position;
        public Vector3 LookAt;
    }

    public enum CameraViewType
    {
        FirstPerson,
        ThirdPerson,
        ThirdPersonStatic,
        ThirdPersonStaticAfterPit,
        Attack,
        ThirdPersonUp
    }

    /// <summary>
    /// Entries are picked by literal index, not by CameraViewType ordinal, and the table has seven
    /// entries for six view types. Index 0 is third person, 1 crouching near a barrier, 2 the
    /// starting view, 3 and 4 (identical) the static views, 5 attack and 6 the raised view.
    /// </summary>
    private static readonly CameraTrackingCoeffs[] CameraTrackingMode = new CameraTrackingCoeffs[]
    {
        new CameraTrackingCoeffs {Position = new Vector3(0.3f, 3.5f, -1f), LookAt = new Vector3(0.3f, 3.1f, 0)},
        new CameraTrackingCoeffs {Position = new Vector3(0.2f, 0.5f, -1f), LookAt = new Vector3(0.2f, 0.5f, 1f)},
        new CameraTrackingCoeffs {Position = new Vector3(0f, 1.496f, 0.645f), LookAt = new Vector3(0, 1.45f, 1f)},
        new CameraTrackingCoeffs {Position = new Vector3(0.3f, 3.5f, -5f), LookAt = new Vector3(0.3f, 3.1f, 1.5f)},
        new CameraTrackingCoeffs {Position = new Vector3(0.3f, 3.5f, -5f), LookAt = new Vector3(0.3f, 3.1f, 1.5f)},
        new CameraTrackingCoeffs {Position = new Vector3(0.3f, 2.5f, 0.5f), LookAt = new Vector3(0.3f, 2.4f, 2f)},
        new CameraTrackingCoeffs {Position = new Vector3(0.3f, 3.5f, -3f), LookAt = new Vector3(0.3f, 3.1f, -2.5f)}
    };

    public static PlayerCameraTracker Instance { get; private set; }

    public Player Player { get; private set; }

    public static bool Enabled { get; set; }

    public event Action<CameraViewType> CameraViewChanged;

    /// <summary>
    /// Only the completion of the tween toward third person changes this, so the getter can differ
    /// from the last value assigned.
    /// </summary>
    private CameraViewType _currentCameraViewType;

    private Vector3 _cameraVelocity;
    private Vector3 _lookAtPosition;
    private Vector3 _lookAtVelocity;

    private CameraTrackingCoeffs _cameraTracker;
    private bool _animationMode;

    [HideInInspector]
    public Vector3 AnimatedPosition;

    [HideInInspector]
    public Vector3 AnimatedLookAt;

    public CameraViewType CurrentCameraViewType
    {
        get
        {
            return _currentCameraViewType;
        }
        // Tweened cases first copy the current coefficients into the Animated fields so the tween
        // starts where the camera is. They then set the target entry, start the eases (one second,
        // or 0.3 s for the raised view) and turn animation mode on. Static cases and the default
        // swap the entry directly and turn it off.
        set
        {
            switch (value)
            {
                case CameraViewType.ThirdPerson:
                    AnimatedPosition = _cameraTracker.Position;
                    AnimatedLookAt = _cameraTracker.LookAt;

                    _cameraTracker = CameraTrackingMode[0];

                    // Only this case has a completion callback, which ends animation mode and
                    // publishes the view change; the attack and raised views stay in animation
                    // mode until another view is set.
                    HOTween.To(this, 1, new TweenParms()
                        .Prop("AnimatedPosition", CameraTrackingMode[0].Position)
                        .OnComplete(OnTweeningTo3RdModeComplete)
                        .Ease(EaseType.EaseInOutQuad));

                    HOTween.To(this, 1, new TweenParms()
                        .Prop("AnimatedLookAt", CameraTrackingMode[0].LookAt)
                        .Ease(EaseType.EaseInOutQuad));

                    _animationMode = true;

                    break;

                case CameraViewType.ThirdPersonStatic:
                    _cameraTracker = CameraTrackingMode[3];
                    _animationMode = false;

                    break;
                case CameraViewType.ThirdPersonStaticAfterPit:
                    _cameraTracker = CameraTrackingMode[4];
                    _animationMode = false;

                    break;
                case CameraViewType.Attack:
                    AnimatedPosition = _cameraTracker.Position;
                    AnimatedLookAt = _cameraTracker.LookAt;

                    _cameraTracker = CameraTrackingMode[5];

                    HOTween.To(this, 1, new TweenParms()
                        .Prop("AnimatedPosition", CameraTrackingMode[5].Position)
                        .Ease(EaseType.EaseInOutQuad));

                    HOTween.To(this, 1, new TweenParms()
                        .Prop("AnimatedLookAt", CameraTrackingMode[5].LookAt)
                        .Ease(EaseType.EaseInOutQuad));

                    _animationMode = true;

                    break;

                case CameraViewType.ThirdPersonUp:
                    AnimatedPosition = _cameraTracker.Position;
                    AnimatedLookAt = _cameraTracker.LookAt;

                    _cameraTracker = CameraTrackingMode[6];

                    HOTween.To(this, 0.3f, new TweenParms()
                        .Prop("AnimatedPosition", CameraTrackingMode[6].Position)
                        .Ease(EaseType.EaseInOutQuad));

                    HOTween.To(this, 0.3f, new TweenParms()
                        .Prop("AnimatedLookAt", CameraTrackingMode[6].LookAt)
                        .Ease(EaseType.EaseInOutQuad));

                    _animationMode = true;

                    break;

                default:
                    _animationMode = false;
                    _cameraTracker = CameraTrackingMode[2];
                    break;
            }
        }
    }

    public void SetCameraStillPosition()
    {
        _cameraTracker = CameraTrackingMode[0];
    }

    private void OnTweeningTo3RdModeComplete()
    {
        camera.nearClipPlane = 0.3f;

        _currentCameraViewType = CameraViewType.ThirdPerson;
        OnCameraViewChanged(_currentCameraViewType);

        _animationMode = false;
    }

    private void OnCameraViewChanged(CameraViewType cameraViewType)
    {
        if (CameraViewChanged != null)
            CameraViewChanged(cameraViewType);
    }

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
        {
            Destroy(gameObject);
            Debug.LogError("PlayerCameraTracker Singleton: 2 Instances");
            return;
        }

        var player = GameObject.FindGameObjectWithTag(PlayerTag);
        if (player)
        {
            Player = player.GetComponent<Player>();
            Player.Crouched += PlayerCrouched;
            Player.Crouching += PlayerCrouching;
            Player.Hit += PlayerHit;
            Player.Fall += PlayerFall;
        }

        Enabled = true;
        // With the overwrite manager on, a new tween on a property that is already tweening
        // replaces the older one, so quick view changes do not leave two tweens driving the
        // Animated fields.
        HOTween.EnableOverwriteManager();

        _cameraTracker = CameraTrackingMode[2];
        AnimatedPosition = _cameraTracker.Position;
        AnimatedLookAt = _cameraTracker.LookAt;
    }

    private void PlayerFall(Player player, BlockBase blockBase)
    {
        _cameraTracker = CameraTrackingMode[3];
    }

    private void PlayerHit(Player player, BlockBase blockBase)
    {
        _cameraTracker = CameraTrackingMode[3];
    }

    /// <summary>
    /// Switches to the low entry and hides the hound prefab only when the current block or one of
    /// the next two is a barrier; with no next block nothing changes.
    /// </summary>
    private void PlayerCrouching()
    {
        var next = Player.CurrentBlock.Next;
        if(next != null)
        {
            var nextNext = next.Next;
            if(Player.CurrentBlock is Barrier || next is Barrier || nextNext is Barrier)
            {
                _cameraTracker = CameraTrackingMode[1];
                HoundController.Instance.PrefabState(false);
            }
        }
    }

    private void PlayerCrouched()
    {
        _cameraTracker = CameraTrackingMode[0];
        if(HoundController.Instance.Enabled)
            HoundController.Instance.PrefabState(true);
    }

    private void LateUpdate()
    {
        if(!Enabled)
            return;

        // Keeping only the player's local z and converting it through the block transform gives a
        // point on the block's centerline level with the player, so sideways shifts do not swing
        // the camera.
        var localPos = new Vector3(0, 0, Player.transform.localPosition.z);
        var blockGlobalPos = Player.CurrentBlock.transform.TransformPoint(localPos);

        if(_animationMode)
        {
            _cameraTracker.Position = AnimatedPosition;
            _cameraTracker.LookAt = AnimatedLookAt;
        }

        // Example with entry 0 and a speed coefficient of 1.5: the target is that point plus 3.5
        // along the player's up and -1 along the block's forward, reached with a smooth time of
        // 0.3 / 1.5 = 0.2 s. Entry 2 has x = 0, so the camera follows with effectively no lag.
        transform.position = Vector3.SmoothDamp(transform.position,
            blockGlobalPos + Player.transform.up * _cameraTracker.Position.y + Player.CurrentBlock.transform.forward * _cameraTracker.Position.z,
            ref _cameraVelocity,
            _cameraTracker.Position.x / Player.Instance.CurrentSpeedCoeficient);

        // The look-at target uses the block's up rather than the player's, and its smoothed
        // position persists in a field so it lags like the camera.
        _lookAtPosition = Vector3.SmoothDamp(_lookAtPosition,
            blockGlobalPos + Player.CurrentBlock.transform.forward * _cameraTracker.LookAt.z + Player.CurrentBlock.transform.up * _cameraTracker.LookAt.y,
            ref _lookAtVelocity,
            _cameraTracker.LookAt.x / Player.Instance.CurrentSpeedCoeficient);

        transform.LookAt(_lookAtPosition);
    }
}
