/*
 * Switches scenes through an intermediate loading scene: MoveToScene or LoadLevel loads that scene
 * and stores the target in NextScene, StartLoading begins loading the target asynchronously with
 * activation held, GetLoadProgress reports how far it got, and ActivateScene lets it switch in.
 * The public fields also hold one-shot detours through a cartoon scene and the map scene to return
 * to.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace game
{
    public class CSceneManager : MonoBehaviour
    {
        public string NextScene = string.Empty;
        public string AfterLevelCartoonScene;
        public int LevelAfterCartoon;

        public string LastMapScene;

        public string GetAfterLevelScene()
        {
            // Returns the cartoon scene once and clears it, so the next call falls back to
            // LastMapScene or "MapScene".
            if (!string.IsNullOrEmpty(AfterLevelCartoonScene))
            {
                string res = AfterLevelCartoonScene;
                AfterLevelCartoonScene = null;
                return res;
            }
            return LastMapScene ?? "MapScene";
        }

        public string GetAfterCartoonScene()
        {
            if (LevelAfterCartoon > 0)
            {
                // E.g. LevelAfterCartoon 3 gives "Level_3", then the field resets to zero.
                string res = string.Format("Level_{0}", LevelAfterCartoon);
                LevelAfterCartoon = 0;
                return res;
            }

            return LastMapScene ?? "MapScene";
        }

        public string GetActiveSceneName()
        {
            return SceneManager.GetActiveScene().name;
        }

        public void MoveToRelatedMapScene()
        {
            var menuScene = LastMapScene ?? "MapScene";
            MoveToScene(menuScene, false);
        }

        public void MoveToScene(string sceneName, bool immediately)
        {
            if (immediately)
            {
                SceneManager.LoadScene(sceneName);
                NextScene = string.Empty;
            }
            else
            {
                SceneManager.LoadScene("LoadingScene");
                NextScene = sceneName;
                // Names containing "evel" lose their first six characters, e.g. "Level_12" leaves
                // "12"; int.Parse throws if the remainder is not a whole number.
                if (sceneName.Contains("evel"))
                {
                    var levelNumber = sceneName.Remove(0, 6);
                    GameController.Instance.CurrentLevelNumber = int.Parse(levelNumber);
                }
            }
        }

        public void LoadLevel(int lvlNumber)
        {
            SceneManager.LoadScene("LoadingScene");
            NextScene = "Level_" + lvlNumber;
            GameController.Instance.CurrentLevelNumber = lvlNumber;
        }

        public void ReplayLevel()
        {
            MoveToScene(SceneManager.GetActiveScene().name, false);
        }

        public void StartLoading()
        {
            if (NextScene != string.Empty)
                StartCoroutine(Load());
        }

        private AsyncOperation _async;

        public float GetLoadProgress()
        {
            // Before any load has started there is no operation, reported as -1.
            if (_async == null)
                return -1f;
            if (_async.isDone)
                return 1f;
            return _async.progress;
        }

        public void ActivateScene()
        {
            _async.allowSceneActivation = true;
        }

        private IEnumerator Load()
        {
            _async = SceneManager.LoadSceneAsync(NextScene);
            // With activation held, Unity stops the reported progress at 0.9 until ActivateScene
            // sets the flag.
            _async.allowSceneActivation = false;
            yield return _async;
        }

        public string GetActiveLevelNumber()
        {
            var currentSceneName = GetActiveSceneName();
            // Keeps every digit in order, e.g. "Level_12" gives "12"; a name without digits gives
            // an empty string.
            var currentLevelNumber = new string(currentSceneName.Where(char.IsDigit).ToArray());
            return currentLevelNumber;
        }

        public void ReloadCurrentScene()
        {
            MoveToScene(GetActiveSceneName(), false);
        }
    }
}
