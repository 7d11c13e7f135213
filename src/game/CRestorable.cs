/*
 * Interactable that locks itself for cooldownTime seconds after its stages complete, while a time
 * bar fills and a cooldown animation plays. It then resets to the first stage and raises
 * OnColldownPassed, so it can be worked again. Reset fills in one "search" stage lasting 3
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// After complete, there is a cooldown time after which it's complete again
    /// </summary>
    public class CRestorable : CInteractableObject
    {
        public float cooldownTime = 10f;
        public UnityEvent OnColldownPassed = new UnityEvent();
        private readonly string cooldownAnimationName = "Cooldown";
        private CTimeBar _timebar;

        private void Reset()
        {
            stages = new List<Stage>
            {
                new Stage
                {
                    RequiredWorkers = new List<RequiredWorker>()
                    {
                        new RequiredWorker
                        {
                            workerType = E_PEOPLE_TYPE.E_WORKER,
                            Animation = "search",
                        }
                    },
                    WorkTime = 3f
                }
            };
        }

        protected void Awake()
        {
            // Calls the base Awake so MainImage, which HandleCooldown uses, is still found.
            base.Awake();
            _timebar = GetComponentInChildren<CTimeBar>(true);
        }

        protected override void OnObjectStagesComplete()
        {
            StartCoroutine(HandleCooldown());
        }

        private IEnumerator HandleCooldown()
        {
            InteractionDisabled = true;
            // A zero or negative cooldown skips the wait and resets on the same frame.
            if (cooldownTime > 0f)
            {
                _timebar.StartFilling(cooldownTime);
                // The speed argument is 1 / cooldownTime, which is 0.1 for the default 10 seconds.
                MainImage.PlayAnimation(cooldownAnimationName, 1f / cooldownTime);
                yield return new WaitForSeconds(cooldownTime);
            }

            ResetObject();
            OnColldownPassed.Invoke();
        }
    }
}
