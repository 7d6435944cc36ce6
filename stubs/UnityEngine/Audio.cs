// Stand-in for Unity's audio: a clip has a length and a source "plays" it in simulated time.
// No sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = lengthSamples * 1f / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing;
        double startTime;

        public bool isPlaying => playing && clip != null && (loop || Engine.time - startTime < clip.length);

        public void Play()
        {
            playing = running;
            startTime = Engine.time;
        }

        public void Stop() => playing = false;

        internal override void Disabled() => Stop();
    }
}
