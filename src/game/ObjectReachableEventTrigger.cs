/*
 * Fires once every worker type required by the current stage of the sibling CInteractableObject
 * can reach that object. Start finds that component and polls every half second until the trigger
 * has fired. If the component is missing, an error is logged and no polling runs.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class ObjectReachableEventTrigger : GameEventTrigger
    {
        private CInteractableObject _interactableObject;

        void Start()
        {
            _interactableObject = GetComponent<CInteractableObject>();
            
            if (_interactableObject == null)
            {
                Debug.LogError("Missing CInteractableObject for ObjectReachableEventTrigger component");
                return;
            }
            
            StartCoroutine(CheckIfReachableCoroutine());
        }

        private IEnumerator CheckIfReachableCoroutine()
        {
            while (!IsTriggered)
            {
                var isReachable = true;
                // Checks every required worker. An empty list counts as reachable, so the trigger
                // fires on the first poll.
                foreach (var requiredWorker in _interactableObject.CurrentStage.RequiredWorkers)
                {
                    if (!CUnitController.Instance.HeroCanCame(requiredWorker.workerType, _interactableObject, false))
                    {
                        isReachable = false;
                    }
                }

                if (isReachable)
                {
                    Trigger();
                }
                
                // After Trigger, this wait still runs once; the loop then ends because IsTriggered
                // is true.
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
