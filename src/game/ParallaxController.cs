/*
 * Scrubs the Parallax animation by the horizontal mouse position. For example, x 960 on a
 * 1920-pixel-wide screen plays it at normalized time 0.5.
 */
using UnityEngine;

namespace game {
  public class ParallaxController : MonoBehaviour {
    
    Animator _parallaxAnimator;

	  void Awake () {
      _parallaxAnimator = GetComponent<Animator>();
    }
	
	  // Update is called once per frame
	  void Update () {
      if (_parallaxAnimator != null) {
        _parallaxAnimator.Play("Parallax", 0, Mathf.Clamp(Input.mousePosition.x/ Screen.width, 0f, 0.9999999f));
      }
    }
  }
}
