/*
 * Turns managed interactable objects off for Cooldown seconds, then turns each back on and resets
 * it. Objects not in ManagedObjects are ignored. ShutdownAll also stops pending timers, so nothing
 * reappears.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    public class CooldownObjectsController : MonoBehaviour
    {
        public List<CInteractableObject> ManagedObjects;
        public float Cooldown = 30;
        
        public void ShutdownObjectUntilCooldown(CInteractableObject obj) => 
            StartCoroutine(ShutdownObject(obj));

        public void ShutdownAll()
        {
            ManagedObjects.ForEach(o => o.gameObject.SetActive(false));
            // Stopping the coroutines keeps earlier cooldowns from re-enabling objects.
            StopAllCoroutines();
        }

        private IEnumerator ShutdownObject(CInteractableObject obj)
        {
            if (!ManagedObjects.Contains(obj))
                yield break;
            
            obj.gameObject.SetActive(false);
            yield return new WaitForSeconds(Cooldown);
            obj.gameObject.SetActive(true);
            obj.ResetObject();
        }
    }
}
