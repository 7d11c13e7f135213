/*
 * Trigger that fires when ActivateTrigger is called; repeated calls have no further effect.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class ManualEventTrigger : GameEventTrigger
    {
        public void ActivateTrigger()
        {
            Trigger();
        }
    }
}
