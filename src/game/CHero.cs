/*
 * Adds hero behaviour on top of CWorker: walking to the waypoint nearest a target object and then
 * facing it, dancing, scaling a 3D model, and a gold upgrade. Start registers the hero with
 * CUnitController and caches an optional "upgrade_animation" child under the model. Upgrade later
 * shows that child after changing hero_type, the animator controller and the textures or sprite.
 * UnityEvents tell listeners when a target is added or the hero is upgraded.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace game
{
    public class CHero : CWorker
    {
        public UnityEngine.RuntimeAnimatorController UpgradedVersionAnimationController;
        public UnityEngine.Sprite UpgradedSprite;

        private GameObject _upgradeAnimation;

        public UnityEvent OnHeroUpgrade = new UnityEvent();
        public UnityEvent OnTargetAdded = new UnityEvent();

        public override async void AddTarget(CInteractableObject target)
        {
            // Listeners are notified before the base handling runs, so they see the state from
            // before the target is added.
            OnTargetAdded.Invoke();
            base.AddTarget(target);
        }

        public async void MoveTo(GameObject obj)
        {
            // The hero stops at the nearest waypoint, not at obj's own position. The lines below
            // run only once that move finishes. Because the method is async void, callers cannot
            // wait for it.
            await AwaitMoveTo(CWaypoints.Instance.GetNearPoint(obj.transform.position));
            SetDirection(obj);
            StateMachine.SetTrigger("DefaultTrigger");
        }

        public async void MoveToAndRotateFace(GameObject obj)
        {
            await AwaitMoveTo(CWaypoints.Instance.GetNearPoint(obj.transform.position));
            // The facing point is worked out from the hero's own position and the plane-forward
            // vector, not from obj, so the final facing does not depend on where obj is.
            SetDirection(transform.position - CommonIncludes.PlaneForwardDirection);
            StateMachine.Play(Idle);
        }

        public void SetDanceState()
        {
            if (StateMachine)
            {
                // The whole step is skipped when no StateMachine is assigned.
                StopMoving();
                StateMachine.Play(DanceAction);
            }
        }

        public void ScaleWithCoeff(float k)
        {
            if (Is3DModel)
            {
                // The current scale is multiplied, so repeated calls compound: calling with k=2
                // twice gives 4 times the size. Sprite heroes are left unchanged.
                ModelTransform.transform.localScale = ModelTransform.transform.localScale * k;
            }
        }

        public void Upgrade()
        {
            // Only the three base types map to gold. Any other type, including one that is already
            // gold, logs an error and returns before any visual change or event.
            switch (hero_type) {
                case E_PEOPLE_TYPE.E_HERO_BIG: hero_type = E_PEOPLE_TYPE.E_HERO_BIG_GOLD; break;
                case E_PEOPLE_TYPE.E_HERO_SMALL: hero_type = E_PEOPLE_TYPE.E_HERO_SMALL_GOLD; break;
                case E_PEOPLE_TYPE.E_RATATOSK: hero_type = E_PEOPLE_TYPE.E_RATATOSK_GOLD; break;
                default:
                    Debug.LogError("Trying to upgrade invalid type of hero!");
                    return;
            }

            if (UpgradedVersionAnimationController != null)
            {
                StateMachine.runtimeAnimatorController = UpgradedVersionAnimationController;
            }
            if (UpgradedSprite != null)
            {
                if(Is3DModel)
                {
                    var all_renders = ModelTransform.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
                    foreach (var render in all_renders)
                    {
                        // Only the first material of each skinned renderer gets the new texture.
                        render.materials[0].mainTexture = UpgradedSprite.texture;
                    }
                }
                else
                {
                    ModelTransform.GetComponent<SpriteRenderer>().sprite = UpgradedSprite;
                }
            }
            // This is null when Start found no "upgrade_animation" child, and then nothing is
            // shown.
            _upgradeAnimation?.gameObject.SetActive(true);

            OnHeroUpgrade.Invoke();
        }
        
        
        protected void Start()
        {
            // Start is hidden rather than overridden, so the base setup must be called explicitly,
            // before the hero registers.
            base.Start();
            CUnitController.Instance.AddHero(this);

            _upgradeAnimation = ModelTransform.transform.Find("upgrade_animation")?.gameObject;
        }
        
    }
}
