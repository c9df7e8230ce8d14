// Stand-in for the Unity engine's audio: AudioClip, AudioSource and AudioListener. Nothing is heard;
// a source keeps its place in the clip, and a clip that does not loop stops by itself at its end.
namespace UnityEngine {
	public class AudioClip : Object {
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = (float)lengthSamples / frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour {
		AudioClip playing;
		float position;
		bool paused;

		public bool loop;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		/// <summary>A new clip stops the source, which starts from the clip's beginning.</summary>
		public AudioClip clip {
			get { return playing; }
			set { playing = value; Stop(); }
		}

		/// <summary>Goes on where Pause left off, else starts from the beginning.</summary>
		public void Play() {
			if (!paused) {
				position = 0f;
			}
			paused = false;
			isPlaying = playing != null;
		}

		public void Pause() {
			paused = isPlaying || paused;
			isPlaying = false;
		}

		public void Stop() {
			paused = false;
			position = 0f;
			isPlaying = false;
		}

		void Update() {
			if (!isPlaying) {
				return;
			}
			position += Time.deltaTime;
			if (position >= playing.length) {
				if (loop) {
					position -= playing.length;
				} else {
					Stop();
				}
			}
		}
	}

	public static class AudioListener {
		public static float volume { get; set; }
	}
}
