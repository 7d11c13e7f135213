/*
 * Shows a fill bar that rises from 0 to 1 over a given time, either once with an optional callback
 * or repeating; when ManualMode is on, the fill is set directly instead.
 */
using System;
using UnityEngine;

namespace game
{
    public class CTimeBar : MonoBehaviour
    {
        public bool RepeatFilling;
        public bool ManualMode;
        public bool Paused { get; set; }

        private UnityEngine.UI.Image _image;
        private float _fillingTime;
        private float _timePassed;
        private Action _onFilledAction;

        private void Awake()
        {
            // The second Image found in the children is the fill image.
            _image = GetComponentsInChildren<UnityEngine.UI.Image>()[1];
            _image.fillAmount = 0;
            // Outside manual mode, the bar stays hidden until StartFilling activates it.
            if(!ManualMode)
                gameObject.SetActive(false);
        }

        public void FillPercentAmount(float fillAmount)
        {
            _image.fillAmount = fillAmount;
        }

        /// <summary>
        /// This overload leaves any callback set earlier in place; the three-argument overload
        /// replaces it.
        /// </summary>
        public void StartFilling(float totalTime)
        {
            _fillingTime = totalTime;
            _timePassed = 0;
            gameObject.SetActive(true);
        }

        public void StartFilling(float totalTime, float timePassed = 0, Action onFilled = null)
        {
            _fillingTime = totalTime;
            _timePassed = timePassed;
            gameObject.SetActive(true);
            _onFilledAction = onFilled;
        }

        private void Update()
        {
            // A disabled image, a pause or manual mode freezes the timer where it is.
            if (!_image.enabled || Paused || ManualMode)
                return;

            _timePassed += Time.deltaTime;
            if (_timePassed >= _fillingTime)
            {
                if (RepeatFilling)
                    _timePassed = 0;
                else
                {
                    gameObject.SetActive(false);
                    _timePassed = _fillingTime;
                }
                // The callback fires only on the first completed fill, since it is cleared right
                // after; a repeating bar keeps cycling without it.
                _onFilledAction?.Invoke();
                _onFilledAction = null;
            }

            // With a total of 4 seconds and 1 second passed, the fill is 0.25.
            _image.fillAmount = _timePassed/ _fillingTime;
        }
    }
}
