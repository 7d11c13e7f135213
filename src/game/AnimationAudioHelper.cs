/*
 * Plays clips from AudioClips on a sound-effect AudioSource that Awake gets from the game's sound
 * manager, either every time or only with probability RandomPlayChance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class AnimationAudioHelper : MonoBehaviour
    {
        public List<AudioClip> AudioClips;
        public float RandomPlayChance = .25f;
        
        private CSoundManager _soundManager;
        private AudioSource _audioSource;

        public void StartSound(int index)
        {
            // An index past the end of the list is ignored.
            if (index > AudioClips.Count - 1)
                return;

            _audioSource.clip = AudioClips[index];
            _audioSource.Play();
        }

        public void PlayRandomly(int index = -1)
        {
            if (AudioClips.Count == 0 || index > AudioClips.Count - 1)
                return;

            // -1 picks a clip at random; the integer Range excludes its upper bound, so every
            // index in the list can come up.
            if (index == -1)
                index = Random.Range(0, AudioClips.Count);

            // With the default 0.25, about one call in four plays a sound.
            if (Random.Range(0f, 1f) < RandomPlayChance)
            {
                _audioSource.clip = AudioClips[index];
                _audioSource.Play();
            }
        }

        void Awake()
        {
            _soundManager = GameController.Instance.GetSoundManager();
            _audioSource = _soundManager.AttachSfxAudioSource(gameObject);
        }
    }
}
