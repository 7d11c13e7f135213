/*
 * Asset describing one music track: its audio clip, a title string key and a file name, created
 * via the MusicTrackItem menu entry.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "MusicTrackItem", menuName = "MusicTrackItem", order = 57)]
    public class MusicTrackItem: ScriptableObject
    {
        [SerializeField]
        public AudioClip MusicTrack;
        [SerializeField]
        public string TitleKey;
        [SerializeField]
        public string Filename;
    }
}
