/*
 * Collectible whose pickup is recorded once in the player profile under the name of its sprite.
 * Awake hides it outside collector mode or when that profile value is already set. A click or
 * mouse press runs Collect, which writes 1, spawns the level's interaction effect, waits two
 * seconds and hides the object.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class CollectableOwl : MonoBehaviour
    {
        public Sprite OwlSpriteToCollect;
        
        private string _owlKey;
        private CProfileManager _profileManager;
        private Coroutine      _collectCoroutine;

        public void ClickHandler()
        {
            // The stored coroutine blocks repeated clicks from collecting twice.
            if (_collectCoroutine != null)
                return;

            _collectCoroutine = StartCoroutine(Collect());

            // Turning off the collider stops further mouse events while the effect plays.
            GetComponent<Collider2D>().enabled = false;
            var a = GetComponent<AudioSource>();
            if (a != null)
                a.Play();
        }

        private void OnMouseDown() => ClickHandler();

        private void Awake()
        {
            _profileManager = GameController.Instance.GetProfileManager();
            
            if (OwlSpriteToCollect == null)
            {
                Debug.LogError($"Missing OwlSpriteToCollect for CollectableOwl component. Object: {gameObject.name}.");
                // Without a sprite there is no key, so the object stays active and is not checked
                // against the profile.
                return;
            }
            
            _owlKey = OwlSpriteToCollect.name;
            
            if (IsShouldBeDisabled())
                gameObject.SetActive(false);
        }

        private bool IsShouldBeDisabled()
        {
            if (!GameController.Instance.IsCollectorMode)
                return true;

            // Any nonzero stored value counts as already collected.
            var result = _profileManager.GetCommonProperty(_owlKey) != 0;

            return result;
        }

        private IEnumerator Collect()
        {
            _profileManager.SetCommonProperty(_owlKey, 1);
            Instantiate(CLevelController.Instance.DefaultInteractionVFX, transform);

            yield return new WaitForSeconds(2);
            
            gameObject.SetActive(false);
        }
    }
}
