/*
 * Extension methods that run an action through a MonoBehaviour's coroutine, either at the end of
 * the current frame or after a delay in scaled seconds. Both throw if the action is null.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{
    public static class ExtensionMethods
    {
        public static Coroutine ExecAtTheEndOfFrame (this MonoBehaviour monoBehaviour, Action action)
        {
            if (action == null)
                throw new Exception ("action parameter is null inside ExtensionMethods::ExecAtTheEndOfFrame func");
            // The returned Coroutine can be passed to StopCoroutine to cancel the pending action.
            // The action is also skipped if the host object is destroyed or deactivated first.
            return monoBehaviour.StartCoroutine (ActionExec (action));
        }

        public static Coroutine ExecAfterDelay (this MonoBehaviour monoBehaviour, Action action, float delay = 0f)
        {
            if (action == null)
                throw new Exception ("action parameter is null inside ExtensionMethods::ExecAtTheEndOfFrame func");
            return monoBehaviour.StartCoroutine (ActionExecAfterDelay (delay, action));
        }

        private static IEnumerator ActionExec (Action action)
        {
            yield return new WaitForEndOfFrame ();
            action ();
        }

        private static IEnumerator ActionExecAfterDelay (float delay, Action action)
        {
            yield return new WaitForSeconds (delay);
            action ();
        }
    }
}
