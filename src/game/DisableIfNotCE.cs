/*
 * Deactivates its object at Awake unless the game runs in collector mode.
 */
using UnityEngine;

namespace game
{
    public class DisableIfNotCE : MonoBehaviour
    {
        void Awake()
        {
            var isCE = GameController.Instance.IsCollectorMode;
            if (!isCE)
                gameObject.SetActive(false);
        }
    }
}
