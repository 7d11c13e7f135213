/*
 * Button handlers for the main menu that quit or load the map, map CE, all-cartoons and collector
 * content scenes. The standard map handler first sets the current level to 1.
 */
using UnityEngine;

namespace game
{
	public class CMainMenuScene : MonoBehaviour
	{
		public void QuitGame()
		{
			Application.Quit();
		}

		public void MoveToMapSceneStandart()
		{
			GameController.Instance.CurrentLevelNumber = 1;
			MoveToMapScene();
		}

		public void MoveToMapScene()
		{
			GameController.Instance.GetSceneManager().MoveToScene("MapScene", false);
		}

		public void MoveToMapSceneCE()
		{
			GameController.Instance.GetSceneManager().MoveToScene("MapSceneCE", false);
		}

		public void MoveToAllCartoonScene()
		{
			GameController.Instance.GetSceneManager().MoveToScene("AllCartoon", false);
		}

		public void MoveToCollectorContentScene()
		{
			GameController.Instance.GetSceneManager().MoveToScene("CollectorsContent", false);
		}
	}
}
