/*
 * Crystal with three positions whose sprite follows State. TurnLeft and TurnRight set the state,
 * swap the sprite and notify listeners such as CrystalsStateMachine.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class Crystal : MonoBehaviour
    {
        public enum CrystalStates
        {
            RIGHT, MIDDLE, LEFT
        }
        
        public List<Sprite> Sprites;
        public CrystalStates State;

        [HideInInspector] public UnityEvent OnCrystalStateChange = new UnityEvent();
        
        private SpriteRenderer _spriteRenderer;

        /// <summary>
        /// Only LEFT and RIGHT are set by these methods; MIDDLE comes only from State being set
        /// directly.
        /// </summary>
        public void TurnLeft() => ChangeState(CrystalStates.LEFT);
        public void TurnRight() => ChangeState(CrystalStates.RIGHT);

        private void ChangeState(CrystalStates state)
        {
            State = state;
            // The enum value is the sprite index: RIGHT 0, MIDDLE 1, LEFT 2.
            var id = System.Convert.ToInt32(state);
            
            // A missing or null sprite keeps the current image, and the state still changes.
            if (Sprites.ElementAtOrDefault(id) != null)
                _spriteRenderer.sprite = Sprites[id];
            
            // Raised even when the state did not change.
            OnCrystalStateChange.Invoke();
        }

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }
}
