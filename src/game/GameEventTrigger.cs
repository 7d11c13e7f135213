/*
 * Base for one-shot triggers: subclasses call Trigger, which sets IsTriggered and raises
 * OnTriggerActivated only the first time.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public abstract class GameEventTrigger : MonoBehaviour
    {
        public bool IsTriggered { get; set; }

        [HideInInspector]
        public UnityEvent OnTriggerActivated = new UnityEvent();

        protected void Trigger(){
            // Later calls return here; resetting IsTriggered through its public setter lets the
            // trigger fire again.
            if(IsTriggered)
                return;
                
            IsTriggered = true;
            OnTriggerActivated.Invoke();
        }
    }
}
