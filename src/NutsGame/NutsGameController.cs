/*
 * Runs one timed round of the nut-catching level. Awake sets lives and sound sources, and Start
 * hands one shared config to every NutGenerator in the scene and waits for the start panel to
 * close. StartGame then launches the control loop and the owl loop. Each control tick advances
 * level time, now and then shortens ripe time, may spawn a nut on a free generator and pushes
 * lives, score and remaining time to the interface. Nut events come back through OnNutCaught and
 * OnNutCrushed to change score, lives and level length, and the loop ends the game once time runs
 * out or lives reach zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

namespace NutsGame
{
    public class NutsGameController : MonoBehaviour
    {
        #region Level Config
        [Space]
        [Header("Level Config")]
        public game.LEVEL_MUSIC_TYPE MusicClip;
        public AudioClip CatchNutAudio;
        public AudioClip CrushNutAudio;
        public AudioClip AddTimeAudio;
        #endregion

        #region Level params

        public int BronzeNutsMedal = 10;
        public int SilverNutsMedal = 14;
        public int GoldNutsMedal = 18;
        public float BadNutChancePercent = 0.13f;
        public float GoodNutChancePercent = 0.13f;
        public float GoodNutTimeBonus = 0.13f;
        public float InitialRipeTime = 5f;
        public int InitialLives = 3;
        public float TimeOnLevel = 90;
        public float RipeAccelerationStep = 0.5f;
        public float RipeAccelerationPeriod = 30f;
        public int MaxSimultaneousNuts = 2;
        public float OwlPeriod = 5f;
        public float OwlDuration = 1f;
        public float OwlProbability = 0.15f;
        public float ControlCycleTimeout = 0.1f;


        #endregion

        #region Object Prefabs
        [Space]
        [Header("---------------------------")]
        public Nut CommonNutPrefab;
        public Nut GoodNutPrefab;
        public Nut BadNutPrefab;
        public GameObject Owl;

        #endregion
        
        #region Algorithm params

        /// <summary>
        /// Never assigned, so it stays at the float default when the chance is
        /// reset.
        /// </summary>
        private float _initialNutCreationChance;
        /// <summary>
        /// Chance of spawning on the next tick. It grows by _nutCreationChanceStep on each tick
        /// without a spawn and drops back after one, so from zero it reaches 0.1 after ten empty
        /// ticks.
        /// </summary>
        private float _currentNutCreationChance;
        private float _nutCreationChanceStep = 0.01f;
        private float _gameplayTimePassed;
        /// <summary>
        /// Starts at 1 so the first ripe-time reduction falls at one RipeAccelerationPeriod rather
        /// than at zero.
        /// </summary>
        private int _accelerationsCount = 1;
        private Coroutine _controlCycleCoroutine;
        private Coroutine _owlCoroutine;
        /// <summary>
        /// True while the owl is shown; LoseLife ignores losses during that window.
        /// </summary>
        private bool _isOwlActive;
        private readonly List<NutGenerator> _nutGenerators = new List<NutGenerator>();

        #endregion

        #region Interface connect
        private NutsGameInterfaceController _interfaceController;
        private int _currentLives;
        private int _score;
        #endregion

        private AudioSource _audioSourceCatch;
        private AudioSource _audioSourceCrush;
        private AudioSource _audioSourceAddTime;
        private game.StartPanel _startPanel;
        private game.CDialog _dialogPanel;
        private game.CSoundManager _soundManager;

        public void StartGame()
        {
            _interfaceController.InitLevelStats(InitialLives);

            _controlCycleCoroutine = StartCoroutine(ControlCycleCoroutine());
            _owlCoroutine = StartCoroutine(OwlCoroutine());
        }

        /// <summary>
        /// Every OwlPeriod seconds it rolls once. A roll within OwlProbability shows the owl for
        /// OwlDuration, and that time adds to the wait before the next roll.
        /// </summary>
        IEnumerator OwlCoroutine()
        {
            Owl.SetActive(false);
            WaitForSeconds waitForOwlDuration = new WaitForSeconds(OwlDuration);
            WaitForSeconds waitForOwlPeriod = new WaitForSeconds(OwlPeriod);
            while (true)
            {
                yield return waitForOwlPeriod;
                float chance = UnityEngine.Random.Range(0f, 1f);
                if (chance <= OwlProbability)
                {
                    _isOwlActive = true;
                    Owl.SetActive(true);
                    yield return waitForOwlDuration;
                    _isOwlActive = false;
                    Owl.SetActive(false);
                }
            }
        }

        private void Awake()
        {
            _soundManager = game.GameController.Instance.GetSoundManager();
            
            if (game.GameController.Instance.GetProfileManager().CurrentProfileDifficulty == game.DIFFICULTY_NAMES.EASY){
                // Raised before _currentLives copies it, so easy difficulty starts with two extra
                // lives.
                InitialLives += 2;
            }

            _currentLives = InitialLives;

            _audioSourceCatch = _soundManager.AttachSfxAudioSource(gameObject);
            _audioSourceCatch.clip = CatchNutAudio;
            _audioSourceCrush = _soundManager.AttachSfxAudioSource(gameObject);
            _audioSourceCrush.clip = CrushNutAudio;
            _audioSourceAddTime = _soundManager.AttachSfxAudioSource(gameObject);
            _audioSourceAddTime.clip = AddTimeAudio;
            _startPanel = GetComponentInChildren<game.StartPanel>(true);
            _dialogPanel = GetComponent<game.CDialog>();

            _soundManager.StartMusicClip(MusicClip);
        }

        void Start()
        {
            _interfaceController = NutsGameInterfaceController.Instance;

            _nutGenerators.AddRange(FindObjectsOfType<NutGenerator>());
            // Init copies this struct into each generator, so each one later shortens its own copy
            // of the ripe time.
            NutGenerator.NutGeneratorConfig generatorConfig = new NutGenerator.NutGeneratorConfig() { 
                CommonNut = CommonNutPrefab,
                BadNut = BadNutPrefab,
                GoodNut = GoodNutPrefab,
                BadNutChancePercent = BadNutChancePercent,
                GoodNutChancePercent = GoodNutChancePercent,
                RipeTime = InitialRipeTime
            };
            _nutGenerators.ForEach(g => g.Init(generatorConfig));

            // The level only starts once the start panel closes.
            _startPanel.OnStartPanelClose.AddListener(() =>
            {
                StartGame();
                var inGameDialog = GetComponent<game.InGameDialog>();
                inGameDialog?.StartInGameDialog(_dialogPanel);
            });
            _startPanel.ShowPanel();
        }

        IEnumerator ControlCycleCoroutine()
        {
            WaitForSeconds waitForSec = new WaitForSeconds(ControlCycleTimeout);
            while(true){

                // Several lives can go within one tick, so any count of 0 or below ends the game.
                // LoseLife skips while the owl is active.
                if (_gameplayTimePassed >= TimeOnLevel || _currentLives <= 0){
                    FinishGame();
                    yield break;
                }

                // Level time advances by the fixed tick length rather than by measured time.
                _gameplayTimePassed += ControlCycleTimeout;
                // With a period of 30 the thresholds fall at 30, 60 and 90 seconds. Each takes
                // RipeAccelerationStep off the ripe time, so the default 5 seconds becomes 4.5 and
                // then 4.
                if (_gameplayTimePassed >= RipeAccelerationPeriod * _accelerationsCount){
                    _accelerationsCount++;
                    _nutGenerators.ForEach(g => g.AccelerateRipeTime(RipeAccelerationStep));
                }

                ControlCycleAction();
                // The timeline shows the share of time left, e.g. 45 of 90 seconds passed gives
                // 0.5.
                _interfaceController.UpdateLevelStats(_currentLives, _score, 1 - _gameplayTimePassed / TimeOnLevel);
                yield return waitForSec;
            }
        }

        /// <summary>
        /// Turns the score into a medal count: with the default thresholds 10, 14 and 18, a score
        /// of 15 earns 2.
        /// </summary>
        void FinishGame(){
            // A score under bronze earns no medal.
            int result = _score >= GoldNutsMedal ? 3 : _score >= SilverNutsMedal ? 2 : _score >= BronzeNutsMedal ? 1 : 0;
            string levelResultText = game.GameController.Instance.GetTextReplaceController().GetTextWithParameter("nuts_game_end_level", _score.ToString());
            _interfaceController.EndLevel(levelResultText, result);
        }

        void ControlCycleAction(){
            // No roll happens while MaxSimultaneousNuts generators already hold a nut, so the
            // chance neither grows nor resets during that time.
            int haveNuts = _nutGenerators.Count(g => g.IsHaveNut);
            if (haveNuts >= MaxSimultaneousNuts){
                return;
            }

            float rnd = UnityEngine.Random.Range(0f, 1f);
            if (rnd <= _currentNutCreationChance){
                GenerateNut();
                _currentNutCreationChance = _initialNutCreationChance;
            }
            else{
                _currentNutCreationChance += _nutCreationChanceStep;
            }
        }

        void GenerateNut(){
            // Picks at random among the empty generators. It then subscribes this controller to
            // the new nut's events, next to the generator's own listeners that free its slot.
            var freeGenerators = _nutGenerators.FindAll(g => !g.IsHaveNut);
            var nutGenerator = freeGenerators[UnityEngine.Random.Range(0, freeGenerators.Count)];
            var nut = nutGenerator.GenerateNut();
            nut.OnNutCaughtEvent.AddListener(OnNutCaught);
            nut.OnNutCrushedEvent.AddListener(OnNutCrushed);
        }

        void LoseLife(){
            if (_isOwlActive){
                return;
            }
            _currentLives--;
            _interfaceController.UpdateLevelStats(_currentLives, _score, 1 - _gameplayTimePassed / TimeOnLevel);
        }

        void OnNutCrushed(Nut nut){
            // Crushing a common or good nut costs a life; crushing a bad nut costs nothing.
            _audioSourceCrush.Play();
            
            switch (nut.Type){
                case Nut.Types.COMMON: {
                    LoseLife();
                    break;
                }
                case Nut.Types.GOOD: {
                    LoseLife();
                    break;
                }
                case Nut.Types.BAD: {
                    break;
                }
            }
        }

        void OnNutCaught(Nut nut){
            _audioSourceCatch.Play();
            
            switch (nut.Type){
                case Nut.Types.COMMON: {
                    _score += 1;
                    break;
                }
                case Nut.Types.GOOD: {
                    _score += 1;
                    _audioSourceAddTime.Play();
                    // Lengthens the level, which delays the end check and lowers the elapsed share
                    // on the timeline.
                    TimeOnLevel += GoodNutTimeBonus;
                    break;
                }
                case Nut.Types.BAD: {
                    // Catching a bad nut is the other way to lose a life.
                    LoseLife();
                    break;
                }
            }
        }
    }
}
