// Stand-in for the Unity engine's AudioClip, AudioSource and AudioListener (the engine is not available
// here): there is no audio, so sources hold their settings and never play.
using System;

namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;

		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
