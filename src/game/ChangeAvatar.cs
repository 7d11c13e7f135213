/*
 * Animator state behaviour that replaces the Animator's avatar with avatar_death on entering its
 * state.
 */
using UnityEngine;

namespace game {
    public class ChangeAvatar : StateMachineBehaviour {

        public Avatar avatar_walk;
        public Avatar avatar_death;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.avatar = avatar_death;
        }

    }
}
