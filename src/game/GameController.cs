using System.IO;
using UnityEngine;

namespace game
{
    /// <summary>
    /// The singleton every scene asks for. It is made on first use on a GameObject kept across
    /// scenes, loads GameControllerConfig and hands out the game's managers.
    /// </summary>
    public class GameController : MonoBehaviour
    {
        private static GameController _instance;

        private GameControllerConfig _config;
        private CProfileManager _profileManager;
        private TextReplaceController _textReplaceController;
        private CSoundManager _soundManager;
        private CSceneManager _sceneManager;
        private CScreenResolutionController _screenResolutionController;
        private CAwardsController _awardsController;

        public int CurrentLevelNumber { get; set; }

        /// <summary>
        /// Made on first use, and again once the old object has been destroyed.
        /// </summary>
        public static GameController Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("GameController");
                    DontDestroyOnLoad(go);
                    // The instance is set before the components are added: their Awake asks for it.
                    _instance = go.AddComponent<GameController>();
                    _instance.Init();
                }
                return _instance;
            }
        }

        public bool IsCollectorMode
        {
            get { return HasBuildFlag(BUILDS_TYPE.COLLECTORS_EDITION); }
        }

        public bool IsMapCheats
        {
            get { return HasBuildFlag(BUILDS_TYPE.MAP_CHEATS); }
        }

        public bool IsGamePlayCheats
        {
            get { return HasBuildFlag(BUILDS_TYPE.GAMEPLAY_CHEATS); }
        }

        /// <summary>
        /// The folder the soundtrack is copied to, ending in a separator.
        /// </summary>
        public string AudioSavePath
        {
            get { return Path.Combine(Application.persistentDataPath, "Music") + Path.DirectorySeparatorChar; }
        }

        public CProfileManager GetProfileManager()
        {
            return _profileManager;
        }

        public TextReplaceController GetTextReplaceController()
        {
            return _textReplaceController;
        }

        public CSoundManager GetSoundManager()
        {
            return _soundManager;
        }

        public CSceneManager GetSceneManager()
        {
            return _sceneManager;
        }

        public CScreenResolutionController GetScreenResolutionController()
        {
            return _screenResolutionController;
        }

        public CAwardsController GetAwardsController()
        {
            return _awardsController;
        }

        private void Init()
        {
            _config = Resources.Load<GameControllerConfig>("GameControllerConfig");
            if (_config == null)
            {
                Debug.LogError("Resources/GameControllerConfig is missing: the standard English edition is used");
            }
            _profileManager = new CProfileManager();
            _textReplaceController = new TextReplaceController(_config != null ? _config.BuildLanguage : BUILD_LANG.ENG);
            _soundManager = new CSoundManager(gameObject);
            _sceneManager = gameObject.AddComponent<CSceneManager>();
            _screenResolutionController = gameObject.AddComponent<CScreenResolutionController>();
            _awardsController = gameObject.AddComponent<CAwardsController>();
        }

        private bool HasBuildFlag(BUILDS_TYPE flag)
        {
            return _config != null && (_config._buildsType & flag) == flag;
        }
    }
}
