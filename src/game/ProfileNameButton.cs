/*
 * Shows the localized welcome text with the current profile name. The text is filled in Start and
 * again each time the profile manager reports a profile change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game {
  public class ProfileNameButton : MonoBehaviour {
    Text _text;
    CProfileManager _profileManager;
    TextReplaceController _textReplaceController;
    // Use this for initialization
    void Awake () {
      _text =  GetComponent<Text>();
      _textReplaceController = GameController.Instance.GetTextReplaceController();
      _profileManager = GameController.Instance.GetProfileManager();
      // Keeps the welcome text in step with profile switches until OnDestroy removes the listener.
      _profileManager.OnUserProfileChanged.AddListener(OnUserProfileChanged);
    }

    void Start(){
      _text.text = _textReplaceController.GetTextWithParameter<string>("MainMenu_WelcomeTxt", _profileManager.CurrentProfileName);
    }
    void OnDestroy() {
      // Without this removal, the profile manager would keep calling into this destroyed
      // component.
      _profileManager.OnUserProfileChanged.RemoveListener(OnUserProfileChanged);
    }
    void OnUserProfileChanged() {
      _text.text = _textReplaceController.GetTextWithParameter<string>("MainMenu_WelcomeTxt", _profileManager.CurrentProfileName);
    }
  }
}
