/*
 * Bobbing arrow placed over a target. Initialize moves it to the target's world position and
 * resets its scale. It tilts the arrow 120 degrees when the target is above y = 4.5. Update then
 * moves the first child up and down.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CTutorialArrow : MonoBehaviour
    {
        private GameObject _objectToPoint;
        private Transform _arrowTransform;
        private float _time;

        public void Initialize(GameObject objectToPoint)
        {
            _objectToPoint = objectToPoint;
            SetTransform();
        }

        private void SetTransform()
        {
            // Initialize must run before the first Update, because AnimateArrow moves this child.
            _arrowTransform = transform.GetChild(0);
            transform.localScale = Vector3.one;
            transform.position = _objectToPoint.transform.position;
            if (transform.position.y > 4.5)
            {
                transform.localRotation = Quaternion.Euler(0,0, 120);
            }
        }

        private void Update()
        {
            AnimateArrow();
        }

        private void AnimateArrow()
        {
            // Unscaled time keeps the arrow moving while Time.timeScale is 0. The factor 2 gives a
            // period of π, about 3.14 s, and the child moves ±25 local units.
            _time += Time.unscaledDeltaTime * 2;
            _arrowTransform.localPosition = new Vector3(0, Mathf.Sin(_time) * 25);
        }
    }
}
