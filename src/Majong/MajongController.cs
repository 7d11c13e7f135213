/*
 * Runs one mahjong-style level. Awake links the tiles of each layer into a grid of neighbours,
 * counts them per layer and darkens every layer but the top one. Tile clicks arrive through
 * ClickOnChip, which keeps one selected tile and completes a pair when a second tile of the same
 * type is clicked. After each pair it checks whether any two free tiles still match, reshuffles if
 * not, steps down a layer once the current one is empty, and finishes the level when every counted
 * tile is done. Shuffling exchanges sprites and types between tiles rather than moving them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;

namespace Majong {
    public class MajongController : MonoBehaviour {
        public LEVEL_MUSIC_TYPE MusicClip;

        /// <summary>
        /// Index 0 is the bottom layer; play starts on the last one.
        /// </summary>
        public List<GameObject> Layers;

        /// <summary>
        /// Number of columns in each layer's grid; a layer's children are read row by row in this
        /// width.
        /// </summary>
        public int LayerFullWidth;

        public CLevelResult LevelResultPanel;

        public AudioClip ShuffleClip;

        public AudioClip ChipClickClip;

        public AudioClip ChipRemoveClip;

        public bool Pause { get; set; }

        public bool LevelCompleted { get; private set; }

        private MajongChip _currentChip;

        private readonly List<MajongChip> _allChips = new List<MajongChip>(100);
        private int _chipCount;
        private int _completeChipCount;
        /// <summary>
        /// Uncompleted tiles per layer; when the entry for _currentLayer reaches zero, play moves
        /// down.
        /// </summary>
        private int[] _layersSize;
        private CSceneManager _sceneManager;
        private CSoundManager _soundManager;
        private StartPanel _startPanel;
        private CDialog _dialogPanel;
        private AudioSource _shuffleAudioSource;
        private AudioSource _chipClickAudioSource;
        private AudioSource _chipRemoveAudioSource;
        private int _currentLayer;
        /// <summary>
        /// True for one second after RearrangeTest so repeated presses are ignored.
        /// </summary>
        private bool _buttonLocked;

        private void Awake() {
            _sceneManager = GameController.Instance.GetSceneManager();
            _soundManager = GameController.Instance.GetSoundManager();
            _startPanel = GetComponentInChildren<StartPanel>(true);
            _dialogPanel = GetComponent<CDialog>();
            _shuffleAudioSource = _soundManager.AttachSfxAudioSource(gameObject);
            _shuffleAudioSource.clip = ShuffleClip;
            _chipClickAudioSource = _soundManager.AttachSfxAudioSource(gameObject);
            _chipClickAudioSource.clip = ChipClickClip;
            _chipRemoveAudioSource = _soundManager.AttachSfxAudioSource(gameObject);
            _chipRemoveAudioSource.clip = ChipRemoveClip;
            _soundManager.StartMusicClip(MusicClip);
            _layersSize = new int[Layers.Count];
            _currentLayer = Layers.Count - 1;
            for (int i = 0; i < Layers.Count; i++) {
                var chips = Layers[i].GetComponentsInChildren<MajongChip>(true);
                for (int j = 0; j < chips.Length; j++) {
                    // Inactive children are skipped but keep their index, so grid positions stay
                    // fixed and links are made only to active tiles.
                    if (!chips[j].gameObject.activeSelf) {
                        continue;
                    }
                    _allChips.Add(chips[j]);
                    _layersSize[i]++;
                    _chipCount++;
                    chips[j].Layer = i;
                    chips[j].Controller = this;
                    // Example with LayerFullWidth 4 and j 5 (row 1, column 1): left is 4, right 6,
                    // top 1 and bottom 9 if it exists; j 4 is column 0 and gets no left link, j 7
                    // is the last column and gets no right link.
                    if (j % LayerFullWidth != 0 && chips[j - 1].gameObject.activeSelf) {
                        chips[j].AddNearChip(chips[j - 1], SIDE.LEFT);
                    }
                    if ((j + 1) % LayerFullWidth != 0 && chips[j + 1].gameObject.activeSelf) {
                        chips[j].AddNearChip(chips[j + 1], SIDE.RIGHT);
                    }
                    if (j >= LayerFullWidth && chips[j - LayerFullWidth].gameObject.activeSelf) {
                        chips[j].AddNearChip(chips[j - LayerFullWidth], SIDE.TOP);
                    }
                    if (j + LayerFullWidth < chips.Length && chips[j + LayerFullWidth].gameObject.activeSelf) {
                        chips[j].AddNearChip(chips[j + LayerFullWidth], SIDE.BOTTOM);
                    }
                }
            }
            // Only tiles on the current layer are drawn at full colour.
            _allChips.ForEach((c) => { c.UpdateLayerColor(_currentLayer); });
        }

        private void Start() {
            _startPanel.OnStartPanelClose.AddListener(() => {
                var dialog = GetComponent<InGameDialog>();
                if (dialog != null) {
                    dialog.StartInGameDialog(_dialogPanel);
                }
            });
            _startPanel.ShowPanel();
        }

        public void ClickOnChip(MajongChip chip) {
            _chipClickAudioSource.Play();
            // Clicking the selected tile again only plays the click sound.
            if (chip == _currentChip) {
                return;
            }
            if (_currentChip == null) {
                _currentChip = chip;
                _currentChip.SetSelected(true);
                return;
            }
            if (_currentChip.Type == chip.Type) {
                _chipRemoveAudioSource.Play();
                _currentChip.SetCompleted();
                chip.SetCompleted();
                // Both layer counts drop, since the two tiles may lie on different layers.
                _layersSize[_currentChip.Layer]--;
                _layersSize[chip.Layer]--;
                _currentChip = null;
                _completeChipCount += 2;
                // Neighbours were notified in SetCompleted, so IsActive already reflects the
                // removed pair.
                if (!CheckResolvability()) {
                    ShuffleLayers();
                }
                if (_layersSize[_currentLayer] <= 0) {
                    // Moves down at most one layer per pair and never below 0.
                    _currentLayer = _currentLayer > 0 ? _currentLayer - 1 : 0;
                    _allChips.ForEach((c) => { c.UpdateLayerColor(_currentLayer); });
                }
                if (_completeChipCount >= _chipCount) {
                    FinishGame();
                }
            }
            else {
                _currentChip.SetSelected(false);
                _currentChip = chip;
                _currentChip.SetSelected(true);
            }
        }

        private void FinishGame() {
            LevelCompleted = true;
            // Pause also stops the timer and tile clicks; the result panel appears one second
            // later.
            Pause = true;
            StartCoroutine(CommonIncludes.DoAfterSeconds(1f, () => {
                int currentTime = (int) GetComponent<MajongTimer>().FullTime;
                var timeStatString = GameController.Instance.GetTextReplaceController()
                    .GetTextWithParameter("Time", string.Format("{0}:{1:00}", currentTime / 60, currentTime % 60));
                var medal = GetComponent<MajongTimer>().Medal;
                LevelResultPanel.Show(timeStatString, medal);
            }));
        }

        public void RearrangeTest() {
            if (!_buttonLocked) {
                _buttonLocked = true;
                StartCoroutine(CommonIncludes.DoAfterSeconds(1f, () => { _buttonLocked = false; }));
                ShuffleLayers();
            }
        }

        public void ShuffleLayers() {
            _shuffleAudioSource.Play();
            if (_currentChip) {
                _currentChip.SetSelected(false);
            }
            _currentChip = null;
            // Completed tiles are left out; the rest are split into free and blocked lists.
            var notCompletedChips = _allChips.FindAll(c => !c.IsCompleted);
            var activeList = new List<MajongChip>(notCompletedChips.Count);
            var inactiveList = new List<MajongChip>(notCompletedChips.Count);
            foreach (var notCompletedChip in notCompletedChips) {
                if (notCompletedChip.IsActive) {
                    activeList.Add(notCompletedChip);
                }
                else {
                    inactiveList.Add(notCompletedChip);
                }
            }
            // A lone free chip cannot be paired, so it is removed and its sprite goes to the first
            // inactive, not-completed chip on the bottom layer. That chip becomes part of the
            // board, and the free and blocked lists are rebuilt without the removed chip; the new
            // chip starts only on the next frame, so it is swapped from the next shuffle on.
            if (activeList.Count == 1) {
                activeList[0].SetCompleted();
                _layersSize[activeList[0].Layer]--;
                var comps = new List<MajongChip>(Layers[0].transform.GetComponentsInChildren<MajongChip>(true));
                var chip = comps.Find(c => !c.gameObject.activeSelf && !c.IsCompleted);
                // Its Start reads the type from the sprite.
                chip.ChipImage.sprite = activeList[0].GetTypeS();
                chip.Controller = this;
                chip.gameObject.SetActive(true);
                _allChips.Remove(activeList[0]);
                _allChips.Add(chip);
                notCompletedChips.Remove(activeList[0]);
                activeList.Clear();
                inactiveList.Clear();
                _allChips.ForEach((c) => { c.UpdateLayerColor(_currentLayer); });
                foreach (var notCompletedChip in notCompletedChips) {
                    if (notCompletedChip.IsActive) {
                        activeList.Add(notCompletedChip);
                    }
                    else {
                        inactiveList.Add(notCompletedChip);
                    }
                }
            }
            // Each pass pairs the first free tile with a random other, and a coin flip decides
            // which index plays first. If a blocked tile has the type of activeList[second], it
            // trades types with activeList[first], making first and second a matching free pair.
            // Otherwise the two free tiles just trade types.
            while (activeList.Count > 1) {
                int first = 0;
                int second = UnityEngine.Random.Range(1, activeList.Count);

                if ((UnityEngine.Random.Range(0, 2))==0) {
                    first = second;
                    second = 0;
                }

                bool isInactiveAvailable = false;
                for (int i = 0; i < inactiveList.Count; i++) {
                    if (inactiveList[i].Type == activeList[second].Type) {
                        SwapChips(inactiveList[i], activeList[first], true);
                        isInactiveAvailable = true;
                        break;
                    }
                }
                if (!isInactiveAvailable) {
                    SwapChips(activeList[first], activeList[second]);
                }
                // The second tile is saved before removing first, because removing index 0 shifts
                // every later index down.
                var temp_chip = activeList[second];
                activeList.Remove(activeList[first]);
                activeList.Remove(temp_chip);
            }
            // An odd free tile left over joins the blocked ones; for example 5 free tiles give two
            // pairs and one leftover.
            inactiveList.AddRange(activeList);
            // The remaining tiles swap types two at a time with random partners; with an odd count
            // the last one keeps its type.
            while (inactiveList.Count > 1) {
                int first = 0;
                int second = UnityEngine.Random.Range(1, inactiveList.Count);
                SwapChips(inactiveList[first], inactiveList[second]);
                var temp_chip = inactiveList[second];
                inactiveList.Remove(inactiveList[first]);
                inactiveList.Remove(temp_chip);
            }
        }

        private void SwapChips(MajongChip chip1, MajongChip chip2, bool instant = false) {
            var temp = chip1.GetTypeS();
            // ChangeTypeS also sets each Type from the new sprite's name.
            chip1.ChangeTypeS(chip2.GetTypeS());
            chip2.ChangeTypeS(temp);
        }

        /// <summary>
        /// Returns true as soon as two free, uncompleted tiles share a type; with fewer than two
        /// free tiles it returns false.
        /// </summary>
        private bool CheckResolvability() {
            var notCompletedChips = _allChips.FindAll(c => !c.IsCompleted && c.IsActive);
            for (int i = 0; i < notCompletedChips.Count; i++) {
                for (int j = i + 1; j < notCompletedChips.Count; j++) {
                    if (notCompletedChips[i].Type == notCompletedChips[j].Type) {
                        return true;
                    }
                }
            }
            return false;
        }

        public void ContinueToMapScene() {
            _sceneManager.MoveToScene(_sceneManager.GetAfterLevelScene(), false);
        }

        public void RestartCurrentScene() {
            _sceneManager.ReplayLevel();
        }
    }
}
