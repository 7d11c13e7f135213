/*
 * One award tile. Init binds an Achievement, and RefreshSelf fills the image and the name,
 * description and progress texts through the text replacement controller. Awake caches the image
 * and the controller, so Init must run after it. A complete award is drawn white and an incomplete
 * one grey. Hovering over an incomplete tile swaps the grey for a faint translucent tint, and
 * leaving restores the grey.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class Award : MonoBehaviour
    {
        private Image _image;
        private TextReplaceController _textReplaceController;

        private Achievement _award;
        private readonly Color _startAlphaColor = new Color(0f, 0f, 0f, .15686275f);
        private readonly Color _shadowColor = new Color(.6f, .6f, .6f);
        
        public void Init(Achievement award)
        {
            _award = award;
            _image.sprite = award.Image;
            RefreshSelf();
        }

        /// <summary>
        /// Does nothing until Init has bound an award, and it redraws from whatever values that
        /// Achievement object holds now.
        /// </summary>
        public void RefreshSelf()
        {
            if (_award == null)
            {
                return;
            }
            _image.color = _award.IsComplete ? Color.white : _shadowColor;
            string awardDesc = _textReplaceController.GetText(string.Format("%{0}_desc%", _award.NameKey));
            string awardName = _textReplaceController.GetText(string.Format("%{0}%", _award.NameKey));
            // The progress text appears only when more than one item is required. For 3 of 10 it
            // passes "3/10" as the Collected parameter; otherwise the result field is empty.
            string awardResult = _award.RequiredCollectedAmount > 1
                ? _textReplaceController.GetTextWithParameter("Collected",
                    _award.CurrentCollectedAmount + "/" + _award.RequiredCollectedAmount)
                : string.Empty;
            SetFullTipText(awardName, awardDesc, awardResult);
        }

        private void Awake()
        {
            _textReplaceController = GameController.Instance.GetTextReplaceController();
            _image = transform.Find("Image").gameObject.GetComponent<Image>();
        }
        
        internal void SetFullTipText(string tipName, string tipText, string tipResult)
        {
            FindTextAndFill("name", tipName);
            FindTextAndFill("text", tipText);
            FindTextAndFill("result", tipResult);
        }

        /// <summary>
        /// A missing child or a missing Text component is skipped silently, so a prefab may leave
        /// out any of the three fields.
        /// </summary>
        private void FindTextAndFill(string textName, string text)
        {
            var go = transform.Find(textName);
            if (!go)
            {
                return;
            }
            var comp = go.GetComponent<Text>();
            if (comp)
            {
                comp.text = text;
            }
        }
        /// <summary>
        /// White means the award is complete, so complete tiles ignore hover here and in MouseExit.
        /// </summary>
        public void MouseOver()
        {
            if (_image.color == Color.white)
            {
                return;
            }
            _image.color = _startAlphaColor;
        }

        public void MouseExit()
        {
            if (_image.color == Color.white)
            {
                return;
            }
            _image.color = _shadowColor;
        }

    }
}
