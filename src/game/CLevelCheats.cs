/*
 * Debug keys that work only when gameplay cheats are on or the level number is 0. Number keys add
 * 50 of the matching resource. C clears and saves the profile, and keypad Enter completes the
 * level. 0 resets the cameras, and keypad plus and minus double or halve the time scale.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CLevelCheats : MonoBehaviour
	{
		public Sprite[] cheatsResources;
		private ResourceList _addCheatRes;

		//cached components
		private CProfileManager _profileManager;

		// Use this for initialization
		private void Start()
		{
			_profileManager = GameController.Instance.GetProfileManager();

			var gameplayCheats = GameController.Instance.IsGamePlayCheats || GameController.Instance.CurrentLevelNumber == 0;
			if (!gameplayCheats)
			{
				// Destroy waits for the end of the frame; disabling keeps Update from running before it.
				enabled = false;
				Destroy(this);
				return;
			}
			_addCheatRes = new ResourceList();
		}

		// Update is called once per frame
		private void Update()
		{
			for (var i = 0; i < cheatsResources.Length; i++)
			{
				var res = cheatsResources[i];
				// Resource i is bound to number key i+1, so the first resource uses key 1.
				if (Input.GetKeyUp(KeyCode.Alpha1 + i))
				{
					_addCheatRes.AddResource(res, 50);
				}
			}
			// Amounts from every key released this frame are sent together in one call.
			if (!_addCheatRes.IsEmpty())
			{
				CLevelController.Instance.AddResource(_addCheatRes);
				// The same list is used every frame, so the sent amounts are removed after the
				// call.
				_addCheatRes.RemovePositiveValues();
			}

			if (Input.GetKeyUp(KeyCode.C))
			{
				//clear user progress
				_profileManager.DeleteAllProperties();
				_profileManager.SaveProfile();
			}

			if (Input.GetKeyUp(KeyCode.KeypadEnter))
			{
				CLevelController.Instance.SetLevelComplete();
			}

			if (Input.GetKeyUp(KeyCode.Alpha0))
			{
				Camera.SetupCurrent(GameObject.Find("Main Camera").GetComponent<Camera>());
				// The background camera is switched off and on again after the main camera is set
				// as current.
				GameObject.Find("BG Camera").GetComponent<Camera>().enabled = false;
				GameObject.Find("BG Camera").GetComponent<Camera>().enabled = true;
			}

			if (Input.GetKeyUp(KeyCode.KeypadPlus))
			{
				Time.timeScale *= 2;
			}
			if (Input.GetKeyUp(KeyCode.KeypadMinus))
			{
				Time.timeScale /= 2;
			}
		}
	}
}
