/*
 * Builds one prefab image per owl. It shows the collected sprite when the common profile property
 * named after that sprite is nonzero, and the not-collected sprite otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game {
  public class OwlCollectionPanel : MonoBehaviour {
    public GameObject OwlItemPrefab;
    public List<OwlItem> Owls;

    private CProfileManager _profileManager;
    // Use this for initialization
    void Awake () {
      _profileManager = GameController.Instance.GetProfileManager();
      Init();
    }

    void Init(){
      foreach(var owl in Owls){
        var go = Instantiate(OwlItemPrefab, transform);
        var isCollected = _profileManager.GetCommonProperty(owl.CollectedSprite.name) == 0 ? false : true;
        go.GetComponent<Image>().sprite = isCollected ? owl.CollectedSprite : owl.NotCollectedSprite;
      }
    }
  }
}
