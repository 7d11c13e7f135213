/*
 * Clickable help scroll: it deactivates itself on Awake when the profile has hints turned off, and
 * a click shows helpSprite in the level's scroll panel; cancelling does nothing.
 */
using UnityEngine;

namespace game
{
    public class CHelpScroll : CBaseObject
    {
        public Sprite helpSprite;

        private void Awake()
        {
            if (!GameController.Instance.GetProfileManager().IsHintsEnabled())
                gameObject.SetActive(false);
        }

        public override void HandleInteraction()
        {
            CLevelController.Instance.ShowScrollPanel(helpSprite);
        }

        public override void CancelInteraction() { }
    }
}
