/*
 * Asset holding the audio mixer and the clips used by the sound manager: menu and map music, two
 * cartoon tracks, lists of level and ambient clips, and the button click clip. It is created via
 * the SoundManager Config menu entry, and each field is public and serialized for the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace game
{
    [CreateAssetMenu(fileName = "SoundManagerConfig", menuName = "SoundManager Config", order = 51)]
    public class SoundManagerConfig: ScriptableObject
    {
        [SerializeField]
        public AudioMixer _audioMixer;
        
        [SerializeField]
        public AudioClip main_menu;

        [SerializeField]
        public AudioClip map;

        [SerializeField]
        public AudioClip cartoon_soft;

        [SerializeField]
        public AudioClip cartoon_hard;

        [SerializeField]
        public List<AudioClip> levelsSounds;
        
        [SerializeField]
        public List<AudioClip> ambientSounds;

        [SerializeField]
        public AudioClip buttonClickClip;
    }
}
