/*
 * Drives the runner character. Each frame, Update moves it forward along its current block at
 * _speed, pulls its local x toward a lateral target and sets its height from jump values. Static
 * BlockBase events, subscribed in Awake and removed in OnDisable, reparent it to each block it
 * enters and report barrier hits, pit falls and exits. Clip start and finish callbacks from
 * PlayerModelController set ActionType and switch sounds, so run, jump and crouch state follows
 * the animations rather than the input methods. Power-ups change speed and visuals and count down
 * one unit per exited block, while IsDied gates movement and most outgoing events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
public class Player : MonoBehaviour
{
    /// <summary>
    /// Crouch applies the crouch size; Run and OnCrouchLoopCheck restore the run size.
    /// </summary>
    private static readonly Vector2 CrouchShadowSize = new Vector2(0.8f, 1.5f);
    private static readonly Vector2 RunShadowSize = new Vector2(0.8f, 0.5f);
    // Boost setup
    private const float BoostCoeficient = 2.5f;

    // Jump animation height
    public float JumpHeight;
    private const int DefaultPowerUpEstimate = 25;
    // Speed setup
    private const float DefaultSpeed = 12f;

    public int ResurrectionEstimate;
    // Player speed change after stumbling
    public int SpeedDecrement;

    /// <summary>
    /// Awake uses this fallback when SpeedDecrement is left at zero.
    /// </summary>
    private const int DefaultSpeedDecrement = 4;
    /// <summary>
    /// Seconds between blink toggles in WaitToBonusExpire; the Swish clip also receives it as an
    /// extra argument.
    /// </summary>
    private const float BlinkStep = 0.2f;

    public GameObject Wings;
    /// <summary>
    /// AnimationClipFinished dequeues and runs at most one action each time a model clip finishes;
    /// PushInSword discards anything pending.
    /// </summary>
    private Queue<Action> _animationQueue;
    /// <summary>
    /// Jump stores the local y here; Update sets y to _baseHeight + JumpHeight, and the start of a
    /// Run or RunFist clip zeroes both.
    /// </summary>
    private float _baseHeight;
    private PowerUpType _currentPowerUpType;
    /// <summary>
    /// Target local x in block space. Shift stores the input scaled by half the block width, and
    /// Update closes the gap.
    /// </summary>
    private float _deviation;
    private Dust _dust;
    private FallScript _fallScript;
    /// <summary>
    /// Set from a Magnet bonus and reset to 1 when the magnet ends; AddGold multiplies by it.
    /// </summary>
    private int _goldMultiplier = 1;
    /// <summary>
    /// Set by SpeedSlow and cleared by OnFullSpeedGained, so FullSpeedGained fires once per
    /// slowdown.
    /// </summary>
    private bool _isSpeedSlowed;
    private MagnetAura _magnetAura;
    private MagnetCollider _magnetCollider;
    private PlayerModelController _model;
    private float _currentSpeedCoeficient;
    private PlayerController _playerController;
    private Shadow _shadow;
    private Vector3 _shift;
    // Player speed
    private float _speed;
    private BoostTrail _boostTrail;
    public event Action Crouching;
    public event Action Crouched;
    public event Action<Player, BlockBase> Hit;
    public event Action<Player, BlockBase> Fall;
    public event Action<BlockBase> EnterBlock;
    public event Action<Player, BlockBase> ExitBlock;
    public event Action FullSpeedGained;
    public event Action<bool> Stumbled;
    public event Action<int> Run50M;
    public event Action<GameObject> Sliced;
    public event Action<PowerUpType> PowerUpEnded;
    public event Action FintStart;
    public event Action FintFinished;

    /// <summary>
    /// During Boost this is fixed at 2.5 whatever the coefficient is; otherwise it is the
    /// coefficient. For example, with a coefficient of 1.2 it gives 1.2 normally and 2.5 while
    /// boosted.
    /// </summary>
    private float AnimationSpeedCoef
    {
        get
        {
            return PowerUpType == PowerUpType.Boost
                ? BoostCoeficient
                : CurrentSpeedCoeficient;
        }
    }

    public float PowerUpEstimate { get; set; }

    public float CurrentSpeedCoeficient
    {
        get { return _currentSpeedCoeficient; }
        // During Boost only the stored value changes; speed and animation speeds pick it up when
        // PowerUpOff ends the boost. Otherwise a coefficient of 1.5 gives _speed = 12 * 1.5 = 18.
        set
        {
            _currentSpeedCoeficient = value;
            if (PowerUpType != PowerUpType.Boost)
            {
                SetAnimationSpeed();
                _speed = DefaultSpeed*CurrentSpeedCoeficient;
            }
        }
    }

    public PlayerActionType ActionType { get; private set; }

    public bool ControllerEnabled
    {
        get { return _playerController.enabled; }
        set { _playerController.enabled = value; }
    }

    public BlockBase CurrentBlock { get; private set; }

    public int Gold { get; private set; }

    // Singleton
    public static Player Instance { get; private set; }

    public bool IsDied { get; private set; }

    public bool IsRessurectionOn { get; set; }

    public PowerUpType PowerUpType
    {
        get { return _currentPowerUpType; }
    }

    /// <summary>
    /// Transforms the player's local x and z, with y forced to 0, into world space, giving the
    /// ground point under the player whatever the jump height. It needs CurrentBlock to be set.
    /// </summary>
    public Vector3 Projection
    {
        get
        {
            return
                CurrentBlock.transform.TransformPoint(new Vector3(transform.localPosition.x, 0,
                    transform.localPosition.z));
        }
    }

    public float RunningDistance { get; private set; }
    public bool SwordInArm { get; private set; }

    public Vector3 VelocityVector { get; set; }

    /// <summary>
    /// Returns the amount actually credited; for example, 5 with a magnet multiplier of 2 adds 10
    /// and returns 10.
    /// </summary>
    public int AddGold(int amount)
    {
        amount *= _goldMultiplier;
        Gold += amount;
        return amount;
    }

    public void Attack()
    {
        _model.animation.Play("RunAttack");
    }

    public void Catched()
    {
        IsDied = true;
    }

    /// <summary>
    /// Works only from Run. ActionType becomes Crouch later, when the CrouchBegin clip-start
    /// callback fires, not in this method.
    /// </summary>
    public void Crouch()
    {
        if (ActionType == PlayerActionType.Run)
        {
            _model.animation.Play("CrouchBegin");
            _model.animation.PlayQueuedWithSpeed("CrouchLoop", AnimationSpeedCoef);
            _dust.Play();
            _shadow.Size = CrouchShadowSize;
            OnCrouching();
        }
    }

    /// <summary>
    /// Ends the crouch effects and raises Crouched, which is suppressed while IsDied.
    /// </summary>
    private void CrouchFinished()
    {
        _dust.Stop();
        OnCrouched();
    }

    /// <summary>
    /// Both root and model animations stop before the fall. FallScript receives 40% of the current
    /// velocity, and SecondStumble then cuts speed and plays the fall clip unless resurrection is
    /// on.
    /// </summary>
    public void FallDown()
    {
        animation.Stop();
        _model.animation.Stop();
        IsDied = true;
        if (!IsRessurectionOn)
        {
            _fallScript.Fall(VelocityVector*0.4f, 0.5f, -5f);
        }
        else
        {
            _fallScript.FallWithResurrection(VelocityVector*0.4f, 0.5f, 1f);
        }
        SecondStumble();
    }

    /// <summary>
    /// Tweens local y to 0 over 0.5 s so a mid-jump hit lands, and sets IsDied so Update stops
    /// moving the player.
    /// </summary>
    public void HitBarrier()
    {
        animation.Stop();
        _model.animation.Stop();
        _model.animation.Play("FallBack");
        iTween.MoveTo(gameObject,
            iTween.Hash("y", 0,
                "time", 0.5f,
                "islocal", true));
        IsDied = true;
    }

    public void Idle()
    {
        // Do not remove. Otherwise we have weird problems
        _model.animation.Play("Run");
        // Sampling Run applies its pose at once before Idle starts; the root's own Animation is
        // stopped as well.
        _model.animation.Sample();
        _model.animation.Play("Idle");
        animation.Stop();
    }

    /// <summary>
    /// Leaves IsDied true so Update holds still until the delayed Run clears it 0.5 s later.
    /// Assigning the coefficient through the property resets _speed to 12 unless Boost is active.
    /// PushInSword also clears pending queued actions and weapon targets.
    /// </summary>
    public void Init(BlockBase currentBlock, Vector3 position)
    {
        IsDied = true;
        CurrentSpeedCoeficient = 1;

        this.DelayedStart(Run, 0.5f);
        CurrentBlock = currentBlock;
        transform.parent = CurrentBlock.transform;
        transform.localPosition = position;
        RunningDistance = 0;
        Gold = 0;
        _deviation = 0;
        PushInSword();
        IsRessurectionOn = false;
        Wings.SetActiveRecursively(false);
    }

    public void Init(BlockBase currentBlock)
    {
        Init(currentBlock, Vector3.zero);
    }

    /// <summary>
    /// Both helpers read Instance, so they need a live registered Player.
    /// </summary>
    public static bool IsMyCollider(Collider other)
    {
        return Instance.collider == other;
    }

    public static bool IsMyMagnetCollider(Collider other)
    {
        return Instance._magnetCollider.collider == other;
    }

    public void Jump()
    {
        // Allowed from Run, or from Crouch unless the current block is a Barrier. A crouch left
        // this way raises Crouched first.
        if (ActionType == PlayerActionType.Run || // Jump after run
            (ActionType == PlayerActionType.Crouch && !(CurrentBlock is Barrier))) // If crouch before
                                                                                  // Jump on Barrier is forbidden
        {
            if (ActionType == PlayerActionType.Crouch)
            {
                CrouchFinished();
            }
            _baseHeight = transform.localPosition.y;

            // The Jump clip keeps its own speed because SetAnimationSpeed skips it; Run is queued
            // after it at the current rate. The shadow is hidden until AnimationClipFinished sees
            // Jump end.
            _model.animation.Play("Jump");
            _model.animation.PlayQueuedWithSpeed("Run", AnimationSpeedCoef);
            _shadow.Enabled = false;
        }
    }

    /// <summary>
    /// BlockBase.Hit is static and fires for any collider, so only this player's collider counts;
    /// DoHit checks power-ups and IsDied again.
    /// </summary>
    private void OnBarrierHit(BlockBase block, Collider collider1)
    {
        if (_currentPowerUpType != PowerUpType.Invisibility &&
            _currentPowerUpType != PowerUpType.Invisibility &&
            collider1 == collider)
        {
            DoHit(block);
        }
    }

    private void OnBlockEnter(BlockBase block, Collider collider1)
    {
        if (collider1 != collider)
        {
            return;
        }
        // Boost steers by itself. It looks ahead from CurrentBlock before that is replaced,
        // jumping if either of the next two blocks is a Pit, otherwise crouching if either is a
        // Barrier.
        if (_currentPowerUpType == PowerUpType.Boost)
        {
            BlockBase nextCandidate = CurrentBlock.Next;
            if (nextCandidate != null)
            {
                if (nextCandidate is Pit || nextCandidate.Next is Pit)
                {
                    Jump();
                }
                else if (nextCandidate is Barrier ||
                         nextCandidate.Next is Barrier)
                {
                    Crouch();
                }
            }
        }
        // Reparenting and resetting the local rotation make Update's local forward movement follow
        // the new block's orientation.
        CurrentBlock = block;
        transform.parent = block.transform;
        transform.localRotation = Quaternion.LookRotation(Vector3.forward);

        DoEnterBlock(block);
    }

    /// <summary>
    /// PowerUpEstimate counts block exits. For example, with a length of 3, the first three exits
    /// take it to 0 and the fourth raises PowerUpEnded. The event repeats on every later exit while
    /// the type stays set, because this handler does not switch the power-up off.
    /// </summary>
    private void OnBlockExit(BlockBase block, Collider collider1)
    {
        if (collider1 == collider)
        {
            DoExitBlock(block);


            if (PowerUpEstimate > 0)
            {
                PowerUpEstimate--;
            }
            else if (Mathf.Abs(PowerUpEstimate) < 1e-5 && _currentPowerUpType != PowerUpType.None)
            {
                OnPowerUpEnded(_currentPowerUpType);

            }
        }
    }

    // If player tapped on screen, but missed crouching loop animation
    private void OnCrouchLoopCheck()
    {
        // On a Barrier block the crouch continues; elsewhere the crouch is ended and running
        // resumes with the run shadow.
        if (!(CurrentBlock is Barrier))
        {
            _model.animation.Stop();
            _model.animation.Play("CrouchEnd");
            _model.animation.PlayQueuedWithSpeed("Run", AnimationSpeedCoef);
            _shadow.Size = RunShadowSize;
            CrouchFinished();
        }
    }

    /// <summary>
    /// Pits are ignored under Invisibility or Boost, for other colliders, and once the player is
    /// dead.
    /// </summary>
    private void OnPitFall(BlockBase block, Collider collider1)
    {
        if (_currentPowerUpType != PowerUpType.Invisibility &&
            _currentPowerUpType != PowerUpType.Boost &&
            collider1 == collider && !IsDied)
        {
            DoFall(block);
        }
    }

    /// <summary>
    /// Without immediately, Boost waits out a crouch or jump and Invisibility waits until no
    /// Barrier or Pit is current or next. Each re-calls this method when the next block is entered.
    /// If there is no next block, nothing is scheduled and the power-up stays. Magnet always ends
    /// at once.
    /// </summary>
    public void PowerUpOff(bool immediately = false)
    {
        switch (_currentPowerUpType)
        {
            case PowerUpType.Boost:
                if (!immediately
                    && (ActionType == PlayerActionType.Crouch ||
                        ActionType == PlayerActionType.Jump))
                {
                    if (CurrentBlock.Next != null)
                    {
                        CurrentBlock.Next.EnterBlockActions.Add(() => PowerUpOff());
                    }
                    return;
                }
                // The type is set to None before SetAnimationSpeed so AnimationSpeedCoef returns
                // the coefficient instead of 2.5.
                _speed = DefaultSpeed*CurrentSpeedCoeficient;
                _currentPowerUpType = PowerUpType.None;
                SetAnimationSpeed();
                _model.SetModelMaterial(_model.Normal);
                _boostTrail.Enabled = false;
                break;
            case PowerUpType.Magnet:
                _magnetCollider.Enabled = false;
                _magnetAura.Enabled = false;
                _goldMultiplier = 1;
                Audio.Instance.StopAudioClip(AudioContainer.Instance.Magnet);
                break;
            case PowerUpType.Invisibility:
                if (!immediately && (CurrentBlock is Barrier ||
                                     CurrentBlock is Pit ||
                                     CurrentBlock.Next is Barrier ||
                                     CurrentBlock.Next is Pit))
                {
                    if (CurrentBlock.Next != null)
                    {
                        CurrentBlock.Next.EnterBlockActions.Add(() => PowerUpOff());
                    }
                    return;
                }
                _model.SetModelMaterial(_model.Normal);
                _shadow.Enabled = true;
                break;
        }

        // This tail also runs when no power-up is active, which then only resets the visuals and
        // the estimate.
        StopBlinkMonitoring();
        PowerUpEstimate = 0;
        _currentPowerUpType = PowerUpType.None;
    }

    /// <summary>
    /// Cancels anything pending in the animation queue and restarts running with the
    /// sword-sheathing clip.
    /// </summary>
    public void PushInSword()
    {
        SwordInArm = false;
        _model.animation.Stop();
        _animationQueue.Clear();
        _model.animation.Play("RunPushInSword");
        _model.animation.PlayQueuedWithSpeed("Run", AnimationSpeedCoef);
        Weapon.Targets.Clear();
    }

    public void Reset()
    {
        ControllerEnabled = true;
        _playerController.SliceCursorEnabled = true;
    }

    public void Resurrect()
    {
        // Makes the rigidbody kinematic again and clears IsDied so Update resumes moving the
        // player.
        rigidbody.isKinematic = true;
        IsDied = false;
    }

    /// <summary>
    /// Clears IsDied so Update moves the player. In Boost the Run clip speed is multiplied by 2.5
    /// on top of its current value. The root Animation plays RunCollider.
    /// </summary>
    public void Run()
    {
        IsDied = false;
        if (_currentPowerUpType == PowerUpType.Boost)
        {
            _model.animation["Run"].speed *= BoostCoeficient;
        }
        _model.animation.Play("Run");
        animation.Stop();
        animation.Play("RunCollider");
        _shadow.Size = RunShadowSize;
    }

    /// <summary>
    /// Slows the player and stops the model clip; the fall clip plays only without resurrection,
    /// chosen by whether a gargoyle caused the hit.
    /// </summary>
    public void SecondStumble(bool isGargoyleHit = false)
    {
        SpeedSlow();
        _model.animation.Stop();
        if (!IsRessurectionOn)
        {
            _model.animation.Play(isGargoyleHit ? "FallTurnBack" : "StumbleFall");
        }
    }

    // Set animation speed, wich controls animation playing speed
    private void SetAnimationSpeed(bool includeJump = false)
    {
        // Root clips other than JumpCollider get the current rate, and JumpCollider is included
        // only when includeJump is true. Every model clip except Jump gets it too.
        foreach (AnimationState animationState in animation)
        {
            if (animationState != null)
            {
                if (includeJump || animationState.name != "JumpCollider")
                {
                    animationState.speed = AnimationSpeedCoef;
                }
            }
        }
        foreach (AnimationState animationState in _model.animation)
        {
            if (animationState != null && animationState.name != "Jump")
            {
                animationState.speed = AnimationSpeedCoef;
            }
        }
    }

    /// <summary>
    /// true shows the default look (aura, trail and special material off); false shows the look of
    /// the current power-up.
    /// </summary>
    public void Blink(bool isDefault)
    {
        if (isDefault)
        {
            _magnetAura.Enabled = false;
            _boostTrail.Enabled = false;
            _model.SetModelMaterial(_model.Normal);
        }
        else
        {
            switch (_currentPowerUpType)
            {
                case PowerUpType.Magnet:
                    _magnetAura.Enabled = true;
                    break;
                case PowerUpType.Boost:
                    _model.SetModelMaterial(_model.Boost);
                    _boostTrail.Enabled = true;
                    break;
                case PowerUpType.Invisibility:
                    _model.SetModelMaterial(_model.Invisible);
                    break;
            }
        }
    }

    /// <summary>
    /// The new type replaces the current one directly. StopBlinkMonitoring restores default visuals
    /// before the new look is applied. PowerUpEstimate starts at the bonus length.
    /// </summary>
    public void PowerUpOn(Bonus bonus)
    {
        PowerUpEstimate = bonus.Length;
        StopBlinkMonitoring();

        _currentPowerUpType = bonus.Type;
        switch (bonus.Type)
        {
            case PowerUpType.Magnet:
                Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.Magnet, true);
                _magnetCollider.Enabled = true;
                _magnetAura.Enabled = true;
                // For a Magnet type, the bonus has to be a Magnet for this cast to succeed.
                _goldMultiplier = ((Magnet) bonus).Multiplier;
                break;
            case PowerUpType.Boost:
                _model.SetModelMaterial(_model.Boost);
                // Boost speed is 30 times the coefficient, so a coefficient of 1 gives 30 instead
                // of the normal 12.
                _speed = 30*CurrentSpeedCoeficient;
                _boostTrail.Enabled = true;
                SetAnimationSpeed();
                if (CurrentBlock.Next is Pit)
                {
                    Jump();
                }
                else if (CurrentBlock.Next is Barrier)
                {
                    Crouch();
                }
                break;
            case PowerUpType.Invisibility:
                _shadow.Enabled = false;
                _model.SetModelMaterial(_model.Invisible);
                break;
        }

        // Started by name so StopBlinkMonitoring can stop it with StopCoroutine by name.
        StartCoroutine("WaitToBonusExpire");
    }

    private void StopBlinkMonitoring()
    {
        StopCoroutine("WaitToBonusExpire");
        Blink(true);
    }

    private bool _isNormal;

    /// <summary>
    /// Checks every 0.2 s while the estimate is above about 0.21. It blinks only once the estimate
    /// is under 5, or under 10 for Boost. The estimate falls on block exits, not with time, so
    /// blinking tracks the blocks run. _isNormal starts true, so the first toggle shows the default
    /// look.
    /// </summary>
    private IEnumerator WaitToBonusExpire()
    {
        _isNormal = true;
        while ((PowerUpEstimate - BlinkStep) > 0.01f)
        {
            if (PowerUpEstimate < 5 + (PowerUpType == PowerUpType.Boost ? 5 : 0))
            {
                Blink(_isNormal);
                _isNormal = !_isNormal;
            }
            yield return new WaitForSeconds(BlinkStep);
        }
        Blink(true);
    }

    /// <summary>
    /// Input is scaled by half the block width; for example, -1 on a block 6 wide gives -3, the
    /// left edge.
    /// </summary>
    public void Shift(float deviation)
    {
        if (Mathf.Approximately(deviation, _deviation))
        {
            // No action required
            return;
        }
        _deviation = deviation*(CurrentBlock.Size.x/2);
    }

    public void Slice(Collider collider1)
    {
        OnSlice(collider1.gameObject);
    }

    public void SliceCursorToggle(bool enable)
    {
        _playerController.SliceCursorEnabled = enable;
    }

    /// <summary>
    /// With a speed of 12 and a decrement of 4, the speed drops to 8, and it is never below 0;
    /// Update then ramps it back up.
    /// </summary>
    private void SpeedSlow()
    {
        _isSpeedSlowed = true;
        _speed -= SpeedDecrement;
        if (_speed < 0)
        {
            _speed = 0;
        }
    }

    /// <summary>
    /// PowerUpOff is called without immediately, so Boost or Invisibility may still be deferred to
    /// the next block.
    /// </summary>
    public void StopAllActions()
    {
        ControllerEnabled = false;
        PowerUpOff();
        _dust.Stop();
        _playerController.SliceCursorEnabled = false;
        Audio.Instance.StopAudioClip(AudioContainer.Instance.Steps);
        Audio.Instance.StopAudioClip(AudioContainer.Instance.QuickRun);
        Audio.Instance.StopAudioClip(AudioContainer.Instance.Swish);
    }

    /// <summary>
    /// Clears FallScript's static falling flag and this instance's resurrection fall flag.
    /// </summary>
    public void StopFall()
    {
        FallScript.IsFalling = false;
        _fallScript.IsFallingWithResurrection = false;
    }

    /// <summary>
    /// Ignored under Boost or Invisibility. While crouching, the crouch clip keeps playing, but
    /// speed still drops and Stumbled is still raised.
    /// </summary>
    public void Stumble(bool isGargoyleHit = false)
    {
        if (_currentPowerUpType != PowerUpType.Boost && _currentPowerUpType != PowerUpType.Invisibility)
        {
            SpeedSlow();
            if (ActionType != PlayerActionType.Crouch)
            {
                _model.animation.Play("Stumble");
                _model.animation.PlayQueuedWithSpeed("Run", AnimationSpeedCoef);
            }
            OnStumbled(isGargoyleHit);
        }
    }

    /// <summary>
    /// Repeat calls do nothing while the sword is already in hand.
    /// </summary>
    public void TakeSword()
    {
        if (SwordInArm)
        {
            return;
        }
        SwordInArm = true;
        _model.animation.Play("RunTakeSword");
        _model.animation.PlayQueuedWithSpeed("RunFist", AnimationSpeedCoef);
        Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.TakeSword);
    }

    #region Event handlers

    /// <summary>
    /// These forwarders stay silent while IsDied, so events stop once the player is down or before
    /// Run.
    /// </summary>
    private void DoEnterBlock(BlockBase block)
    {
        if (EnterBlock != null && !IsDied)
        {
            EnterBlock(block);
        }
    }

    private void DoExitBlock(BlockBase block)
    {
        if (ExitBlock != null && !IsDied)
        {
            ExitBlock(this, block);
        }
    }

    private void DoFall(BlockBase block)
    {
        if (Fall != null && !IsDied)
        {
            Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.Fall);
            Fall(this, block);
        }
    }

    /// <summary>
    /// Repeats the power-up check, so even a direct call cannot report a hit under Boost or
    /// Invisibility.
    /// </summary>
    private void DoHit(BlockBase block)
    {
        if (Hit != null &&
            !IsDied &&
            _currentPowerUpType != PowerUpType.Boost &&
            _currentPowerUpType != PowerUpType.Invisibility)
        {
            Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.HitBarier);
            Hit(this, block);
        }
    }

    private void OnCrouched()
    {
        if (Crouched != null && !IsDied)
        {
            Crouched();
        }
    }

    private void OnCrouching()
    {
        if (Crouching != null)
        {
            Crouching();
        }
    }

    private void OnFintFinished()
    {
        if (FintFinished != null)
        {
            FintFinished();
        }
    }

    public void OnFintStart()
    {
        if (FintStart != null)
        {
            FintStart();
        }
    }

    private void OnFullSpeedGained()
    {
        _isSpeedSlowed = false;
        if (FullSpeedGained != null)
        {
            FullSpeedGained();
        }
    }

    public void OnPowerUpEnded(PowerUpType powerUpType)
    {
        PowerUpEnded(powerUpType);
    }

    public void OnRun50M(int distance)
    {
        if (Run50M != null)
        {
            Run50M(distance);
        }
    }

    public void OnSlice(GameObject obj)
    {
        if (Sliced != null)
        {
            Sliced(obj);
        }
    }

    private void OnStumbled(bool isGargoyleHit)
    {
        if (Stumbled != null)
        {
            Stumbled(isGargoyleHit);
        }
    }

    /// <summary>
    /// The static callback dequeues one action per finished clip. The end of Jump restores the
    /// shadow unless the player is invisible and emits dust. Jump, CrouchEnd and Stumble all raise
    /// FintFinished.
    /// </summary>
    private void AnimationClipFinished(string animationName)
    {
        if (_animationQueue.Count > 0)
        {
            _animationQueue.Dequeue()();
        }

        if (animationName == "Jump")
        {
            _shadow.Enabled = PowerUpType != PowerUpType.Invisibility;
            _dust.Emit(3);
        }

        switch (animationName)
        {
            case "Jump":
            case "CrouchEnd":
            case "Stumble":
                OnFintFinished();
                break;
        }
    }

    /// <summary>
    /// ActionType is derived here from the clip that starts, so methods that check it see the
    /// change only once the clip actually begins.
    /// </summary>
    private void AnimationClipStarted(string animationName)
    {
        switch (animationName)
        {
            case "Jump":
                ActionType = PlayerActionType.Jump;
                Audio.Instance.StopAudioClip(AudioContainer.Instance.Steps);
                Audio.Instance.StopAudioClip(AudioContainer.Instance.QuickRun);
                Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.Jump);
                break;
            case "Stumble":
                ActionType = PlayerActionType.Stumble;
                Audio.Instance.StopAudioClip(AudioContainer.Instance.Steps);
                Audio.Instance.StopAudioClip(AudioContainer.Instance.QuickRun);
                Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.Stumble);
                Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.Dog);
                break;
            case "CrouchBegin":
                ActionType = PlayerActionType.Crouch;
                Audio.Instance.StopAudioClip(AudioContainer.Instance.Steps);
                Audio.Instance.StopAudioClip(AudioContainer.Instance.QuickRun);
                Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.Crouch);
                break;
            case "CrouchEnd":
            case "CrouchLoop":
                ActionType = PlayerActionType.Crouch;
                break;
            case "RunAttack":
            case "Attack":
                ActionType = PlayerActionType.Attack;
                Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.GargoyleSliced);
                break;
            case "Run":
            case "RunFist":
                // When Run or RunFist starts, JumpHeight and _baseHeight are zeroed and y snaps to
                // the ground; boosted running swaps footsteps for the quick-run and swish loops.
                JumpHeight = 0;
                _baseHeight = 0;
                transform.localPosition = new Vector3(transform.localPosition.x, 0,
                    transform.localPosition.z);
                ActionType = PlayerActionType.Run;
                if (_currentPowerUpType == PowerUpType.Boost)
                {
                    Audio.Instance.StopAudioClip(AudioContainer.Instance.Steps);
                    Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.QuickRun, true);
                    Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.Swish, true, BlinkStep);
                }
                else
                {
                    Audio.Instance.StopAudioClip(AudioContainer.Instance.QuickRun);
                    Audio.Instance.StopAudioClip(AudioContainer.Instance.Swish);
                    Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.Steps, true);
                }
                break;
            case "PushInSword":
                SwordInArm = false;
                break;
        }
    }

    #endregion

    #region Unity event handlers
    // Bind hit and fall events here

    private void Awake()
    {
        // A second Player that awakes while one is registered throws; OnDisable clears Instance.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            throw new Exception("Something bad had happened. Player.Awake() :(");
        }

        _animationQueue = new Queue<Action>();
        _speed = DefaultSpeed*CurrentSpeedCoeficient;
        if (SpeedDecrement == 0)
        {
            SpeedDecrement = DefaultSpeedDecrement;
        }
        _model = transform.GetComponentInChildren<PlayerModelController>();
        _magnetCollider = transform.GetComponentInChildren<MagnetCollider>();
        _magnetAura = transform.GetComponentInChildren<MagnetAura>();
        _boostTrail = transform.GetComponentInChildren<BoostTrail>();
        _dust = transform.GetComponentInChildren<Dust>();
        _fallScript = transform.GetComponentInChildren<FallScript>();
        _playerController = GetComponent<PlayerController>();
        _magnetCollider.Enabled = false;
        _boostTrail.Enabled = false;
        _magnetAura.Enabled = false;

        // These are static events, so OnDisable has to remove each handler.
        BlockBase.Hit += OnBarrierHit;
        BlockBase.Fall += OnPitFall;
        BlockBase.Exit += OnBlockExit;
        BlockBase.Enter += OnBlockEnter;
        PlayerModelController.AnimationClipStarted += AnimationClipStarted;
        PlayerModelController.AnimationClipFinished += AnimationClipFinished;
        _shadow = GetComponentInChildren<Shadow>();

        // The player stays still until Run clears IsDied.
        IsDied = true;
        _currentSpeedCoeficient = 1;
    }

    private void OnDisable()
    {
        Instance = null;
        BlockBase.Hit -= OnBarrierHit;
        BlockBase.Fall -= OnPitFall;
        BlockBase.Exit -= OnBlockExit;
        BlockBase.Enter -= OnBlockEnter;
        PlayerModelController.AnimationClipStarted -= AnimationClipStarted;
        PlayerModelController.AnimationClipFinished -= AnimationClipFinished;
    }

    private void Update()
    {
        if (IsDied)
        {
            return;
        }
        // Speed rises by 0.1 per frame, not per second, while it is at or below normal. For
        // example, climbing back from 8 to 12 takes about 40 frames. Once above normal, a pending
        // slowdown is reported.
        if (_speed <= DefaultSpeed*CurrentSpeedCoeficient)
        {
            _speed += 0.1f;
        }
        else if (_isSpeedSlowed)
        {
            OnFullSpeedGained();
        }

        // The whole x gap is added without deltaTime scaling, so a lateral shift is completed in a
        // single frame.
        var shiftVector = new Vector3(_deviation - transform.localPosition.x, 0, 0);
        VelocityVector = Vector3.forward*_speed + shiftVector;
        Vector3 step = Vector3.forward*Time.deltaTime*_speed + shiftVector;

        // The step length includes lateral movement as well as forward progress.
        RunningDistance += step.magnitude;

        // Fires on the frame that crosses a multiple of 50. For example, 49.8 plus a step of 0.5
        // gives 50.3, and 50.3 % 50 = 0.3 ≤ 0.5, so it reports 50.
        if (RunningDistance%50 <= step.magnitude && RunningDistance >= 50)
        {
            OnRun50M((int) RunningDistance);
        }

        // Height is _baseHeight plus the public JumpHeight; x and z advance by the step within the
        // block's local space.
        transform.localPosition = new Vector3(
            transform.localPosition.x + step.x, _baseHeight + JumpHeight,
            transform.localPosition.z + step.z);
    }

    #endregion
}
