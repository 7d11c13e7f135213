/*
 * A stack of panels linked by Parent. Opening a child marks its parent as covered and disables the
 * parent's buttons, and closing the child re-enables them. Only the active, uncovered panel reacts
 * to Escape, which closes it unless IsIgnoreEsc is set. A panel without a Parent never closes.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace game {

  public class Panel : MonoBehaviour
  {
    [SerializeField]
    private Panel              Parent;
    public bool               IsIgnoreEsc;
    public GameObject         ButtonHolder;

    /// <summary>
    /// Static, so it outlives scenes; Start clears it when any entry refers to a destroyed panel.
    /// </summary>
    private static List<Panel> AllPanels = new List<Panel>();

    public bool         IsCurrent       { get { return gameObject.activeSelf && !_isChildActive;} }

    private bool        _isChildActive;
    private Button[]    _selfButtons;

    void Start() {
      bool isNeedToTruncate = false;
      _isChildActive  = false;
      foreach (Panel panel in AllPanels) {
        // A destroyed Unity object compares as false, so this check finds entries left behind by
        // destroyed panels.
        if(panel) {continue;}
        isNeedToTruncate = true;
        break;
      }
      
      if(isNeedToTruncate) {AllPanels.Clear();}        
      AllPanels.Add(this);
      _selfButtons    = (bool)ButtonHolder ? ButtonHolder.GetComponentsInChildren<Button>() : gameObject.GetComponentsInChildren<Button>();
      if (_selfButtons == null){
        _selfButtons = new Button[0];
      }
    }

    void Update()
    {
      if(Parent == null) {return;}

      if(!IsCurrent) {return;}
      if(IsIgnoreEsc) {return;}

      if (Input.GetKeyDown(KeyCode.Escape))
      {
        Close();
      }
    }


    public void Open()
    {
      // A child can open only while its parent is the current panel.
      if(Parent != null && !Parent.IsCurrent) {return;}

      if (Parent != null) {
          Parent._isChildActive = true;
          Parent.SetSelfButtonInteraction(false);
      }
      SetSelfButtonInteraction(true);
      gameObject.SetActive(true);
    }

    public void Close()
    {
      if (!IsCurrent) {return;}
      if (Parent  == null)  {return;}

      gameObject.SetActive(false);
      SetSelfButtonInteraction(false);

      if (Parent != null) {
        Parent._isChildActive      = false;
        Parent.SetSelfButtonInteraction(true);
        Parent.Open();
      }
    }

    void SetSelfButtonInteraction(bool isOn){
      if(_selfButtons == null) {
        // Open or Close can run before this panel's Start, so the button list is gathered on
        // demand.
        Start();
      }
      foreach(Button b in _selfButtons){
        b.interactable = isOn;
      }
    }
  }
}
