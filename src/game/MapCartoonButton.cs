/*
 * Map button for a cartoon scene that has the same name as its own GameObject. In Awake it stays
 * active only when the profile property of that name equals 1, and only then is the click wired to
 * load that scene. Hovering shows the localized "map_cartoon" text in the shared MapSceneBubble,
 * and leaving hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace game {
  public class MapCartoonButton : MonoBehaviour,  IPointerEnterHandler, IPointerExitHandler
  {
    private string _cartoonName;

    private Button                _button;
    private CSceneManager         _sceneManager;
    private CProfileManager       _profileManager;

    void Awake()
    {
      _cartoonName =    gameObject.name;
      _button =         GetComponent<Button>();

      _sceneManager =   GameController.Instance.GetSceneManager();
      _profileManager = GameController.Instance.GetProfileManager();

      Init();
    }

    private void Init(){
      // Any other value, including 0, deactivates the button and adds no click listener.
      bool isEnabled = _profileManager.GetProperty(_cartoonName) == 1;
      gameObject.SetActive(isEnabled);
      if(isEnabled){
        _button.onClick.AddListener(ShowCartoon);
      }
    }

    private void ShowCartoon(){
      _sceneManager.MoveToScene(_cartoonName, true);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
      var tr = GameController.Instance.GetTextReplaceController();
      var text = tr.GetTextByKey("map_cartoon");
      MapSceneBubble.Instance.Show(text, transform.position);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
      MapSceneBubble.Instance.Hide();
    }
  }
}
