using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Plays the music, the ambient sound and the effects through sources on the GameController's
    /// object, kept across scenes; the clips come from the SoundManagerConfig asset.
    /// </summary>
    public class CSoundManager
    {
        private readonly SoundManagerConfig _config;
        private readonly AudioSource _musicSource;
        private readonly AudioSource _ambientSource;
        private readonly AudioSource _effectSource;

        // Effect sources handed out to scene objects; destroyed ones are dropped when pausing.
        private readonly List<AudioSource> _sfxSources = new List<AudioSource>();
        private readonly List<AudioSource> _pausedSources = new List<AudioSource>();

        public CSoundManager(GameObject owner)
        {
            _config = Resources.Load<SoundManagerConfig>("SoundManagerConfig");
            if (_config == null)
            {
                Debug.LogError("Resources/SoundManagerConfig is missing: the game plays no music");
            }
            _musicSource = owner.AddComponent<AudioSource>();
            _musicSource.loop = true;
            _ambientSource = owner.AddComponent<AudioSource>();
            _ambientSource.loop = true;
            _effectSource = owner.AddComponent<AudioSource>();
        }

        /// <summary>
        /// A new effect source on the object, paused with the others by SetAllSoundPause.
        /// </summary>
        public AudioSource AttachSfxAudioSource(GameObject go)
        {
            var source = go.AddComponent<AudioSource>();
            _sfxSources.Add(source);
            return source;
        }

        /// <summary>
        /// Plays the clip on the source, after delay seconds of game time when delay is above zero
        /// (the wait runs on owner, so it stops with it).
        /// </summary>
        public void StartSound(MonoBehaviour owner, AudioSource source, AudioClip clip, float delay = 0)
        {
            if (source == null || clip == null)
            {
                return;
            }
            if (delay > 0)
            {
                owner.StartCoroutine(PlayAfter(source, clip, delay));
                return;
            }
            source.clip = clip;
            source.Play();
        }

        /// <summary>
        /// RANDOM picks one of the level themes; any other theme is levelsSounds at its place
        /// after RANDOM. The theme already playing goes on without a restart.
        /// </summary>
        public void StartMusicClip(LEVEL_MUSIC_TYPE type)
        {
            var clips = _config != null ? _config.levelsSounds : null;
            if (clips == null || clips.Count == 0)
            {
                return;
            }
            var index = type == LEVEL_MUSIC_TYPE.RANDOM ? Random.Range(0, clips.Count) : (int) type - 1;
            if (index >= clips.Count)
            {
                Debug.LogError("No music clip for " + type);
                return;
            }
            PlayLooped(_musicSource, clips[index]);
        }

        /// <summary>
        /// NONE stops the ambient sound; any other is ambientSounds at its place after NONE.
        /// </summary>
        public void StartAmbientClip(LEVEL_AMBIENT_TYPE type)
        {
            var clips = _config != null ? _config.ambientSounds : null;
            var index = (int) type - 1;
            if (type == LEVEL_AMBIENT_TYPE.NONE || clips == null || index >= clips.Count)
            {
                _ambientSource.Stop();
                return;
            }
            PlayLooped(_ambientSource, clips[index]);
        }

        /// <summary>
        /// Plays on the kept object, so the click is heard while the next scene loads; no clip
        /// plays the config's button click.
        /// </summary>
        public void StartButtonSound(AudioClip clip)
        {
            PlayOneShotSound(clip != null ? clip : (_config != null ? _config.buttonClickClip : null));
        }

        public void PlayOneShotSound(AudioClip clip)
        {
            if (clip != null)
            {
                _effectSource.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// Pauses every playing source (music, ambient and effects) and later resumes only those.
        /// </summary>
        public void SetAllSoundPause(bool isPause)
        {
            if (!isPause)
            {
                _pausedSources.ForEach(s =>
                {
                    if (s != null)
                    {
                        s.UnPause();
                    }
                });
                _pausedSources.Clear();
                return;
            }
            _sfxSources.RemoveAll(s => s == null);
            var sources = new List<AudioSource>(_sfxSources) { _musicSource, _ambientSource, _effectSource };
            foreach (var source in sources)
            {
                if (source.isPlaying && !_pausedSources.Contains(source))
                {
                    source.Pause();
                    _pausedSources.Add(source);
                }
            }
        }

        public void PauseMusic()
        {
            _musicSource.Pause();
        }

        public void UnPauseMusic()
        {
            _musicSource.UnPause();
        }

        private void PlayLooped(AudioSource source, AudioClip clip)
        {
            if (clip == null || (source.clip == clip && source.isPlaying))
            {
                return;
            }
            source.clip = clip;
            source.Play();
        }

        private IEnumerator PlayAfter(AudioSource source, AudioClip clip, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (source != null)
            {
                source.clip = clip;
                source.Play();
            }
        }
    }
}
