/*
 * Keeps one on-screen panel active at a time. Assigning ActiveOnscreenPanel hides the previous
 * panel and shows the new one, and Awake starts with InitialActivePanel. ToMainMenu loads the main
 * menu scene.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

namespace game {
  public class PanelCeController : MonoBehaviour {
    public GameObject InitialActivePanel;

    GameController _gameController;

    GameObject _activeOnscreenPanel;

    public GameObject ActiveOnscreenPanel {
      get {
        return _activeOnscreenPanel;
      }
      set {
        // Reassigning the same panel does not hide it first.
        if (_activeOnscreenPanel != value) {
          _activeOnscreenPanel?.gameObject.SetActive(false);
        }
        _activeOnscreenPanel = value;
        _activeOnscreenPanel.gameObject.SetActive(true);
      }
    }

    void Awake() {
      _gameController = GameController.Instance;

      ActiveOnscreenPanel = InitialActivePanel;
    }

    public void ToMainMenu() {
      _gameController.GetSceneManager().MoveToScene("MainMenuScene", false);
    }
  }
}
