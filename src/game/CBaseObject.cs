/*
 * Base for scene objects the player can hover and interact with. Entering with the mouse shows an
 * info bubble with the localized title at the object's position, unless interaction is disabled or
 * the title is empty. Leaving hides the bubble. Subclasses define how an interaction is handled
 * and cancelled.
 */
using UnityEngine;

namespace game
{
    [System.Serializable]
    public class BubbleInfoEvent : UnityEngine.Events.UnityEvent<BubbleInfo> { }

    public abstract class CBaseObject : MonoBehaviour
    {
        #region Public properties

        public string Name;  //for inside use only

        public string NameTitle
        {
            get { return nameTitle; }
            set
            {
                // The setter stores the text found for the given key, not the key itself.
                nameTitle = GameController.Instance.GetTextReplaceController().GetTextByKey(value);
            }
        }

        [SerializeField] protected string nameTitle;
        public bool InteractionDisabled { get; set; }

        #endregion

        public abstract void HandleInteraction();

        public abstract void CancelInteraction();

        [HideInInspector]
        public BubbleInfoEvent OnBubbleInfoUpdate = new BubbleInfoEvent();
        
        protected virtual void OnMouseEnter()
        {
            if (InteractionDisabled || string.IsNullOrEmpty(nameTitle))
                return;

            var info = new BubbleInfo(nameTitle, gameObject.transform.position);
            // Listeners receive the info before the level's bubble shows it.
            OnBubbleInfoUpdate.Invoke(info);
            CLevelController.Instance.Bubble.ShowBubble(info);
        }

        protected virtual void OnMouseExit()
        {
            CLevelController.Instance.Bubble.HideBubble();
        }
    }
}
