/*
 * A choice object that goes through a cooldown after its work finishes and cannot be used during
 * it. It then resets to stage 0 and raises OnColldownPassed. A timebar and a cooldown animation
 * show the remaining time while particles are paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class CChoiceRestorable : CChoiceObject
    {
        private CTimeBar timebar;
        public float cooldownTime = 10;
        private readonly string cooldownAnimationName = "Cooldown";
        public UnityEvent OnColldownPassed = new UnityEvent();

        private void Reset()
        {
            // Editor default: one stage that needs a single worker with the "search" animation for
            // 3 seconds.
            stages = new List<Stage> {new Stage {RequiredWorkers = new List<RequiredWorker> {new RequiredWorker {workerType = E_PEOPLE_TYPE.E_WORKER, Animation = "search"}}, WorkTime = 3f}};
        }

        public override void MoveToNextStage()
        {
            // Clears the current choice before the cooldown starts.
            CurrentStageIndex = -1;
            StartCoroutine(HandleCooldown());
        }

        protected void Awake()
        {
            base.Awake();
            
            timebar = GetComponentInChildren<CTimeBar>(true);
        }

        protected override void OnObjectStagesComplete()
        {
            StartCoroutine(HandleCooldown());
        }

        private IEnumerator HandleCooldown()
        {
            // With a zero or negative cooldownTime the coroutine ends at once, with no reset and
            // no OnColldownPassed.
            if (cooldownTime > 0)
            {
                InteractionDisabled = true;
                timebar.StartFilling(cooldownTime);

                var particles = MainImage.GetComponentInChildren<ParticleSystem>();
                if (particles)
                {
                    particles.Stop();
                }
                
                // Playback speed scales with 1/cooldownTime, so 10 seconds gives 0.1.
                MainImage.PlayAnimation(cooldownAnimationName, 1f / cooldownTime);
                yield return new WaitForSeconds(cooldownTime);
                                
                if (particles)
                {
                    particles.Play();
                }
                
                ResetObject(0);
                OnColldownPassed.Invoke();
            }
        }
    }
}
