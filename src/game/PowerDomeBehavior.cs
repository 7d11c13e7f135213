/*
 * Breakable dome the player clicks. Each mouse release counts a click, plays a click sound, fills
 * the child CTimeBar and switches which state child is visible. After ClicksToBreak clicks, it
 * plays the break sound, disables its collider and bar, and waits BreakAnimTime. It then
 * deactivates itself and raises OnDomeBreak. State children are all children without a CTimeBar,
 * ordered by name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
    public class PowerDomeBehavior : MonoBehaviour
    {
        public int ClicksToBreak = 15;
        public float BreakAnimTime = 1f;
        public AudioClip ClickSound;
        public AudioClip BreakSound;
        public UnityEvent OnDomeBreak = new UnityEvent();

        private List<GameObject> _states = new List<GameObject>();
        private int _currentStateIndex = -1;
        private AudioSource _audioSource;
        private Collider2D _collider;
        private int _clicks;
        private CTimeBar _progressBar;
        private CSoundManager _soundManager;

        private void Awake() {
            _soundManager = GameController.Instance.GetSoundManager();
            _audioSource = _soundManager.AttachSfxAudioSource(gameObject);
            _collider = GetComponent<Collider2D>();
            _progressBar = GetComponentInChildren<CTimeBar>(true);
            var tempStatesList = new List<GameObject>();
            foreach (Transform child in transform)
            {
                if(child.GetComponent<CTimeBar>() == null)
                    tempStatesList.Add(child.gameObject);
            }
            // Sorting by name sets the state order. Index 0 is visible only until the first click,
            // because RenderState picks indexes from 1 upward.
            _states = tempStatesList.OrderBy(el=>el.name).ToList();
            
        }

        private void OnMouseUp() {
            _clicks++;
            _soundManager.StartSound(this, _audioSource, ClickSound, 0);
            RenderState();
            if (_clicks >= ClicksToBreak) {
                HandleBreak();
            }
        }

        private void RenderState()
        {
            // With 4 states and 15 clicks to break, click 5 gives 3*5/15 = 1, click 10 gives 2 and
            // click 15 gives 3. Integer division rounds down, and the clamp keeps the result
            // between 1 and Count-1.
            var stateIndex = _clicks == 1
                ? 1
                : Mathf.Clamp((_states.Count - 1) * _clicks / ClicksToBreak, 1, _states.Count - 1);
            _progressBar.FillPercentAmount((float)_clicks/ClicksToBreak);
            // The bar updates on every click, but the sound and the visible state change only when
            // the index moves.
            if (_currentStateIndex == stateIndex) return;
            _currentStateIndex = stateIndex;
            _soundManager.PlayOneShotSound(BreakSound);
            for (var i = 0; i < _states.Count; i++) {
                _states[i].SetActive(i == _currentStateIndex);
            }
        }

        private void HandleBreak()
        {
            StartCoroutine(Break());
        }

        private IEnumerator Break() {
            _soundManager.PlayOneShotSound(BreakSound);
            // Disabling the collider stops further OnMouseUp calls, so the break sequence starts
            // only once.
            _collider.enabled = false;
            _progressBar.gameObject.SetActive(false);
            yield return new WaitForSeconds(BreakAnimTime);
            gameObject.SetActive(false);
            OnDomeBreak.Invoke();
        }
    }
}
