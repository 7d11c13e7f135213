/*
 * Destroys the object after the length of the current base-layer animator state plus delay
 * seconds.
 */
using UnityEngine;

namespace game
{
    public class AnimationAutoDestroy : MonoBehaviour
    {
        public float delay;
        
        void Start()
        {
            Destroy(gameObject, GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length + delay);
        }

    }
}
