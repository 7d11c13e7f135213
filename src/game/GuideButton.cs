/*
 * Labels a toggle with its walkthrough's level number and shows that walkthrough in the scene's
 * guide panel whenever the toggle turns on. The level 1 button turns itself on at the end of the
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class GuideButton : MonoBehaviour
    {
        public WalkthroughItem WalkthroughData;

        private ToggleSpriteSwap _toggle;
        private GuideDisplayPanel _guidePanel;
        private Text _buttonText;

        void Awake()
        {
            _toggle = GetComponent<ToggleSpriteSwap>();
            _guidePanel = FindObjectOfType<GuideDisplayPanel>();
            _buttonText = GetComponentInChildren<Text>();
            _buttonText.text = GameController.Instance.GetTextReplaceController().GetTextWithParameter("Level", WalkthroughData.LevelNumber);
            _toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                    _guidePanel.ShowWalkthrough(WalkthroughData);
            });

        }

        void Start()
        {
            if (WalkthroughData.LevelNumber == 1)
            {
                // Setting isOn raises onValueChanged, so the listener added in Awake opens the
                // level 1 guide.
                this.ExecAtTheEndOfFrame(() =>  _toggle.isOn = true);
            }
        }
    }
}
