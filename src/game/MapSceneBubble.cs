/*
 * A single shared bubble that map buttons move to their own position and fill with text on hover,
 * then hide on exit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game {

  public class MapSceneBubble : MonoBehaviour {
    public static MapSceneBubble Instance;

    private Text _text;

    private Image _image;

    // Use this for initialization
    void Awake () {
      // A second instance logs an error and leaves Instance pointing at the first one.
      if (Instance != null) {
        Debug.LogError("MapSceneBubble already instantiated");
        return;
      }
      Instance = this;

      _text = GetComponentInChildren<Text>();
      _image = GetComponentInChildren<Image>();
    }

    public void Show(string text, Vector3 pos){
      transform.position = pos;
      _text.text = text;
      gameObject.SetActive(true);
    }

    public void Hide(){
      gameObject?.SetActive(false);
    }
  }
}
