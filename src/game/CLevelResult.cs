/*
 * Shows the level result panel with the level name and a time text, and dims the medals that were
 * not earned. It stores the medal in the profile only when it beats the one already saved.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CLevelResult : MonoBehaviour
	{
		public Text title;
		public Text time_text;

		public void Show(string text, int medal)
		{
			var profileManager = GameController.Instance.GetProfileManager();

			gameObject.SetActive(true);
			title.text = GameController.Instance.GetTextReplaceController().GetCurrentLevelNameText();
			time_text.text = text;
			var medalssT = transform.Find("medals");
			{
				// Medals at index medal and above are dimmed; with medal 1, children 1 and 2 are
				// dimmed.
				for (var i = medal; i < 3; i++)
				{
					medalssT.GetChild(i).GetComponent<Image>().color = new Color(0, 0, 0, 0.25f);
				}
				var currentMedal = profileManager.GetLevelMedal(GameController.Instance.CurrentLevelNumber);
				// A result with no medals is still recorded as one medal.
				var awaitedMedal = medal > 0 ? medal : 1;
				if (awaitedMedal > currentMedal)
				{
					//save only best result	
					profileManager.SetLevelMedal(GameController.Instance.CurrentLevelNumber, awaitedMedal);
					profileManager.SaveProfile();
				}
			}
		}
	}
}
