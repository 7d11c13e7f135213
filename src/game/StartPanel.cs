using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// The panel shown when a level starts, titled with the level's name. Game time is paused while
    /// it is open; its button calls ClosePanel, which resumes time and raises OnStartPanelClose.
    /// </summary>
    public class StartPanel : MonoBehaviour
    {
        [SerializeField] private Text _title;

        public UnityEvent OnStartPanelClose = new UnityEvent();

        public void ShowPanel()
        {
            if (_title != null)
                _title.text = GameController.Instance.GetTextReplaceController().GetCurrentLevelNameText();
            gameObject.SetActive(true);
            Time.timeScale = 0f;
        }

        public void ClosePanel()
        {
            gameObject.SetActive(false);
            Time.timeScale = 1f;
            OnStartPanelClose.Invoke();
        }
    }
}
