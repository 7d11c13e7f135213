/*
 * Loads the current level's walkthrough asset from Resources and shows it in the child guide panel
 * on Start, after the panel's Awake has run. The asset is unloaded when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace game
{
    public class InGameMenuWalkthrough : MonoBehaviour
    {
        WalkthroughItem _curentLvlWalkthrough;
        GuideDisplayPanel _guideDisplayPanel;

        void Awake()
        {
            _guideDisplayPanel = GetComponentInChildren<GuideDisplayPanel>();
            int curentlevel = GameController.Instance.CurrentLevelNumber;
            string path = string.Format("Walkthroughs/Level{0}", curentlevel);
            _curentLvlWalkthrough = Resources.Load<WalkthroughItem>(path);
        }

        void Start()
        {
            _guideDisplayPanel.ShowWalkthrough(_curentLvlWalkthrough);
        }

        void OnDestroy()
        {
            Resources.UnloadAsset(_curentLvlWalkthrough);
        }
    }
}
