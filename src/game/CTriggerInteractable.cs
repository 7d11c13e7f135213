using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace game

{
    public class CTriggerInteractable : CInteractableObject
    {
        public UnityEvent OnArrival = new UnityEvent();

        /// <summary>
        /// Asks the unit controller to send one worker of each type the current stage requires,
        /// once until the work is finished or cancelled; clicks on a finished trigger are ignored.
        /// </summary>
        public override void HandleInteraction()
        {
            if (IsWorkTarget || CurrentStage == null) return;
            var workersTypes = CurrentStage.RequiredWorkers.Select(rw=>rw.workerType).ToList();
            CUnitController.Instance.AddWorkerTarget(this, workersTypes);
            IsWorkTarget = true;
        }

        /// <summary>
        /// OnArrival fires only after as many matching workers have arrived as the stage requires;
        /// the workers that arrive earlier wait idle.
        /// </summary>
        public override void StartWorking(IUniversalWorker worker)
        {
            var currentWorker = CurrentStage.RequiredWorkers.Find(w=> CommonIncludes.IsPeopleTypesEqual(w.workerType, worker.worker_type));
            // Find returns default(RequiredWorker) when no type matches, so a worker of a type the
            // stage doesn't need is ignored.
            if(currentWorker.Equals(default(RequiredWorker)))
                return;
            _arrivedWorkers.Add(worker);
            if (_arrivedWorkers.Count < CurrentStage.RequiredWorkers.Count) {
                worker.SetWorkAnimation("Idle", 0f);
                return;
            }
            OnArrival.Invoke();
        }
    }
    
}
