/*
 * Displays a walkthrough's screenshot and text in the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class GuideDisplayPanel : MonoBehaviour
    {
        public Image WalkthroughImage;
        public Text WalkthroughText;

        Scrollbar _scrollbar;

        void Awake()
        {
            // Inactive children are searched too.
            _scrollbar = GetComponentInChildren<Scrollbar>(true);
        }

        public void ShowWalkthrough(WalkthroughItem walkthrough)
        {
            WalkthroughImage.sprite = walkthrough.LevelScreenshot;
            WalkthroughText.text = walkthrough.GetWalkthroughText();
            // Resetting the scrollbar to 1 makes each shown walkthrough start from the same scroll
            // position.
            _scrollbar.value = 1f;

        }
    }
}
