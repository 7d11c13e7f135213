/*
 * Lets other code encase this object in ice, and blocks a new freeze while frozen and for half a
 * second after the ice breaks. Freezing also needs the object to be active and its
 * CInteractableObject to be neither worked on nor disabled.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class CFreezeableObject : MonoBehaviour
    {
        private const float AfterBreakCooldown = 0.5f;

        private GameObject _iceBlock;
        private CInteractableObject _interactableObject;
        private bool _isCooldownActive;

        public bool CanFreeze()
        {
            return _iceBlock == null &&
                   !_isCooldownActive &&
                   gameObject.activeSelf &&
                   !_interactableObject.IsWorkTarget &&
                   !_interactableObject.InteractionDisabled;
        }
        
        public void Freeze(GameObject icePrefab)
        {
            if (!CanFreeze())
            {
                return;
            }

            _iceBlock = Instantiate(icePrefab, transform);
            
            var newZ = _iceBlock.transform.position;
            // Moves the ice 0.1 toward negative z, which puts it in front of the object for a
            // camera looking along +z.
            newZ.z -= 0.1f;
            _iceBlock.transform.position = newZ;
            
            _iceBlock.GetComponent<Ice>().OnBreak.AddListener(() =>
            {
                // Breaking clears the block and starts the short cooldown.
                _iceBlock = null;
                                
                StartCoroutine(CantFreezeCooldown());
            });
        }

        public void Unfreeze()
        {
            if (_iceBlock != null)
            {
                // _iceBlock is not cleared here; only the OnBreak listener set in Freeze clears
                // it.
                _iceBlock.GetComponent<Ice>().Break();
            }
        }

        private void Awake()
        {
            // CanFreeze reads this, so a CInteractableObject must be on the same object.
            _interactableObject = GetComponent<CInteractableObject>();
        }

        private IEnumerator CantFreezeCooldown()
        {
            _isCooldownActive = true;
            yield return new WaitForSeconds(AfterBreakCooldown);
            _isCooldownActive = false;
        }
    }
}
