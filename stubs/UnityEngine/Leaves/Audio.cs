// Stand-in for the Unity engine: audio that keeps its state and plays nothing.
namespace UnityEngine
{
    // A placeholder clip lasts one second; the host may give it another length.
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;
        private float _startTime;
        private float _pausedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        // Playing until the clip's length has passed in game time (for ever when looping), not while paused.
        public bool isPlaying => _playing && !_paused && clip != null && (loop || Time.time - _startTime < clip.length);

        public void Play()
        {
            _playing = true;
            _paused = false;
            _startTime = Time.time;
        }

        public void Stop() => _playing = _paused = false;

        public void Pause()
        {
            if (!_playing || _paused)
                return;
            _paused = true;
            _pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!_paused)
                return;
            _paused = false;
            _startTime += Time.time - _pausedAt;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
