/*
 * Loading screen that shows a random hint, starts loading through the scene manager and fills a
 * progress bar at a rate based on the reported progress. For levels, it shows the bar's first
 * child and waits for any key before activating the loaded scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CLoadingScene : MonoBehaviour
	{
		public Image ProgressBar;
		public Text HintText;

		private CSceneManager _sceneManager;
		private TextReplaceController _textReplaceController;
		private float _amountSpeed = 1f;

		private static int MaxHintIndex = 12;

		private void Awake()
		{
			_sceneManager = GameController.Instance.GetSceneManager();
			_textReplaceController = GameController.Instance.GetTextReplaceController();
		}

		// Use this for initialization
		private void Start()
		{
			HintText.text = _textReplaceController.GetTextByKey(GetHintKey());
			// A scene name containing "evel", such as "Level..." or "level...", counts as a level.
			var isLevel = _sceneManager.NextScene.Contains("evel");
			// The previous scene may have left time paused, and the bar fill uses Time.deltaTime,
			// so it could not advance at timeScale 0.
			Time.timeScale = 1;
			StartCoroutine(Load(isLevel));
		}

		private string GetHintKey()
		{
			// Random.Range with int bounds excludes the upper bound, so hints 1 to 11 are used.
			return string.Format("loading_hint_{0}", UnityEngine.Random.Range(1, MaxHintIndex));
		}

		private IEnumerator Load(bool isLevel)
		{
			ProgressBar.transform.GetChild(0).gameObject.SetActive(false);
			_sceneManager.StartLoading();
			// Starting 0.2 s early keeps the divisor from being near zero on the first frames.
			var startTime = Time.time - 0.2f;
			ProgressBar.fillAmount = 0f;
			while (ProgressBar.fillAmount < 1)
			{
				yield return null;
				// Progress divided by elapsed time gives a rate; 0.5 reported after 1 s fills the
				// bar at 0.5 per second.
				_amountSpeed = (_sceneManager.GetLoadProgress() / (Time.time - startTime));
				ProgressBar.fillAmount += (_amountSpeed * Time.deltaTime);
			}
			GameController.Instance.GetSoundManager();
			GameController.Instance.GetAwardsController();
			ProgressBar.fillAmount = 1;
			if (isLevel)
			{
				ProgressBar.transform.GetChild(0).gameObject.SetActive(true);
				while (!Input.anyKey)
					yield return null;
			}
			_sceneManager.ActivateScene();
		}
	}
}
