/*
 * Switches a lava surface between lava and ice textures. The coroutine fades MainColor to
 * FadeColor, swaps the texture, then fades back to white. Update copies MainColor and Offset into
 * the material every frame, so tweens and animation act through these fields.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class LavaAnimator : MonoBehaviour {

	private struct Params
	{
		public RoadBuilder.WorldTypes World;
		public bool Instant;
	}
	const string SetLavaCoroutineName = "SetLavaCoroutine";

	public Color MainColor;

	public Vector2 Offset;

	public Texture2D LavaTexture;
	public Texture2D IceTexture;

	Material _sharedLava;

	RoadBuilder.WorldTypes _world;

	static readonly Color FadeColor = new Color(40f / 255f, 40f / 255f, 40f / 255f);

	void Awake()
	{
		// Because this is sharedMaterial, texture and color changes reach every renderer that uses
		// it.
		_sharedLava = renderer.sharedMaterial;
		_sharedLava.mainTexture = LavaTexture;

		HOTween.Init(true, true, true);
		HOTween.EnableOverwriteManager();
	}

	void Update()
	{
		_sharedLava.mainTextureOffset = Offset;
		_sharedLava.color = MainColor;
	}

	public void SetLava(RoadBuilder.WorldTypes world, bool instant = false)
	{
		StartCoroutine(SetLavaCoroutineName, new Params { World = world, Instant = instant });
	}

	IEnumerator SetLavaCoroutine(Params parms)
	{
		Tweener t;

		if (parms.World == RoadBuilder.WorldTypes.StoneFire)
		{
			// Instant skips both fades and only swaps the texture.
			if (!parms.Instant)
			{
				animation.Stop();
				t = HOTween.To(this, 1.2f, "MainColor", FadeColor);
				yield return new WaitForSeconds(t.duration);
			}
			_sharedLava.mainTexture = LavaTexture;
			if (!parms.Instant)
			{
				t = HOTween.To(this, 1.2f, "MainColor", Color.white);
				yield return new WaitForSeconds(t.duration);
			}
			// The texture animation runs only in the StoneFire world; every other world stops it
			// first.
			animation.Play();
		}
		else
		{
			animation.Stop();
			if (!parms.Instant)
			{
				t = HOTween.To(this, 1.2f, "MainColor", FadeColor);
				yield return new WaitForSeconds(t.duration);
			}
			_sharedLava.mainTexture = IceTexture;
			if (!parms.Instant)
			{
				t = HOTween.To(this, 1.2f, "MainColor", Color.white);
				yield return new WaitForSeconds(t.duration);
			}
		}
	}
}
