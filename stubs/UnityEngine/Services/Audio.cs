// Stand-in for the Unity engine's AudioSource and AudioClip: not Unity; nothing is heard, a clip plays for its length in game time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		float startTime;
		bool started;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get { return started && clip != null && (loop || Time.time < startTime + clip.length); } }

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay) { startTime = Time.time + delay; started = true; }
		public void Stop() { started = false; }
	}
}
