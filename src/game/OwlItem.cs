/*
 * Asset pairing the sprite shown before an owl is collected with the one shown after, created via
 * the OwlItem menu entry.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "OwlItem", menuName = "OwlItem", order = 56)]
    public class OwlItem: ScriptableObject
    {
        [SerializeField]
        public Sprite NotCollectedSprite;
        
        [SerializeField]
        public Sprite CollectedSprite;
    }
}
