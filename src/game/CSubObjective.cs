/*
 * Base for one part of an objective. RuntimeInit registers it with the objective that
 * CObjectivesController returns for ObjectiveIndex. Subclasses report progress through
 * DecreaseCounter and Complete, which raise UnityEvents for listeners. UndoComplete clears the
 * flag and asks the controller to revert the objective. CSubObjectiveManual exposes completion for
 * direct calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public abstract class CSubObjective : MonoBehaviour
    {
        #region hidden_fields

        public int  DecrementCounter { get; protected set; } = 1;

        #endregion
        #region serialized_fields

        public int     ObjectiveIndex;
        public bool    IsCompleted;
        
        [HideInInspector] public UnityEvent OnSubObjectiveComplete = new UnityEvent();
        [HideInInspector] public UnityEvent OnChangeCount          = new UnityEvent();

        #endregion

        public virtual void HideMarker(){}
        public virtual void ShowMarker(){}

        public void RuntimeInit()
        {
            var objective = CObjectivesController.Instance.GetObjectiveByIndex(ObjectiveIndex);
            // If no objective matches the index, nothing is registered.
            objective?.AddSubObjectives(new List<CSubObjective>(){this});
        }

        protected void DecreaseCounter(int value = 1)
        {
            // The counter is not clamped and reaching zero does not complete anything; subclasses
            // decide that.
            DecrementCounter -= value;
            
            OnChangeCount.Invoke();
        }
                
        protected virtual void Complete()
        {
            // Completion is reported once until UndoComplete clears the flag.
            if (IsCompleted)
                return;
            
            IsCompleted = true;
            OnSubObjectiveComplete.Invoke();
        }
        
        public virtual void UndoComplete()
        {
            IsCompleted = false;
            
            var objective = CObjectivesController.Instance.GetObjectiveByIndex(ObjectiveIndex);
            CObjectivesController.Instance.RevertObjectiveCompletion(objective);
        }
    }

    public class CSubObjectiveManual : CSubObjective
    {
        public void CompleteSubObjective() => Complete();
    }
}
