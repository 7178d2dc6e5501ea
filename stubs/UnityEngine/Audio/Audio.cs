// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip; nothing is heard, but a source holds its settings and knows whether it plays.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		AudioClip() { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		// Clips hold no sound data, so a played clip counts as playing until stopped.
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }
		public void PlayDelayed(float delay) { Play(); }
		public void Stop() { isPlaying = false; }
		// A one-shot plays beside the current clip and leaves it and isPlaying as they are.
		public void PlayOneShot(AudioClip clip) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}
}
