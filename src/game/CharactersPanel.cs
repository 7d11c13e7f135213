/*
 * Shows a gallery of characters one at a time, each with an image, a translated "name -
 * description" text and a position counter. Previous and next stop at the ends of the list, and
 * Awake shows the first entry, so CharactersData must not be empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CharactersPanel : MonoBehaviour
	{
		public List<CharacterItem> CharactersData;
		public Image CharacterImage;
		public Text CharacterDescription;
		public Text NavigationCounter;

		private int _currentCharacterIndex;

		//cached components
		private TextReplaceController _textReplaceController;

		public void NextCharacter()
		{
			// Stops at the last character instead of wrapping around.
			if (_currentCharacterIndex >= (CharactersData.Count - 1))
			{
				return;
			}
			_currentCharacterIndex++;
			SetCharacter();
		}

		public void PreviousCharacter()
		{
			if (_currentCharacterIndex <= 0)
			{
				return;
			}
			_currentCharacterIndex--;
			SetCharacter();
		}

		private void Awake()
		{
			_textReplaceController = GameController.Instance.GetTextReplaceController();

			SetCharacter();
		}

		private void SetCharacter()
		{
			var characterData = CharactersData[_currentCharacterIndex];
			var description = _textReplaceController.GetTextByKey(characterData.DescriptionKey);
			var charName = _textReplaceController.GetTextByKey(characterData.NameKey);

			CharacterImage.sprite = characterData.CharacterImage;
			// Shows, for example, "Name - description".
			CharacterDescription.text = string.Format("{0} - {1}", charName, description);

			SetNavigationCounter();
		}

		private void SetNavigationCounter()
		{
			// The counter is 1-based, so the second of five reads "2/5".
			NavigationCounter.text = string.Format("{0}/{1}", _currentCharacterIndex + 1, CharactersData.Count);
		}
	}
}
