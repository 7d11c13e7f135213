/*
 * Shows a dialog one line at a time from the keys stringsKey+1, stringsKey+2 and so on, and ends
 * when a key has no translation. Each line flips between the left and right panels and gets the
 * character sprite at the same position, and the game is paused with timeScale 0 while a line is
 * shown. Lines longer than 150 characters are cut at punctuation, and the next call to Next shows
 * the rest before moving on. Awake caches the panels, so MainStart must run after it, and
 * HidePanel restores normal time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CDialog : MonoBehaviour
	{
		public GameObject DialogPanel;
		public AudioClip WriteClip;

		/// <summary>
		/// Lines longer than this are shown in parts by TextCuter.
		/// </summary>
		private readonly int _maxLength = 150;

		private Image _persLeft;
		private Image _persRight;

		private Text _textLeft;
		private Text _textRight;

		private GameObject _leftPanel;
		private GameObject _rightPanel;

		private bool _isRightActive;

		private Sprite[] _charactersSprites;

		private string _stringsKey;

		private int _currentString;

		/// <summary>
		/// True while _textPart still holds text from the current line that has not been shown.
		/// </summary>
		private bool _notAllText;
		private string _textPart;

		private AudioSource _audioSource;

		//cached components
		private TextReplaceController _textReplaceController;
		private CSoundManager _soundManager;

		private void Awake()
		{
			_textReplaceController = GameController.Instance.GetTextReplaceController();
			_soundManager = GameController.Instance.GetSoundManager();

			_leftPanel = DialogPanel.transform.Find("left_panel").gameObject;
			_rightPanel = DialogPanel.transform.Find("right_panel").gameObject;
			_persLeft = _leftPanel.transform.Find("pers").GetComponent<Image>();
			_persRight = _rightPanel.transform.Find("pers").GetComponent<Image>();
			_textLeft = _leftPanel.transform.Find("Text").GetComponent<Text>();
			_textRight = _rightPanel.transform.Find("Text").GetComponent<Text>();
		}

		public void MainStart(Sprite[] persSprites, string stringsKey, bool isRightActive)
		{
			_currentString = 0;
			_audioSource = _soundManager.AttachSfxAudioSource(gameObject);
			_charactersSprites = persSprites ?? new Sprite[0];
			_stringsKey = stringsKey ?? string.Empty;
			_isRightActive = isRightActive;

			// An empty key or no sprites means there is nothing to show, so the panel is hidden
			// and time is not paused.
			if (_stringsKey == string.Empty || _charactersSprites.Length <= 0)
			{
				HidePanel();
			}
			else
			{
				_rightPanel.SetActive(false);
				_leftPanel.SetActive(false);

				DialogPanel.SetActive(true);
				ShowNextString();
			}
		}

		public void Next()
		{
			// Ignores input while the dialog is hidden, so Next cannot start lines after the
			// dialog ends.
			if (!DialogPanel.activeSelf)
				return;

			if (_notAllText)
			{
				ShowNextStringPart();
			}
			else
			{
				ShowNextString();
			}
		}

		private void ShowNextString()
		{
			_soundManager.StartSound(this, _audioSource, WriteClip, 0);
			// Sides alternate on every line, so the first line appears on the side opposite to
			// isRightActive as passed in.
			_isRightActive = !_isRightActive;

			_currentString++;

			// With stringsKey "intro_", the first line uses the key "intro_1".
			var key = _stringsKey + _currentString;

			var text = _textReplaceController.GetTextByKey(key);

			// GetTextByKey returning the key unchanged is taken as the end of the dialog.
			if (text == key)
			{
				HidePanel();
				return;
			}
			var txt = _isRightActive ? _textRight : _textLeft;
			txt.text = TextCuter(text);
			/*strings keys start from _1 instead of _0 which	
				used be used to store string sprite*/
			if (_currentString <= _charactersSprites.Length)
			{
				var img = _isRightActive ? _persRight : _persLeft;
				// Line n uses sprite n-1; lines past the end of the array keep the sprite already
				// on that image.
				img.sprite = _charactersSprites[_currentString - 1];
			}

			_rightPanel.SetActive(_isRightActive);
			_leftPanel.SetActive(!_isRightActive);

			// A "-" line is shown and then replaced straight away by the next line, which flips
			// sides again, so it only shifts which side the following lines use.
			if (text == "-")
			{
				ShowNextString();
			}
			else
			{
				Time.timeScale = 0f;
			}
		}

		private string TextCuter(string text)
		{
			// Uses the last '.', '!', '?' or ';' at or before index 150, then a comma, then a
			// space with "..." appended. For a 200-character line with a period at index 120,
			// characters 0-119 plus "." are shown, and the text from index 121 is kept for later.
			_notAllText = text.Length > _maxLength;
			if (!_notAllText)
				return text;

			string symbol;
			var index = text.LastIndexOfAny(new[] { '.', '!', '?', ';' }, _maxLength);
			if (index < 0)
			{
				index = text.LastIndexOf(',', _maxLength);
				if (index < 0)
				{
					symbol = "...";
					index = text.LastIndexOf(' ', _maxLength);
				}
				else
				{
					symbol = ",";
				}
			}
			else
			{
				symbol = text[index].ToString();
			}
			// The split character itself is dropped from the remainder, so a following space stays
			// at its start.
			_textPart = text.Remove(0, index + 1);
			return text.Substring(0, index) + symbol;
		}

		private void ShowNextStringPart()
		{
			var phrase = TextCuter(_textPart);
			// Only one panel is visible, so writing to both updates whichever side is showing.
			_textLeft.text = phrase;
			_textRight.text = phrase;
		}

		public void HidePanel()
		{
			// Restores timeScale, which ShowNextString sets to 0 while a line is on screen.
			StopAllCoroutines();
			Time.timeScale = 1f;
			DialogPanel.SetActive(false);
		}
	}
}
