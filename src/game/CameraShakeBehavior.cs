using System.Collections;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Shakes the local position randomly within the Magnitude range around the stored position.
    /// </summary>
    public class CameraShakeBehavior : MonoBehaviour
    {
        public float Magnitude = 1;
        
        private Coroutine _cameraShakeCoroutine;
        private Vector3 _originalPos;

        /// <summary>
        /// Calling this again first stops the shake it started and puts the position back.
        /// </summary>
        public void StartShaking()
        {
            if (_cameraShakeCoroutine != null)
                StopShaking();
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
                transform.localPosition = new Vector3(_originalPos.x + magnitudeX, _originalPos.y + magnitudeY, _originalPos.z);
                yield return null;
            }

        }
    }
}
