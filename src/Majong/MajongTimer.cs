/*
 * Tracks level time and a medal that drops from 3 to 0 as time runs out. Each medal phase has its
 * own length, and the timer image fills from 1 to 0.5 during gold, 0.5 to 0.25 during silver and
 * 0.25 to 0 during bronze. Losing a medal resets the phase timer and slides and fades out one
 * star. On easy difficulty the image is hidden and the medal stays at 3, while the total time read
 * by the controller at the end keeps counting. Nothing counts while the controller is paused.
 */
using System;
using System.Collections.Generic;
using game;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Majong {
    public class MajongTimer : MonoBehaviour {
        public UnityEngine.UI.Image TimerImage;

        public float GoldTime = 60f;

        public float SilverTime = 20f;

        public float BronzeTime = 20f;

        public List<GameObject> Stars;

        /// <summary>
        /// 3 is gold, 2 silver, 1 bronze and 0 none; at 0 no branch in Update matches, so no more
        /// medals are removed.
        /// </summary>
        private int _currentMedal = 3;

        private float _currentTimer;
        private float _fullTime;

        public int Medal { get { return _currentMedal; } }

        public float FullTime { get { return _fullTime; } }

        private MajongController _controller;

        private CProfileManager _profileManager;
        private bool _isRelaxMode;

        private void Start() {
            _controller = GetComponent<MajongController>();
            _profileManager = GameController.Instance.GetProfileManager();
            if (_profileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY) {
                _isRelaxMode = true;
                TimerImage.transform.parent.gameObject.SetActive(false);
            }
        }

        private void Update() {
            if (_controller.Pause) {
                return;
            }
            _currentTimer += Time.deltaTime;
            _fullTime += Time.deltaTime;
            if (_isRelaxMode) {
                return;
            }
            if (_currentMedal == 3) {
                if (_currentTimer < GoldTime) {
                    // With GoldTime 60, at 30 s the fill is 1 - 30/120 = 0.75.
                    TimerImage.fillAmount = 1f - _currentTimer / (GoldTime * 2f);
                }
                else {
                    RemoveMedal();
                }
            }
            else if (_currentMedal == 2) {
                if (_currentTimer < SilverTime) {
                    // With SilverTime 20, at 10 s the fill is 0.5 - 10/80 = 0.375.
                    TimerImage.fillAmount = 0.5f - _currentTimer / (SilverTime * 4f);
                }
                else {
                    RemoveMedal();
                }
            }
            else if (_currentMedal == 1) {
                if (_currentTimer < BronzeTime) {
                    TimerImage.fillAmount = 0.25f - _currentTimer / (BronzeTime * 4f);
                }
                else {
                    RemoveMedal();
                }
            }
        }

        private void RemoveMedal() {
            _currentMedal--;
            _currentTimer = 0f;
            // The star index equals the new medal count, so Stars[2] goes first; Stars needs at
            // least three entries.
            var rect = Stars[_currentMedal].GetComponent<RectTransform>();
            var img = Stars[_currentMedal].GetComponent<UnityEngine.UI.Image>();
            var fromPos = rect.localPosition;
            var toPos = new Vector3(fromPos.x, fromPos.y - 50f, fromPos.z);
            StartCoroutine(CommonIncludes.UniversalLerp(fromPos, toPos, 0.25f, (p) => { rect.localPosition = p; }));
            StartCoroutine(CommonIncludes.UniversalLerp(1f, 0f, 0.25f, (a) => { img.color = new Color(1f, 1f, 1f, a); }));
        }
    }
}
