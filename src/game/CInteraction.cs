/*
 * Caches the CBaseObject on the same GameObject in Awake for subclasses to use; RequireComponent
 * makes the editor add one if it is missing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    [RequireComponent(typeof(CBaseObject))]
    public class CInteraction : MonoBehaviour
    {
        protected CBaseObject interactableObject;

        void Awake()
        {
            interactableObject = GetComponent<CBaseObject>();
            if (interactableObject == null)
                Debug.LogError("Missing CInteractableObject for CInteractiob behavior. GameObject: " + gameObject.name);
        }
    }
}
