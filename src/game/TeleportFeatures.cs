/*
 * Hides and shows the hero of each listed people type by toggling its "image" child and calling
 * SetVisible. TeleportAway hides them after 3.5 s and TeleportAwayNow hides them at once.
 * TeleportInGame hides them at once and shows them again after 3.5 s. Nothing cancels an earlier
 * call, so overlapping calls run side by side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class TeleportFeatures : MonoBehaviour
    {
        public List<E_PEOPLE_TYPE> PeoplesType = new List<E_PEOPLE_TYPE>();

        public void TeleportAway()
        {
            StartCoroutine(Away(3.5f));
        }

        public void TeleportAwayNow()
        {
            StartCoroutine(Away(0f));
        }

        private IEnumerator Away(float waitTime)
        {
            // A zero wait skips the yield, so hiding happens in the same frame as the call.
            if (waitTime > 0)
            {
                yield return new WaitForSeconds(waitTime);
            }
            SetVisibility(false);
        }

        public void TeleportInGame()
        {
            StartCoroutine(In());
        }

        private IEnumerator In()
        {
            SetVisibility(false);

            yield return new WaitForSeconds(3.5f);

            SetVisibility(true);
        }

        private void SetVisibility(bool visibility)
        {
            foreach (var hero in PeoplesType)
            {
                var currentHero = CUnitController.Instance.GetHero(hero);
                currentHero.transform.Find("image").gameObject.SetActive(visibility);
                currentHero.SetVisible(visibility);
            }
        }
    }
}
