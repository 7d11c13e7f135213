/*
 * The pointer events switch _panel on and off, and OnDisable hides it too, so a panel left open
 * when the object is turned off is not still showing when the object comes back; TooltipTitle only
 * writes _title's text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// Shows its title panel while the pointer is over the object.
    /// </summary>
    public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private Text _title;

        public string TooltipTitle
        {
            set { _title.text = value; }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _panel.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _panel.SetActive(false);
        }

        private void OnDisable()
        {
            _panel.SetActive(false);
        }
    }
}
