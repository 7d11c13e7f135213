/*
 * Runs the tutorial. Awake collects every CTutorialHint below this object, including inactive
 * ones. If hints are enabled in the profile, the tutorial starts after one frame and an optional
 * delay. Hints are taken in hierarchy order, and each completed hint calls NextHint. A hint whose
 * show-triggers have not all fired is parked in a waiting queue. Parked hints are retried on later
 * completions and, once the ordered list is used up, every half second, so hints can appear out of
 * order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class CTutorialControl : MonoBehaviour
    {
        public float TutorialStartDelay;
        /// <summary>
        /// _currentHintIndex points at the last hint taken from _hints. It starts at -1, so the
        /// first NextHint takes index 0.
        /// </summary>
        private readonly List<CTutorialHint> _hints = new List<CTutorialHint>();
        private readonly List<CTutorialHint> _waitingQueue = new List<CTutorialHint>();
        private int _currentHintIndex;
        private Canvas _canvas;

        private void Awake()
        {
            _canvas = GetComponent<Canvas>();
            _hints.AddRange(GetComponentsInChildren<CTutorialHint>(true));
            
            if (_hints.Count > 0 && GameController.Instance.GetProfileManager().IsHintsEnabled())
            {
                StartCoroutine(StartTutorialCoroutine());
            }
        }

        private void Update() {
            // Sorting order is 1 while the base UI panel is visible and 2 otherwise, checked again
            // every frame.
            _canvas.sortingOrder = CLevelController.Instance.IsBaseUiPanelVisible() ? 1 : 2;
        }

        public void OffTutorial()
        {
            // Stores 0 under isShowHint in the profile, then hides every hint and this object.
            GameController.Instance.GetProfileManager().SetCommonProperty("isShowHint", 0);
            _hints.ForEach(h => h.Disable());
            gameObject.SetActive(false);
        }

        private void StartTutorial() {
            _currentHintIndex = -1;
            _hints.ForEach(h => h.OnHintCompletedEvent.AddListener(NextHint));
            NextHint();
        }

        private void NextHint()
        {
            // Waiting hints come first: the earliest one whose show-triggers have all fired is
            // shown before the index moves on.
            var hintInQueue = _waitingQueue.Find(hint => !hint.IsUncompletedShowTriggersExists());
            if (hintInQueue != null)
            {
                _waitingQueue.Remove(hintInQueue);
                hintInQueue.Show();
                return;
            }

            if (_currentHintIndex < _hints.Count - 1)
            {
                _currentHintIndex++;
                var nextHint = _hints[_currentHintIndex];
                if (nextHint.IsUncompletedShowTriggersExists())
                {
                    _waitingQueue.Add(nextHint);
                    // The recursion tries the next hint in order right away. Each call either
                    // advances the index or returns, so the depth is at most the number of hints.
                    NextHint();
                    return;
                }
                nextHint.Show();
            }
            else if (_waitingQueue.Count > 0)
            {
                // Every hint has been taken but some still wait, so NextHint runs again after 0.5
                // s. This polling stops once the queue is empty.
                this.ExecAfterDelay(NextHint, 0.5f);
            }
        }
        
        private IEnumerator StartTutorialCoroutine()
        {
            // Waits one frame, so the first hint is never shown during the Awake pass.
            yield return null;
            if (TutorialStartDelay > 0)
            {
                yield return new WaitForSeconds(TutorialStartDelay);
            }
            StartTutorial();
        }
    }
}
