/*
 * Chooses the game's fullscreen and windowed resolutions from the monitor and applies the player's
 * saved mode. Start reads the saved FullScreen choice and runs CheckWindowHeght, which shrinks the
 * window to learn the desktop resolution, clamps it to between 4:3 and 16:9, derives a 16:9
 * windowed size and then applies one of the two modes. Once that finishes, LateUpdate watches
 * Screen.fullScreen and saves and reapplies the mode whenever it changes. Unity's stored
 * fullscreen preference is set to 0 after each fullscreen switch and again on destroy and quit.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class CScreenResolutionController : MonoBehaviour
    {
        public GameObject WarningPanelPrefab;

	    public static readonly string IsWindowModeAllowedKey = "IsWindowModeAllowed";
		public static readonly string FullScreenKey = "FullScreen";

		private GameObject _warningPanel;
        public bool IsCheckWindowHeightCoroutineFinished;
	    private bool _isCurrentFullScreen;
	    private Resolution _fullScreenResolution;
	    private Resolution _lowResolution;

	    private CProfileManager _profileManager;

	    private void Start()
	    {
            _profileManager = GameController.Instance.GetProfileManager();

			var stringValue = _profileManager.GetString(FullScreenKey, "1");
			// A missing value defaults to "1", so a new profile starts fullscreen.
			var FS = stringValue == "1";

			StartCoroutine(CheckWindowHeght(FS));
	    }

	    private void SetFullScreen()
	    {
            PlayerPrefs.SetInt("UnitySelectMonitor", 0);
            Screen.SetResolution(_fullScreenResolution.width, _fullScreenResolution.height, true);
            StartCoroutine(PlayerPrefsSetFullscreenToFalse());
	        Screen.sleepTimeout = SleepTimeout.NeverSleep;
	    }

	    private void SetWindowMode()
	    {
	        // When the derived window would be under 500 pixels high the key holds "true", and
	        // windowed mode is replaced by fullscreen.
	        if (_profileManager.GetString(IsWindowModeAllowedKey, string.Empty) == "true")
	        {
	            SetFullScreen();
	            return;
	        }
           
            PlayerPrefs.SetInt("UnitySelectMonitor", 0);
            Screen.SetResolution(_lowResolution.width, _lowResolution.height, false);
	 
	        Screen.sleepTimeout = SleepTimeout.SystemSetting;
	    }

	    private void ShowWarningPanel()
	    {
	        if (_warningPanel == null)
	        {
	            // The panel is created once and only reactivated on later calls.
	            _warningPanel = Instantiate(WarningPanelPrefab);
	            _warningPanel.GetComponent<Canvas>().worldCamera = Camera.main;
                GameController.Instance.GetTextReplaceController().SetPanelParameter(_warningPanel);
        }
            else
	        {
	            _warningPanel.gameObject.SetActive(true);
	        }
	    }

		private IEnumerator CheckWindowHeght(bool FS)
		{

            PlayerPrefs.SetInt("UnitySelectMonitor", 0);
            _fullScreenResolution = new Resolution();
            _fullScreenResolution.width = 320;
            _fullScreenResolution.height = 240;

            // The loop below ends once Screen.currentResolution reports a width above this 320.
            Screen.SetResolution(320, 240, false);	// try so small resolution

			// Up to 128 passes, each checking after the end of a frame and again on the next
			// frame, keeping the widest resolution reported.
			for (var i = 0; i < 128 && _fullScreenResolution.width <= 320; i++)
			{
				yield return new WaitForEndOfFrame();
				if (_fullScreenResolution.width < Screen.currentResolution.width)
	                _fullScreenResolution = Screen.currentResolution;
				yield return null;
				if (_fullScreenResolution.width < Screen.currentResolution.width)
					_fullScreenResolution = Screen.currentResolution;
			}


	        // Check current resolutions on high & width
	        if (_fullScreenResolution.width < 100 || _fullScreenResolution.height < 100)
	        {
	            // A width or height under 100 quits the application.
	            Debug.Log("Lowest resolution:" + _fullScreenResolution.width + "X" + _fullScreenResolution.height);
                Application.Quit(); 
	        }

	        // Bad monitors
	        if (_fullScreenResolution.width*3 < _fullScreenResolution.height*4)
	        {
                Debug.Log("Bad monitor (< 4/3):" + _fullScreenResolution.width + "X" + _fullScreenResolution.height);
                // Narrower than 4:3 trims the height, e.g. 1280x1024 gives 3840 < 4096, so the
                // height becomes 1280 * 3 / 4 = 960.
                _fullScreenResolution.height = _fullScreenResolution.width*3/4;
            }

            // Wide monitors
            if (_fullScreenResolution.width * 9 > _fullScreenResolution.height * 16)
            {
                // Wider than 16:9 trims the width, e.g. 2560x1080 becomes 1080 * 16 / 9 = 1920
                // wide.
                _fullScreenResolution.width = _fullScreenResolution.height * 16 / 9;
            }

            // The window unit is the smaller of a twelfth of the desktop height and an eighteenth
            // of its width, times 9 by 16: 1920x1080 gives min(90, 106) = 90 and a 1440x810
            // window; 800x600 gives min(50, 44) = 44 and 704x396.
            var partY = Screen.currentResolution.height/12;
            var partX = Screen.currentResolution.width/18;
            partY = Mathf.Min(partY, partX);
			_lowResolution = new Resolution();
	        _lowResolution.height = partY*9;
	        _lowResolution.width = partY * 16;

            // Under 500 pixels high, e.g. 396, the key is "true"; otherwise it is stored as empty.
            _profileManager.SetString(IsWindowModeAllowedKey, _lowResolution.height < 500 ? "true" : string.Empty);

			if (FS)
	            SetFullScreen();
	        else
	            SetWindowMode();

	        // LateUpdate does nothing until this flag is set, so it cannot switch modes while the
	        // check is still running.
	        IsCheckWindowHeightCoroutineFinished = true;
    }

		private void OnDestroy()
		{
			// Writes the fullscreen preference as 0 when this object is destroyed, as
			// OnApplicationQuit and PlayerPrefsSetFullscreenToFalse also do.
			PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
		}

	    private void OnApplicationQuit()
	    {
	        PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
	    }

        private IEnumerator PlayerPrefsSetFullscreenToFalse()
        {
            //Bug fix. The BCUnity sets the ISFullsceen parameter to true after SetFullScreen(), so we have to set it to false after BCUnity.
            yield return null;
            PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
        }

	    private void LateUpdate()
	    {
            if (!IsCheckWindowHeightCoroutineFinished)
	            return;

	        // Only a change in Screen.fullScreen flips the tracked flag, saves "1" or "0" and
	        // reapplies the matching mode.
	        if (Screen.fullScreen == _isCurrentFullScreen)
	            return;

	        _isCurrentFullScreen = !_isCurrentFullScreen;

            _profileManager.SetString(FullScreenKey, _isCurrentFullScreen ? "1" : "0");

            if (_isCurrentFullScreen)
	            SetFullScreen();
	        else
	            SetWindowMode();
	    }
	}
}
