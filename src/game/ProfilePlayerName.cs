/*
 * One profile name entry in a list. Its text holds the name, the alpha of its own Image marks
 * selection, and the child named "line" is the underline. A click raises OnClicked for outside
 * listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace game {
  public class ProfilePlayerName : MonoBehaviour, IPointerClickHandler {
    private Image             _selection;
    private Text              _text;
    private GameObject        _underline;

    public UnityEvent OnClicked = new UnityEvent();

    public string ProfileName {
      get {
        return _text.text;
      }
      set {
        _text.text = value;
      }
    }

    public void SetSelected(bool isSelected) {
      Color color = _selection.color;
      // Only the alpha changes, so the selection keeps its colour and is hidden by full
      // transparency rather than by deactivation.
      color.a = isSelected ? 1 : 0;
      _selection.color = color;
    }
    public void SetUnderline(bool isShown) {
      _underline.SetActive(isShown);
    }

    private void Awake() {
      _selection =  GetComponent<Image>();
      _text = GetComponentInChildren<Text>(true);
      _underline = transform.Find("line").gameObject;
    }

    public void OnPointerClick(PointerEventData eventData) {
      OnClicked.Invoke();
    }
  }
}
