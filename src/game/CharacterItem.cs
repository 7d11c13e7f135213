/*
 * Asset describing a character: a portrait plus string keys for its name and description, created
 * via the CharacterItem menu entry.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "CharacterItem", menuName = "CharacterItem", order = 59)]
    public class CharacterItem: ScriptableObject
    {
        public Sprite CharacterImage;
        public string NameKey;
        public string DescriptionKey;
    }
}
