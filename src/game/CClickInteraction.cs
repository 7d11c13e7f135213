/*
 * A plain click handler for an interactable: releasing the mouse on it starts the interaction, and
 * a right click while over it cancels, with neither doing anything while _disabled or the object's
 * InteractionDisabled is set.
 */
using UnityEngine;

namespace game
{
    public class CClickInteraction : CInteraction
    {
        [SerializeField] private bool _disabled;

        public bool Disabled
        {
            get { return _disabled; }
            set { _disabled = value; }
        }

        private void OnMouseOver()
        {
            if (_disabled || interactableObject.InteractionDisabled)
            {
                return;
            }

            if (Input.GetMouseButtonUp(1))
            {
                interactableObject.CancelInteraction();
            }
        }

        private void OnMouseUp()
        {
            if (_disabled || interactableObject.InteractionDisabled)
            {
                return;
            }

            interactableObject.HandleInteraction();
        }
    }
}
