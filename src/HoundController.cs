/*
 * Moves a pack of hound models behind the player, using each state's integer value as the target
 * gap. Manage tweens HoundDistance toward that gap, and Update shifts the pack along z every frame
 * so its distance to the player matches. Block entry events reparent the pack and make it jump
 * over pits. A subclass Awake must set HoundModel and the shadow size and then call BaseAwake.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class HoundController : MonoBehaviour
{
	protected const string HoundJump = "HoundJump";

	public static event Action PursueTimeElapsed;

	[HideInInspector]
	public float HoundDistance;

	public string HoundModel;

	[HideInInspector]
	public float JumpHeight;

	public float PursueTime;

	private float _baseHeight;

	public BlockBase CurrentBlock { get; private set; }

	/// <summary>
	/// False only in Normal and Disabled; OnJumpAnimationEnd uses this to decide whether shadows
	/// come back.
	/// </summary>
	public bool Enabled
	{
		get { return HoundState != HoundState.Normal && HoundState != HoundState.Disabled; }
	}

	public HoundState HoundState { get; private set; }

	protected static Vector2 IdleShadowSize { get; set; }

	public static HoundController Instance { get; private set; }

	private bool _isJump;

	private List<HoundModelController> _models;

	private float _nearTimeStamp;

	private ParticleSystem _particleSystem;

	private List<Renderer> _renderers;

	protected static Vector2 RunShadowSize { get; set; }

	private List<Shadow> _shadows;

	private void HoundDistanceTweenComplete()
	{
		// When the distance tween ends in a far state, renderers, shadows and particles are
		// hidden.
		switch (HoundState)
		{
			case HoundState.QuickNormal:
			case HoundState.Normal:
			case HoundState.Disabled:
				PrefabState(false);
				break;
		}
	}

	private void HoundDistanceTweenStart()
	{
		// When a tween toward a near state starts, the pack is shown before it closes in.
		switch (HoundState)
		{
			case HoundState.Catch:
			case HoundState.Close:
			case HoundState.Near:
			case HoundState.Stop:
				PrefabState(true);
				break;
		}
	}

	public void Init(BlockBase block, HoundState state)
	{
		CurrentBlock = block;
		HoundState = state;
		// Starting HoundDistance at the state's own value means no tween is needed to reach it.
		HoundDistance = (int)HoundState;
		_isJump = false;
		_baseHeight = 0;
		transform.localPosition = Vector3.zero;
	}

	public void Manage(HoundState state)
	{
		// Killing tweens on this first keeps an older distance tween from fighting the new one.
		HOTween.Kill(this);
		HoundState = state;
		float time = 0;
		switch (state)
		{
			case HoundState.QuickNormal:
				// QuickNormal cancels the pursue timer, while Near and Close restart it from now.
				_nearTimeStamp = 0;
				time = 2;
				break;
			case HoundState.Normal:
				time = 4;
				break;
			case HoundState.Near:
				_nearTimeStamp = Time.time;
				time = 0.1f;
				break;
			case HoundState.Close:
				_nearTimeStamp = Time.time;
				time = 0.5f;
				break;
			case HoundState.Catch:
				time = 1;
				break;
			case HoundState.Stop:
			case HoundState.Disabled:
				time = 0.5f;
				break;
		}

		HOTween.To(this, time, new TweenParms()
			.Prop("HoundDistance", (float)(int)HoundState)
			.OnComplete(HoundDistanceTweenComplete)
			.OnStart(HoundDistanceTweenStart));
	}

	private void OnBlockEnter(BlockBase block, Collider collider1)
	{
		// Enter is a static event, so only entries by this pack's own collider are handled.
		if (collider1 != collider)
			return;

		transform.parent = block.transform;
		CurrentBlock = block;

		if (!(block is Pit))
			return;

		Jump();
	}

	private void OnJumpAnimationEnd()
	{
		_isJump = false;
		if (Enabled)
			_shadows.ForEach(s => s.Enabled = true);
	}

	public void PreInit()
	{
		transform.parent = null;
		PrefabState(false);
		CurrentBlock = null;
	}

	public void PrefabState(bool enable)
	{

		_renderers.ForEach(r => r.enabled = enable);

		_shadows.ForEach(s => s.Enabled = enable);

		if (_particleSystem != null)
		{
			if (enable)
				_particleSystem.Play();
			else
				_particleSystem.Stop();
		}
	}

	public void BaseAwake()
	{
		if (Instance == null)
			Instance = this;
		else
		{
			Destroy(gameObject);
			Debug.LogError("HoundController Singleton: 2 Instances");
			return;
		}

		// An inspector value of zero falls back to 4 seconds.
		if (Mathf.Approximately(PursueTime, 0))
			PursueTime = 4;

		_models = new List<HoundModelController>();
		_renderers = new List<Renderer>();
		_shadows = new List<Shadow>();
		// Children without a Model child are skipped. Every other child adds its model controller,
		// the renderer at the HoundModel path, and its shadow sized from RunShadowSize.
		foreach (Transform cerb in transform)
		{
			var model =  cerb.Find("Model");
			if (model == null)
				continue;
			_models.Add(model.GetComponent<HoundModelController>());
			var renderer = cerb.Find(HoundModel).renderer;
			_renderers.Add(renderer);
			var shadow = cerb.GetComponentInChildren<Shadow>();
			shadow.Size = RunShadowSize;
			_shadows.Add(shadow);
		}

		BlockBase.Enter += OnBlockEnter;

		_particleSystem = GetComponentInChildren<ParticleSystem>();
	}

	private void OnDisable()
	{
		// Clearing Instance lets HoundSpawner create a fresh pack next time. A duplicate leaves it.
		if (Instance == this)
			Instance = null;
		BlockBase.Enter -= OnBlockEnter;
	}

	private void Update()
	{
		if (HoundState == HoundState.Disabled || HoundState == HoundState.Stop || CurrentBlock == null)
		{
			if (_isJump)
				transform.localPosition = new Vector3(0, _baseHeight + JumpHeight, transform.localPosition.z);
			return;
		}

		// delta is the current gap to the player minus the wanted gap, and adding it to z closes
		// the difference in one frame. For example, a gap of 7 with HoundDistance 5 adds 2.
		float delta = CurrentBlock.Distance(Player.Instance.CurrentBlock, transform.localPosition.z, Player.Instance.transform.localPosition.z) - HoundDistance;
		transform.localPosition = new Vector3(0, _baseHeight + JumpHeight, transform.localPosition.z + delta);

		// In Near the pack turns toward the player's projection only when it is more than 0.5
		// away; otherwise rotation resets.
		if (HoundState == HoundState.Near && Vector3.Distance(Player.Instance.Projection, transform.position) > 0.5f)
			transform.LookAt(Player.Instance.Projection);
		else
			transform.localRotation = Quaternion.Euler(Vector3.zero);

		// A value of zero means no timer is running. For example, entering Near at time 10 with
		// PursueTime 4 fires the event once on the first frame after 14, then clears the timer.
		if (!Mathf.Approximately(_nearTimeStamp, 0) && Time.time - _nearTimeStamp > PursueTime)
		{
			_nearTimeStamp = 0;
			OnPursueTimeElapsed();
		}
	}

	public static void OnPursueTimeElapsed()
	{
		if (PursueTimeElapsed != null)
			PursueTimeElapsed();
	}

	private void Attack()
	{
		Stop();

		Animate("Attack", true);
	}

	private void JumpAttack()
	{
        Stop();
		_baseHeight = 0;
		animation.Play(HoundJump);

		_shadows.ForEach(s => s.Enabled = false);
		Animate("JumpAttack", true);

		// Tear is queued 0.6 s later, after Animate's random start delays of up to 0.5 s are over.
		this.DelayedStart(() => AnimateQueued("Tear"), 0.6f);
	}

	private void Tear()
	{
		Stop();
		Animate("Tear", true);
		Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.Dog, false, 1f, 1f);
	}

	public void DoAttack()
	{
		// The Catch, Close and Near states tear, Normal jumps in, and every other state plays
		// Attack.
		switch (HoundState)
		{
			case HoundState.Catch:
			case HoundState.Close:
			case HoundState.Near:
				Tear();
				break;
			case HoundState.Normal:
				JumpAttack();
				break;
			default:
				Attack();
				break;
		}
	}

	private void Jump()
	{
		// Ignored while a jump is in progress; OnJumpAnimationEnd clears the flag and restores the
		// shadows.
		if (_isJump)
			return;
		_isJump = true;

		_baseHeight = 0;
		animation.Play(HoundJump);

		_shadows.ForEach(s => s.Enabled = false);
		Animate("Jump", true);
	}

	public void Run()
	{
		Stop();
		Animate("Run", true);
	}

	public void Stop()
	{
		JumpHeight = 0;
		animation.Stop();
		AnimateStop();
	}

	private void Animate(string anim, bool isAsync = false)
	{
		foreach (var m in _models)
		{
			if (isAsync)
			{
				// The copies give each delayed call its own model and clip. Each model starts up
				// to 0.5 s late, so the models do not animate in step.
				var localAnim = anim;
				var localM = m;
				this.DelayedStart(() => localM.animation.CrossFade(localAnim), UnityEngine.Random.value * 0.5f);
			}
			else
				m.animation.CrossFade(anim);
		}
	}

	private void AnimateQueued(string anim)
	{
		foreach (var m in _models)
			m.animation.PlayQueued(anim);
	}

	private void AnimateStop()
	{
		foreach (var m in _models)
			m.animation.Stop();
	}
}
