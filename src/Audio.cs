/*
 * Plays sound effects and music through one persistent Audio object. Each effect gets its own
 * AudioSource on a new GameObject that survives scene loads and is tracked in SoundSources.
 * One-shots are removed from the list and destroyed after their clip length, while loops stay
 * until StopAudioClip. StopSounds, PauseSounds and PlaySounds act on every tracked source. Music
 * plays on the Audio object's own AudioSource instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Audio : MonoBehaviour
{
	/// <summary>
	/// Static, so it outlives any one Audio instance; it holds one-shot and looping effect sources
	/// while they exist.
	/// </summary>
	private static readonly List<AudioSource> SoundSources = new List<AudioSource>();

	public static Audio Instance
	{
		get;
		private set;
	}

	void Awake()
	{
		// The shared list is cleared after the duplicate check, so a duplicate Audio being
		// created leaves the live singleton's list of sources alone.
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		SoundSources.Clear();
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void PlaySoundAudioClip(AudioClip clip, bool isLoop = false, float volume = 1f, float pitch = 1f)
	{
		if (clip != null && Storage.Sound)
		{
			PlayAudioClip(clip, isLoop, volume, pitch);
		}
	}

	public void PlayMusicAudioClip(AudioClip clip, bool isLoop = false, float volume = 1f, float pitch = 1f)
	{
		// The clip, and with it the loop flag, is replaced only when the name differs, so asking
		// again for the current track keeps its position.
		if (audio.clip == null || audio.clip.name != clip.name)
		{
			audio.clip = clip;
			audio.loop = isLoop;
		}
		if (Storage.Music && !audio.isPlaying)
		{
			audio.Play();
		}
	}

	void PlayAudioClip(AudioClip clip, bool isLoop = false, float volume = 1f, float pitch = 1f)
	{
		// Only a looping source is looked up for reuse, so two requests for the same looping clip
		// share one source, while each one-shot gets a fresh source and overlapping plays don't
		// cut each other off.
		AudioSource source = SoundSources.Find(r => r.clip.name == clip.name && r.loop);
		if (source == null || !isLoop)
		{
			var go = new GameObject("One shot audio");
			source = go.AddComponent<AudioSource>();
			source.volume = volume;
			source.loop = isLoop;
			source.pitch = pitch;
			source.clip = clip;
			source.Play();
			SoundSources.Add(source);
			DontDestroyOnLoad(go);
			if (!isLoop)
			{
				// Passes clip.length to DelayedStart with a callback that unregisters and destroys
				// this one-shot.
				this.DelayedStart(() =>
				{
					SoundSources.Remove(source);
					Destroy(go);
				}, clip.length);
			}
		}
		else
		{
			// A loop muted by StopSounds is heard again when it is asked for.
			source.volume = volume;
			if (!source.isPlaying)
			{
				source.Play();
			}
		}
	}

	private IEnumerator RemoveSound(GameObject obj, float delay = 0)
	{
		yield return new WaitForSeconds(delay);
		if (obj != null)
		{
			if (obj.audio != null)
			{
				SoundSources.Remove(obj.audio);
			}
			Destroy(obj);
		}
	}

	public void StopAudioClip(AudioClip clip)
	{
		// Takes the first source with that clip name, looping or not, and removes it after a zero
		// delay.
		var source = SoundSources.Find(r => r.clip.name == clip.name);
		if (source == null)
		{
			return;
		}
		source.Stop();
		StartCoroutine(RemoveSound(source.gameObject));
	}

	public void StopSounds()
	{
		foreach (var source in SoundSources)
		{
			// Mutes rather than stops, so the sources keep their place and PlaySounds can bring
			// them back.
			source.volume = 0;
		}
	}

	public void PauseSounds()
	{
		foreach (var source in SoundSources)
		{
			source.Pause();
		}
	}

	public void PlaySounds()
	{
		if (!Storage.Sound) return;
		foreach (var source in SoundSources)
		{
			// Volume goes back to 1 whatever volume the clip was started with.
			source.volume = 1;
			if (!source.isPlaying)
			{
				source.Play();
			}
		}
	}

	public void StopMusic()
	{
		audio.Stop();
	}

	public void PlayMusic()
	{
		audio.Play();
	}

	public bool IsPaused
	{
		// Write-only; it sets the global AudioListener.pause, which also stops the music.
		set { AudioListener.pause = value; }
	}
}
