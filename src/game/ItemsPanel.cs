/*
 * Base for panels that react to hovering over and clicking Image items, with a shared tip object.
 * A subclass calls AddGroup for each named child group and then calls PanelAwake. PanelAwake
 * collects the Images under those children, takes the first group as Items and hides the child
 * named Tip. Pointer callbacks turn an Image into its index in Items and pass that index to the
 * virtual Panel* hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
  public abstract class ItemsPanel : MonoBehaviour {
    public float itemSize;

    protected List<Image> Items;
    protected GameObject Tip;
    /// <summary>
    /// Used only between AddGroup and PanelAwake, which clears it, so a group added after
    /// PanelAwake is never resolved.
    /// </summary>
    private List<KeyValuePair<string, List<Image>>>  GroupsAndNames    = new List<KeyValuePair<string, List<Image>>>();
    protected List<Text>                             TipTexts = new List<Text>();

    protected bool isFirstEnable = true;

    int lastIndex;

    protected void AddGroup(string name, List<Image> group) {
      GroupsAndNames.Add(new KeyValuePair<string, List<Image>>(name, group));
    }

    protected void PanelAwake() {
      foreach(var groupAndName in GroupsAndNames) {
        var group = transform.Find(groupAndName.Key);
        if(group != null) {
          groupAndName.Value.AddRange(group.GetComponentsInChildren<Image>());
        }
      }
      var tip = transform.Find("Tip");
      Tip = tip.gameObject;
      TipTexts.AddRange(tip.GetComponentsInChildren<Text>());
      OnMouseExit();

      // Only the first registered group is used for index lookups; the other groups are filled but
      // never searched.
      if(GroupsAndNames.Count > 0) {
        Items = GroupsAndNames[0].Value;
      }

      GroupsAndNames.Clear();
    }

    void OnEnable() {
      // The first enable comes before Start, so it is skipped here and Start runs the first
      // PanelOnEnable instead.
      if(isFirstEnable){
        return;
      }
      PanelOnEnable();
    }

    void Start() {
      isFirstEnable = false;
      PanelOnEnable();
    }

    public void OnMouseExitImage() {
      OnMouseExit();
      PanelOnMouseExit();
    }

    public void OnMouseDownImage(Image curent) {
      var index = getIndexByImage(curent);
      if(index < 0) {
        return;
      }

      PanelOnMouseDown(index);
    }

    public void OnMouseOverImage(Image curent) {
      var index = getIndexByImage(curent);
      if(index < 0) {
        return;
      }
      // Moving straight from one item to another hides the tip and runs the exit hook before the
      // tip is shown at the new item.
      if(lastIndex != index) {
        OnMouseExit();
      }
      ShowTip(curent.transform.position);
      PanelOnMouseOver(index);
      lastIndex = index;
    }

    /// <summary>
    /// Compares by reference. Returns -1 for an Image not in Items, and every caller then does
    /// nothing.
    /// </summary>
    int getIndexByImage(Image image) {
      for(var i = 0; i < Items.Count; i++) {
        if(Items[i] == image) {
          return i;
        }
      }
      return -1;
    }

    internal virtual void ShowTip(Vector3 position) {
      if(Tip == null) {
        return;
      }
      Tip.transform.position = position;
      Tip.gameObject.SetActive(true);
    }

    internal virtual void OnMouseExit() {
      Tip.gameObject.SetActive(false);
      PanelOnMouseExit();
    }

    internal virtual void PanelOnEnable() { }
    internal virtual void PanelOnMouseOver(int index) { }
    internal virtual void PanelOnMouseDown(int index) { }
    internal virtual void PanelOnMouseExit() { }
  }
}
