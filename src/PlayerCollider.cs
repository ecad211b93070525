/*
 * Keeps the collider's own animation in step with the player model, starting with the run clip on
 * Awake. Each model clip name announced through PlayerModelController's static events is mapped to
 * a matching collider clip. When jump or crouch-end finishes, the collider returns to run even
 * without a following start event.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(Collider))]
public class PlayerCollider : MonoBehaviour
{
    public const string JumpColliderAnimation = "JumpCollider";
    public const string CrouchColliderBegin = "CrouchColliderBegin";
    public const string CrouchColliderLoop = "CrouchColliderLoop";
    public const string CrouchColliderEnd = "CrouchColliderEnd";
    public const string RunColliderAnimation = "RunCollider";

    private Collider _playerCollider;

    private void Awake()
    {
        animation.Play(RunColliderAnimation);
    }

    /// <summary>
    /// Subscribing here and removing in OnDisable matters because the events are static and would
    /// otherwise keep calling into a disabled or destroyed component.
    /// </summary>
    private void OnEnable()
    {
        PlayerModelController.AnimationClipStarted += PlayerModelControllerOnAnimationClipStarted;
        PlayerModelController.AnimationClipFinished += PlayerModelControllerOnAnimationClipFinished;
    }

    private void OnDisable()
    {
        PlayerModelController.AnimationClipStarted -= PlayerModelControllerOnAnimationClipStarted;
        PlayerModelController.AnimationClipFinished -= PlayerModelControllerOnAnimationClipFinished;
    }

    private void PlayerModelControllerOnAnimationClipStarted(string animationName)
    {
        // Names with no case here, such as stumble or attack clips, leave the current collider
        // clip playing.
        switch (animationName)
        {
            case PlayerModelController.Run:
            case PlayerModelController.Idle:
                animation.Play(RunColliderAnimation);
                break;
            case PlayerModelController.Jump:
                animation.Play(JumpColliderAnimation);
                break;
            case PlayerModelController.CrouchBegin:
                animation.Play(CrouchColliderBegin);
                break;
            case PlayerModelController.CrouchLoop:
                animation.Play(CrouchColliderLoop);
                break;
            case PlayerModelController.CrouchEnd:
                animation.Play(CrouchColliderEnd);
                break;
        }
    }

    private void PlayerModelControllerOnAnimationClipFinished(string animationName)
    {
        switch (animationName)
        {
            case PlayerModelController.Jump:
            case PlayerModelController.CrouchEnd:
                animation.Play(RunColliderAnimation);
                break;
        }
    }
}
