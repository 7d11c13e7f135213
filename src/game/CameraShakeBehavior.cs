using System.Collections;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Shakes the local position randomly within the Magnitude range around the origin, not around
    /// the stored position.
    /// </summary>
    public class CameraShakeBehavior : MonoBehaviour
    {
        public float Magnitude = 1;
        
        private Coroutine _cameraShakeCoroutine;
        private Vector3 _originalPos;

        /// <summary>
        /// Calling this twice starts a second coroutine and loses the handle to the first one,
        /// which then keeps running.
        /// </summary>
        public void StartShaking()
        {
            _originalPos = transform.localPosition;
            _cameraShakeCoroutine = StartCoroutine(CameraShake());
        }

        public void StopShaking()
        {
            transform.localPosition = _originalPos;
            // Throws if StartShaking was never called, because the handle is null.
            StopCoroutine(_cameraShakeCoroutine);
        }

        IEnumerator CameraShake()
        {
            while (true)
            {
                float magnitudeX = UnityEngine.Random.Range(-1f, 1f) * Magnitude;
                float magnitudeY = UnityEngine.Random.Range(-1f, 1f) * Magnitude;
                transform.localPosition = new Vector3(magnitudeX, magnitudeY, _originalPos.z);
                yield return null;
            }

        }
    }
}
