/*
 * Singleton that shows the level's score, remaining-time bar and life icons, and the result panel
 * at the end. Awake registers the instance and finds the stats widgets by child name.
 * NutsGameController calls InitLevelStats once and UpdateLevelStats on each tick or lost life, and
 * EndLevel freezes scaled time before showing the medal. Replay and Continue hand off to the scene
 * manager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NutsGame
{
    public class NutsGameInterfaceController : MonoBehaviour
    {
        public static NutsGameInterfaceController Instance;
        public game.CLevelResult LevelResultPanel;
        public GameObject MenuPanel;
        public GameObject GameStatsPanel;

        private Image _timelineImage;
        private Text _scoreText;
        private GameObject _livesPanel;
        private game.CSceneManager _sceneManager;

        public void InitLevelStats(int lives)
        {
            // A life count above the number of icons is rejected without changing any icon.
            if (lives > _livesPanel.transform.childCount){
                Debug.LogError("NutsGameInterfaceController::InitLevelStats - too much lives.");
                return;
            }

            for (int i = lives; i < _livesPanel.transform.childCount; i++)
            {
                _livesPanel.transform.GetChild(i).gameObject.SetActive(false);
            }

            UpdateLevelStats(lives, 0, 1f);
        }

        public void UpdateLevelStats(int lives, int score, float timelineFill){
            _scoreText.text = score.ToString();
            _timelineImage.fillAmount = timelineFill;
            for (int i = 0; i < _livesPanel.transform.childCount; i++){
                Animator animator = _livesPanel.transform.GetChild(i).GetComponent<Animator>();
                // Enables the animator of each icon at or past the current life count. An icon is
                // only switched on once and is never switched back off here.
                if (i >= lives && !animator.enabled)
                {
                    animator.enabled = true;
                }
            }
        }

        private void Awake(){
            // A second instance logs and returns before it looks up any widgets.
            if (Instance != null){
                Debug.LogError("NutsGameInterfaceController Instance already instantiated!");
                return;
            }
            Instance = this;
            
            MenuPanel.SetActive(false);
            LevelResultPanel.gameObject.SetActive(false);
            _timelineImage = GameStatsPanel.transform.Find("timeline").gameObject.GetComponent<Image>();
            _scoreText = GameStatsPanel.transform.Find("score-text").gameObject.GetComponent<Text>();
            _livesPanel = GameStatsPanel.transform.Find("lives-panel").gameObject;
            _sceneManager = game.GameController.Instance.GetSceneManager();
        }

        public void EndLevel(string levelResultText, int medal){
            // Stops scaled time, which halts loops driven by WaitForSeconds and deltaTime, such as
            // the controller's coroutines.
            Time.timeScale = 0f;
            LevelResultPanel.Show(levelResultText, medal);
        }

        public void Replay(){
            _sceneManager.ReplayLevel();
        }

        public void Continue(){
            _sceneManager.MoveToScene(_sceneManager.GetAfterLevelScene(), false);
        }
    }
}
