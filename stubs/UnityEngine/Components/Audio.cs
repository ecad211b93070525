// Stand-in for the engine's AudioClip, AudioSource and AudioListener (UnityEngine): no sound; playing prints "[sound] NAME",
// and a non-looping source stops after its clip's length of unpaused time.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>Builder: a clip of the given name lasting length seconds.</summary>
		public static AudioClip Create(string name, float length)
		{
			return new AudioClip { name = name, length = length };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute;
		public bool playOnAwake;

		bool _playing;
		bool _paused;
		bool _begun;
		float _played;

		public bool isPlaying
		{
			get { return _playing && !_paused; }
		}

		/// <summary>Plays the clip from its start; prints it unless AudioListener.pause is on.</summary>
		public void Play()
		{
			if (clip == null)
				return;
			_playing = true;
			_paused = false;
			_played = 0f;
			if (!AudioListener.pause)
				Host.Print("[sound] " + clip.name);
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
		}

		public void Pause()
		{
			if (_playing)
				_paused = true;
		}

		protected internal override void OnEngineUpdate()
		{
			if (!_begun)
			{
				_begun = true;
				if (playOnAwake && !_playing)
					Play();
			}
			if (!_playing || _paused || AudioListener.pause)
				return;
			_played += Time.unscaledDeltaTime;
			if (!loop && (clip == null || (pitch != 0f && _played >= clip.length / Math.Abs(pitch))))
				_playing = false;
		}

		protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
		{
			base.CopyFrom(source, remap);
			AudioSource a = (AudioSource)source;
			clip = a.clip;
			loop = a.loop;
			volume = a.volume;
			pitch = a.pitch;
			mute = a.mute;
			playOnAwake = a.playOnAwake;
		}
	}

	public class AudioListener : Behaviour
	{
		/// <summary>While on, no source advances and Play prints nothing.</summary>
		public static bool pause { get; set; }
	}
}
