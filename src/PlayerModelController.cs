/*
 * Sets up the player model's Animation component, adds upper-body copies of several clips on
 * higher layers, and moves the sword between hand and sheath from animation events. Awake also
 * attaches start and end events to each clip, so the private handlers broadcast clip names through
 * static events that other components listen to. SetModelMaterial swaps the material on the
 * renderer found in Awake.
 */
using System;
using UnityEngine;

public class PlayerModelController : MonoBehaviour
{
    public const string Idle = "Idle";
    public const string Run = "Run";
    public const string CrouchBegin = "CrouchBegin";
    public const string CrouchLoop = "CrouchLoop";
    public const string CrouchEnd = "CrouchEnd";
    public const string Jump = "Jump";
    public const string Stumble = "Stumble";
    public const string StumbleFall = "StumbleFall";
    public const string TakeSword = "TakeSword";
    public const string RunTakeSword = "RunTakeSword";
    public const string Fist = "Fist";
    public const string RunFist = "RunFist";
    public const string PushInSword = "PushInSword";
    public const string RunPushInSword = "RunPushInSword";
    public const string Attack = "Attack";
    public const string RunAttack = "RunAttack";
    public const string Fall = "Fall";
    public const string FallTurnBack = "FallTurnBack";
    public const string FallBack = "FallBack";

    /// <summary>
    /// Bone paths in the rig, used both as mixing roots and as sword parents; they must match the
    /// model hierarchy or Find returns null.
    /// </summary>
    private const string Spine = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1";
    private const string RightPalm = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand";

    public Material Normal;
    public Material Invisible;
    public Material Boost;

    private Transform _sword;
    private Renderer _renderer;

    /// <summary>
    /// These local offsets are applied after reparenting the sword, so they are expressed in the
    /// hand's or spine's space, not in world space.
    /// </summary>
    private readonly Vector3 _rightPalmPosition = new Vector3(-0.373752f, -0.05333137f, 0.3562205f);
    private readonly Quaternion _rightPalmRotation = Quaternion.Euler(new Vector3(307.7231f, 41.51503f, 101.3193f));

    private readonly Vector3 _sheathPosition = new Vector3(-0.1187285f, -0.1728486f, 0.002214694f);
    private readonly Quaternion _sheathRotation = Quaternion.Euler(new Vector3(277.4312f, 323.6229f, 289.2876f));

    public static event Action<string> AnimationClipStarted;
    public static event Action<string> AnimationClipFinished;

    private void OnAnimationClipStarted(string animName)
    {
        if (AnimationClipStarted != null)
            AnimationClipStarted(animName);
    }

    private void OnAnimationClipFinished(string animName)
    {
        if (AnimationClipFinished != null)
            AnimationClipFinished(animName);
    }

    private void Awake()
    {
        // Full-body clips share layer 0. The copies below sit on layers 3 and 4 with mixing
        // transforms, so they blend over only the bones from the spine or right hand down while
        // the run continues underneath.
        animation[Run].layer = 0;
        animation[Jump].layer = 0;
        animation[CrouchBegin].layer = animation[CrouchEnd].layer = animation[CrouchLoop].layer = 0;
        animation[Stumble].layer = 0;
        animation[Idle].layer = 0;

        animation[Fall].speed = 0.25f;
        animation[FallBack].speed = 0.5f;

        animation.AddClip(animation[TakeSword].clip, RunTakeSword);
        animation[RunTakeSword].AddMixingTransform(transform.Find(Spine));
        animation[RunTakeSword].layer = 3;
        animation[RunTakeSword].wrapMode = WrapMode.Once;
        // Unity calls Take and PushIn by name from these events, about 0.57 s (17/30) into the
        // clip, so renaming either method breaks the sword swap. Take has a string parameter only
        // because this event passes one.
        animation[RunTakeSword].clip.AddEvent(new AnimationEvent { time = 17f / 30f, functionName = "Take", stringParameter = RunTakeSword });

        animation.AddClip(animation[PushInSword].clip, RunPushInSword);
        animation[RunPushInSword].AddMixingTransform(transform.Find(Spine));
        animation[RunPushInSword].layer = 3;
        animation[RunPushInSword].wrapMode = WrapMode.Once;
        animation[RunPushInSword].clip.AddEvent(new AnimationEvent { time = 17f / 30f, functionName = "PushIn" });

        animation.AddClip(animation[Fist].clip, RunFist);
        animation[RunFist].AddMixingTransform(transform.Find(RightPalm));
        animation[RunFist].layer = 3;
        // ClampForever holds the last fist pose on layer 3 until another clip replaces it, unlike
        // the Once copies.
        animation[RunFist].wrapMode = WrapMode.ClampForever;

        animation.AddClip(animation[Attack].clip, RunAttack);
        animation[RunAttack].AddMixingTransform(transform.Find(Spine));
        animation[RunAttack].layer = 4;
        animation[RunAttack].wrapMode = WrapMode.Once;

        _sword = transform.Find(string.Format("{0}/Sword", Spine));

        // Events are added at time zero and at the clip length and carry the clip's own name,
        // which listeners compare against the constants above; null states are skipped.
        foreach (AnimationState animationState in animation)
        {
            if (animationState == null)
                continue;

            animationState.clip.AddEvent(new AnimationEvent { time = 0, functionName = "OnAnimationClipStarted", stringParameter = animationState.clip.name });
            animationState.clip.AddEvent(new AnimationEvent { time = animationState.clip.length, functionName = "OnAnimationClipFinished", stringParameter = animationState.clip.name });
        }

        _renderer = transform.FindChild("man_01").GetComponent<Renderer>();
    }

    private void Take(string animname)
    {
        _sword.parent = transform.Find(RightPalm);
        _sword.localPosition = _rightPalmPosition;
        _sword.localRotation = _rightPalmRotation;
    }

    private void PushIn()
    {
        _sword.parent = transform.Find(Spine);
        _sword.localPosition = _sheathPosition;
        _sword.localRotation = _sheathRotation;
    }

    public void SetModelMaterial(Material material)
    {
        if (material == null)
            throw new ArgumentNullException("material");

        _renderer.material = material;
    }
}
