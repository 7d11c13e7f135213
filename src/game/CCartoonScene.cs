/*
 * Plays a cartoon as a series of frames, where each entry in strings is paired with the child
 * object at the same index and shown as its caption. Start translates the entries, hides every
 * frame and shows the first. Update moves to the next frame when single_string_time seconds pass
 * or the left mouse button is released. After the last frame, the NextCartoon object is activated
 * if one is set; otherwise the cartoon is marked as viewed in the profile and the after-cartoon
 * scene is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CCartoonScene : MonoBehaviour
	{
		/// <summary>
		/// Entries start as text keys and are replaced in place by translated text in Start; entry
		/// i captions child i of this transform, so there must be at least as many children as
		/// entries.
		/// </summary>
		public List<string> strings;
		public CCartoonScene NextCartoon;
		public LEVEL_MUSIC_TYPE MusicClip;
		public float single_string_time = 10.0f;

		private readonly List<GameObject> _scenes = new List<GameObject>();
		private Text _outText;
		private int _currentString;
		private float _timer;
		/// <summary>
		/// Set when the end-of-cartoon transition starts, so further calls after the last frame
		/// cannot start it a second time.
		/// </summary>
		private bool _isNextSceneActive;

		//cache components
		private CProfileManager _profileManager;
		private CSoundManager _soundManager;
		private TextReplaceController _textReplaceController;
		private CSceneManager _sceneManager;


		public void ShowNextScene()
		{
			// The caption is cleared even when the method returns early below.
			_outText.text = string.Empty;

			if (!gameObject.activeSelf || _isNextSceneActive)
				return;

			_isNextSceneActive = true;

			if (NextCartoon)
			{
				ShowNextCartoon();
			}
			else
			{
				Skip();
			}
		}

		public void Skip()
		{
			//set cartoon viewed in profile
			_profileManager.SetProperty(_sceneManager.GetActiveSceneName(), 1);
			_sceneManager.MoveToScene(_sceneManager.GetAfterCartoonScene(), false);
		}

		public void NextScene()
		{
			// Earlier frames are not deactivated, so frames stay active and stack as the index
			// advances.
			_currentString++;
			// With 3 strings, advancing from index 2 gives 3, which ends this cartoon instead of
			// indexing past the lists.
			if (_currentString >= strings.Count)
			{
				ShowNextScene();
				return;
			}
			_scenes[_currentString].SetActive(true);
			_outText.text = strings[_currentString];
			_timer = 0;
		}

		// Use this for initialization
		private void Start()
		{
			_profileManager = GameController.Instance.GetProfileManager();
			_soundManager = GameController.Instance.GetSoundManager();

			_textReplaceController = GameController.Instance.GetTextReplaceController();
			_sceneManager = GameController.Instance.GetSceneManager();

			_soundManager.StartMusicClip(MusicClip);

			TranslateStrings();

			// The caption Text is found on the parent, not under this object.
			_outText = transform.parent.Find("Text").GetComponent<Text>();
			for (var i = 0; i < strings.Count; i++)
			{
				_scenes.Add(transform.GetChild(i).gameObject);
				_scenes[i].SetActive(false);
			}

			if (strings.Count > 0)
			{
				_currentString = 0;
				_outText.text = strings[_currentString];
				_scenes[_currentString].SetActive(true);
				_timer = 0;
			}
		}

		private void TranslateStrings()
		{
			for (var i = 0; i < strings.Count; i++)
			{
				strings[i] = _textReplaceController.GetTextByKey(strings[i]);
			}
		}

		// Update is called once per frame
		private void Update()
		{
			_timer += Time.deltaTime;
			if (_timer >= single_string_time || Input.GetMouseButtonUp(0))
			{
				NextScene();
			}
		}

		private void ShowNextCartoon()
		{
			// Repeats the check from ShowNextScene so the method is harmless if called directly
			// with no next cartoon.
			if (!NextCartoon) return;

			NextCartoon.gameObject.SetActive(true);
			gameObject.SetActive(false);
		}
	}
}
