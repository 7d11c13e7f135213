/*
 * Runs the pause menu: while it is enabled, sounds are paused and the time scale is zero, and
 * disabling it restores sound and a time scale of 1. ShowSimplePanel asks for confirmation under a
 * localized title. On yes, MoveToScene handles "MapScene" and "Restart" specially and loads any
 * other name as a scene.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class InGameMenu : MonoBehaviour
    {
        private CSceneManager _sceneManager;
        private CSoundManager _soundManager;
        private TextReplaceController _textReplaceController;
        private Panel _simplePanel;

        void Awake()
        {
            _sceneManager = GameController.Instance.GetSceneManager();
            _soundManager = GameController.Instance.GetSoundManager();
            _textReplaceController = GameController.Instance.GetTextReplaceController();
            _simplePanel = transform.Find("simple_panel").GetComponent<Panel>();
        }

        public void ShowSimplePanel(string sceneName)
        {

            // The title key is the target name plus "_title".
            _simplePanel.transform.Find("title").GetComponent<Text>().text = _textReplaceController.GetTextByKey(sceneName + "_title");
            _simplePanel.Open();
            var yesButton = _simplePanel.transform.Find("yes_button").GetComponent<Button>().onClick;
            // Old listeners are removed so the yes button only goes to the most recent target.
            yesButton.RemoveAllListeners();
            yesButton.AddListener(() => MoveToScene(sceneName));
        }

        public void MoveToScene(string buttonName)
        {
            if(buttonName == "MapScene")
                _sceneManager.MoveToRelatedMapScene();
            else if (buttonName == "Restart")
                _sceneManager.ReplayLevel();
            else 
                _sceneManager.MoveToScene(buttonName, false);
        }

        void OnEnable()
        {
            _soundManager.SetAllSoundPause(true);
            Time.timeScale = 0;
        }

        void OnDisable()
        {
            _soundManager.SetAllSoundPause(false);
            Time.timeScale = 1;
        }
    }
}
