/*
 * Shows a text message in a child panel. ShowMessage sets the text and activates both this object
 * and SimpleMessagePanel, and HideSimpleMessagePanel deactivates both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game {
  public class MessagePanel : MonoBehaviour {
    public  GameObject      SimpleMessagePanel;
    private Text            _simpleMessagePanelText;
    private bool            _isInitialized;

    void Awake() {
      Init();
    }

    private void Init(){
      if(!_isInitialized) {
        _simpleMessagePanelText =  SimpleMessagePanel.gameObject.GetComponentInChildren<Text>();
        _isInitialized = true;
      }
    }
    public void ShowSimpleMessagePanel(){
      gameObject.SetActive(true);
      SimpleMessagePanel.gameObject.SetActive(true);
    }
    public void HideSimpleMessagePanel(){
      gameObject.SetActive(false);
      SimpleMessagePanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Init is repeated here because ShowMessage can be called while this object is still inactive,
    /// before its Awake has run.
    /// </summary>
    public void ShowMessage(string message) {
      Init();
      _simpleMessagePanelText.text = message;
      ShowSimpleMessagePanel();
    }
  }
}
