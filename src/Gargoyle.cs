/*
 * Drives one flying enemy. Run picks a random lateral band and flies the enemy along seven points
 * laid out on successive previous blocks. FlyTo sends it straight to a given point instead, and
 * both flights end in SelfDestroy. Sliced plays debris, hides the model and calls SelfDestroy
 * again once the debris lifetime has passed. The static events Ran, Hit and Destroyed are shared
 * by every instance.
 */
using UnityEngine;

public class Gargoyle : MonoBehaviour
{
	public static string Tag = "FlyingEnemy";

	public bool IsFlyingNow { get; private set; }

	public int Band { get; private set; }

	public BlockBase Block { get; set; }

	/// <summary>
	/// Setting true shows the renderer and faces the player. Setting false stops animation, debris
	/// and tweens. Either way the whole object tree is then set active or inactive to match.
	/// </summary>
	public bool Enabled
	{
		get { return gameObject.active; }
		set
		{
			if (value)
			{
				Visible = true;
				transform.LookAt(Player.Instance.transform.position);
			}
			else
			{
				transform.Find("garg_04").animation.Stop();
				_debris.Stop();
				IsFlyingNow = false;
				iTween.Stop(gameObject);
			}
			gameObject.SetActiveRecursively(value);
		}
	}

	private Renderer _renderer;
	public bool Visible
	{
		get { return _renderer.enabled; }
		private set { _renderer.enabled = value; }
	}

	private ParticleSystem _debris;

	public static event System.Action Ran;

	private static void OnRan()
	{
		if (Ran != null)
			Ran();
	}

	public static event System.Action<Gargoyle> Destroyed;

	private static void OnDestroyed(Gargoyle obj)
	{
		if (Destroyed != null)
			Destroyed(obj);
	}

	public static event System.Action<Gargoyle> Hit;

	private void OnHit(Collider col)
	{
		if (Hit != null && Player.IsMyCollider(col))
			Hit(this);
	}

	private void Awake()
	{
		_renderer = transform.Find("garg_04/Box02").renderer;
		_debris = this.GetComponentInChildren<ParticleSystem>();
	}

	/// <summary>
	/// A hit counts only while Visible, so a sliced gargoyle whose model is hidden can no longer
	/// hit the player.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (Visible && other == Player.Instance.collider)
			OnHit(other);
	}

	public void Run()
	{
		IsFlyingNow = true;
		// Band odds are 40% for 0 (p1 below 0.4) and 15% each for -2, -1, 1 and 2.
		float p1 = Random.value;
		if (p1 < 0.4f)
			Band = 0;
		else if (p1 < 0.55f)
			Band = -2;
		else if (p1 < 0.7f)
			Band = -1;
		else if (p1 < 0.85f)
			Band = 1;
		else
			Band = 2;
		// Each GetX call steps currentBlock to its Prev, so the seven path points lie on seven
		// successive blocks. Without a Prev the block stays and x = 0.
		BlockBase currentBlock = Block;
		Vector3[] path = new Vector3[7];
		Vector3 localpos = Block.transform.InverseTransformPoint(transform.position);
		Vector3 pos = currentBlock.transform.TransformPoint(GetX(ref currentBlock), localpos.y + 0.5f, 0);
		// The first three points move x from the current position toward the block's band x by
		// 0.25, 0.5 and 0.75. For example, from x 10 toward a target of 2 the first point is at 10
		// - 8 * 0.25 = 8. In block space the heights are the start height plus 0.5, plus 1.5, then
		// half of it, then a quarter of it.
		path[0] = new Vector3(transform.position.x - (transform.position.x - pos.x) * 0.25f, pos.y, pos.z);
		pos = currentBlock.transform.TransformPoint(GetX(ref currentBlock), localpos.y + 1.5f, 0);
		path[1] = new Vector3(transform.position.x - (transform.position.x - pos.x) * 0.5f, pos.y, pos.z);
		pos = currentBlock.transform.TransformPoint(GetX(ref currentBlock), localpos.y * 0.5f, 0);
		path[2] = new Vector3(transform.position.x - (transform.position.x - pos.x) * 0.75f, pos.y, pos.z);
		pos = currentBlock.transform.TransformPoint(GetX(ref currentBlock), localpos.y * 0.25f, 0);
		path[3] = pos;
		// The last three points sit at height 1 on each of the next three blocks.
		for (int i = 0; i < 3; i++)
		{
			pos = currentBlock.transform.TransformPoint(GetX(ref currentBlock), 1, 0);
			path[i + 4] = pos;
		}

		transform.Find("garg_04").animation.Play();
		// iTween calls SelfDestroy by name when the five-second path ends.
		iTween.MoveTo(gameObject, iTween.Hash("path", path, "time", 5f, "oncomplete", "SelfDestroy", "easetype", iTween.EaseType.linear, "orienttopath", true));

		OnRan();
	}

	public void FlyTo(Vector3 position)
	{
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, iTween.Hash("position", position, "speed", 20, "easetype", iTween.EaseType.linear, "orienttopath", true, "oncomplete", "SelfDestroy"));
	}

	/// <summary>
	/// While debris is still playing this returns at once, so a flight ending mid-slice does not
	/// remove the enemy. Sliced schedules its own later call for that case.
	/// </summary>
	private void SelfDestroy()
	{
		if (_debris.isPlaying)
			return;
		// Unparenting first detaches the enemy from its block before it is deactivated and
		// Destroyed is raised.
		transform.parent = null;
		Enabled = false;
		OnDestroyed(this);
	}

	/// <summary>
	/// Reads Band, so Run must set Band before it builds the path.
	/// </summary>
	private float GetX(ref BlockBase block)
	{
		float x = 0;
		if (block.Prev != null)
		{
			block = block.Prev;
			x = block.BandPosition(Band);
		}
		return x;
	}

	public void Sliced()
	{
		Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.SwordHit, false, 1f, 1f);
		_debris.Play();
		Visible = false;
		this.DelayedStart(SelfDestroy, _debris.startLifetime);
	}
}
