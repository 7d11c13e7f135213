/*
 * Scrolls a ScrollRect by setting its velocity every frame while a direction is chosen. The
 * direction methods pick up, down, left or right and reset the speed. StopMove ends the scrolling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MoveImage : MonoBehaviour
    {
        private ScrollRect _selfScroll;

        private Vector2 _direction;
        private float _speed;

        public void StopMove()
        {
            _direction = Vector2.zero;
            _speed = 0;
        }

        public void LeftMove()
        {
            _direction = Vector2.left;
            _speed = 0;
        }

        public void RightMove()
        {
            _direction = Vector2.right;
            _speed = 0;
        }

        public void UpMove()
        {
            _direction = Vector2.up;
            _speed = 0;
        }

        public void DownMove()
        {
            _direction = Vector2.down;
            _speed = 0;
        }

        void Awake ()
        {
            _selfScroll = GetComponent<ScrollRect>();
        }

        private void Update()
        {
            // With no direction chosen, the ScrollRect's own velocity is left alone.
            if (_direction.sqrMagnitude <= float.Epsilon)
                return;

            // Speed grows more negative by 10 each frame down to -100, so velocity points against
            // the direction and its size is capped at 100.
            _speed -= 10;
            _speed = Mathf.Clamp(_speed, -100, 100);

            // From the tenth frame on, LeftMove gives a velocity of (100, 0).
            _selfScroll.velocity = _speed * _direction;
        }
    }
}
