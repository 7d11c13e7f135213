using UnityEngine;

namespace game
{
    /// <summary>
    /// The icon over a sub-objective's object; it shows _readySprite while the objective's stage
    /// can be done now, else _notReadySprite.
    /// </summary>
    public class CObjectiveMarker : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _renderer;
        [SerializeField] private Sprite _readySprite;
        [SerializeField] private Sprite _notReadySprite;

        public void SetState(bool isReady)
        {
            _renderer.sprite = isReady ? _readySprite : _notReadySprite;
        }
    }
}
