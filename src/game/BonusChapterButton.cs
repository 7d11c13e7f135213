/*
 * Unlocks the bonus chapter button only once level 50 has a medal. While the button is locked, a
 * click shows a requirements tooltip for three seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    public class BonusChapterButton : MonoBehaviour, IPointerClickHandler
    {
        private CProfileManager _profileManager;
        private Button _button;
        private Image _buttonImage;
        public GameObject BonusChapterRequirementsTooltip;

        private void Awake()
        {
            _profileManager = GameController.Instance.GetProfileManager();
            _button = GetComponent<Button>();
            _buttonImage = GetComponent<Image>();
        }

        /// <summary>
        /// The check runs on each enable, so earning the medal unlocks the button the next time
        /// this object becomes active. The locked branch leaves the tooltip as it is.
        /// </summary>
        private void OnEnable()
        {
            bool isChapterOpened = _profileManager.GetLevelMedal(50) > 0;
            if (!isChapterOpened)
            {
                _button.interactable = false;
                _buttonImage.color = Color.grey;
            }
            else
            {
                _buttonImage.color = Color.white;
                _button.interactable = true;
                BonusChapterRequirementsTooltip.gameObject.SetActive(false);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Acts only on a locked button with the tooltip hidden, so repeated clicks don't stack
            // several delayed hides.
            if (_button.interactable || BonusChapterRequirementsTooltip.gameObject.activeSelf)
            {
                return;
            }
            BonusChapterRequirementsTooltip.gameObject.SetActive(true);
            this.ExecAfterDelay(() =>
            {
                BonusChapterRequirementsTooltip.gameObject.SetActive(false);
            }, 3f);
        }

      
    }
}
