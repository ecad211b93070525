/*
 * Holds the clip assets used for sounds and music, reached through the static Instance set in
 * Awake. A second AudioContainer throws in its own Awake instead of replacing the first.
 */
using UnityEngine;

public class AudioContainer : MonoBehaviour
{
	private static AudioContainer _instance;
	public static AudioContainer Instance
	{
		get;
		private set;
	}

	public AudioClip Background;
	public AudioClip Crouch;
	public AudioClip Dog;

	public AudioClip Fall;
	public AudioClip GargoyleSliced;
	public AudioClip SwordHit;
	public AudioClip Gold;
	public AudioClip HideSword;
	public AudioClip HitBarier;
	public AudioClip Jump;
	public AudioClip Magnet;
	public AudioClip Steps;
	public AudioClip Stumble;
	public AudioClip TakeSword;
	public AudioClip ButtonClick;

	public AudioClip QuickRun;
	public AudioClip Swish;

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			throw new System.InvalidOperationException("Duplicate AudioContainer");
		}
	}
}
