/*
 * Fades the attached SpriteRenderer to transparent over FadeOutTime seconds after FadeOut is
 * called, then deactivates the object.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class FadeOutBehavior : MonoBehaviour
    {
        public float FadeOutTime = 1f;
    
        private SpriteRenderer _spriteRenderer;
        
        public void FadeOut()
        {
            StartCoroutine(FadeOutRoutine());
        }

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        private IEnumerator FadeOutRoutine()
        {
            var timePassed = 0f;
            while(timePassed <= FadeOutTime)
            {
                timePassed += Time.deltaTime;
                var color = _spriteRenderer.color;
                // Alpha starts from 1, not from the sprite's current alpha, and falls linearly.
                // With FadeOutTime 1 and 0.25 s passed, alpha is 0.75.
                color.a = 1f - timePassed/FadeOutTime;
                _spriteRenderer.color = color;
                yield return null;
            }
            gameObject.SetActive(false);
        }
    }
}
