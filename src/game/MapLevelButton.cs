/*
 * Map button for one level, whose number comes from the GameObject name and whose medal comes from
 * the profile. Awake sets the sprite, the medal marks and the label, then enables the button if
 * the unlock level has a medal. A click plays a sound and records an after-level cartoon that has
 * not been shown. It then plays an unseen before-level cartoon, or else loads the level. Levels
 * 101–199 and 201–299 also show a hover tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace game {
  public class MapLevelButton : MonoBehaviour,  IPointerEnterHandler, IPointerExitHandler
  {
    public int LevelNum {get; private set;}
    public int MedalType {get; private set;}

    public Sprite EnabledSprite;
    public Sprite DisabledSprite;

    public AudioClip StartLevelSound;

    public int UnlockIfLevelComplete;

    public string BeforeLevelCartoon;
    public string AfterLevelCartoon;

    private CProfileManager       _profileManager;
    private CSceneManager         _sceneManager;
    private CSoundManager         _soundManager;

    private Button                _button;
    private Image                 _image;

    /// <summary>
    /// Example: 105 is a mahjong level, while 100 and 200 fall outside both ranges.
    /// </summary>
    public bool IsMajongLvl {
      get {
        return  LevelNum > 100 && LevelNum < 200 ;
      }
    }

    public bool IsNutsLvl {
      get {
        return  LevelNum > 200 && LevelNum < 300 ;
      }
    }
    public bool IsEnabled{
      get {
        // True only after Enable, or when Init picked the enabled sprite. A level left clickable
        // by cheats but without a medal keeps the disabled sprite and so reads false.
        return _button.interactable && _image.sprite == EnabledSprite;
      }
    }

    public void Enable(){
        _button.interactable = true;
        _image.sprite = EnabledSprite;
    }

    void Awake()
    {
      _profileManager = GameController.Instance.GetProfileManager();
      _sceneManager =   GameController.Instance.GetSceneManager();
      _soundManager = GameController.Instance.GetSoundManager();

      _button =         GetComponent<Button>();
      _image =    GetComponent<Image>();

      Init();

      // Skipped when this level already has a medal; a level with no unlock level set (0) is open
      // from the start, otherwise a medal on that level enables this button.
      if(MedalType > 0) {return;}
      int levelCompletedMedal = UnlockIfLevelComplete == 0 ? 1 : _profileManager.GetLevelMedal(UnlockIfLevelComplete);

      if(levelCompletedMedal > 0) {
        Enable();
      }
    }

    private void Init(){
      // Drops the first six characters of the object name and parses the rest as the level number;
      // a remainder that is not an integer throws here.
      LevelNum = int.Parse(gameObject.name.Remove(0, 6));

      MedalType =   _profileManager.GetLevelMedal(LevelNum);

      _button.onClick.AddListener(OnButtonClick);

      bool isLevelCompleted = MedalType != 0;

      bool isCheats = GameController.Instance.IsMapCheats;

      // Cheats keep every level clickable, but the sprite set below still follows the medal.
      if(!isLevelCompleted && !isCheats){
        _button.interactable = false;
      }

      _image.sprite = MedalType > 0 ? EnabledSprite : DisabledSprite;

      // Needs at least three children, the first three being medal marks. For example, medal 2
      // shows children 0 and 1 and hides child 2.
      for (int i = 0; i < 3; i++) {
        transform.GetChild(i).gameObject.SetActive(i < MedalType);
      }

      // Mahjong and nuts levels get no number label.
      if(!IsMajongLvl && !IsNutsLvl){
        GetComponentInChildren<Text>().text =   LevelNum.ToString();
      }
    }

    private void OnButtonClick()
    {
      _soundManager.StartButtonSound(StartLevelSound);

      // If the level has an After cartoon that was not shown yet, remember it in the scene manager.
      if (AfterLevelCartoon.Length>0)
      {
        bool isAfterLevelCartoonShown = _profileManager.GetProperty(AfterLevelCartoon)==1;
        if (!isAfterLevelCartoonShown)
        {
          _sceneManager.AfterLevelCartoonScene = AfterLevelCartoon;
        }
      } 

      if (BeforeLevelCartoon.Length>0)
      {
        // If the level has a Before cartoon that was not shown yet, it is played first
        // and the level number is saved so the level can be started afterwards.
        bool isBeforeLevelCartoonShown = _profileManager.GetProperty(BeforeLevelCartoon)==1;
        if(!isBeforeLevelCartoonShown){
          _sceneManager.LevelAfterCartoon   = LevelNum;
          _sceneManager.MoveToScene(BeforeLevelCartoon, false);
          return;
        }
      }
      // Reached when there is no before-level cartoon or it has already been shown.
      _sceneManager.LoadLevel(LevelNum);
    }

    string GetTooltip(){
      // With the enabled sprite, the tooltip is the number within its hundred plus a letter: 105
      // gives "5 (A)" and 203 gives "3 (B)". Otherwise it is a localized hint, such as key
      // "mahjong_5_hint" for level 105.
      if(_image.sprite == EnabledSprite){
        return  IsMajongLvl ?
         (LevelNum % 100) + " (A)"
         : (LevelNum % 100) + " (B)";
      } else {
        var tr = GameController.Instance.GetTextReplaceController();
        int ti = LevelNum % 100;
        return tr.GetTextByKey( (IsMajongLvl ? "mahjong_" + (ti) : "nuts_" + ti) + "_hint");
      }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
      if(!IsNutsLvl && !IsMajongLvl) {return;}
      // No bubble appears while the left mouse button is held down.
      if(Input.GetMouseButton(0)) {return;}

      MapSceneBubble.Instance.Show(GetTooltip(), transform.position);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
      MapSceneBubble.Instance.Hide();
    }
  }
}
