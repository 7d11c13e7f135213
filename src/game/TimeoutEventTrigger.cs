/*
 * Fires once Timeout seconds of scaled game time have passed since updates began; later frames
 * call Trigger again, but it has no further effect.
 */
using UnityEngine;

namespace game
{
    public class TimeoutEventTrigger : GameEventTrigger
    {
        public float Timeout;

        private float _timePassed;

        private void Update()
        {
            _timePassed += Time.deltaTime;
            if (_timePassed >= Timeout)
            {
                Trigger();
            }
        }
    }
}
