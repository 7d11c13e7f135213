/*
 * Clears darkness around a torch. LightUp collects each transform under this object whose name
 * contains "darkness" and starts a five-second timer. While the timer runs, Update pushes each
 * piece away from the torch. When the timer ends, the pieces are deactivated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    public class CTorch : MonoBehaviour {
        private const string DarknessObjectName = "darkness";
        private const int DarknessFlyAwayTime = 5;
        private const float DarknessMoveSpeed = 5f;
        private bool _isDarknessMoving;
        private List<Transform> _darkness;

        public void LightUp() {
            _darkness = transform.GetComponentsInChildren<Transform>()
                .Where(t => t.name.Contains(DarknessObjectName))
                .ToList();


            StartCoroutine(DarknessFlyAwayAnimation());
        }

        private System.Collections.IEnumerator DarknessFlyAwayAnimation() {
            // Update reads _darkness only while this flag is set, and LightUp fills _darkness
            // before the coroutine sets the flag.
            _isDarknessMoving = true;
            yield return new WaitForSeconds(DarknessFlyAwayTime);
            _isDarknessMoving = false;
            _darkness.ForEach(d => d.gameObject.SetActive(false));
        }

        private void Update() {
            if (_isDarknessMoving) {
                _darkness.ForEach(d => {
                    // A negative max distance makes MoveTowards move away from the target, so each
                    // piece drifts outward at 5 units per second; at 60 fps that is about 0.083
                    // units per frame.
                    d.position = Vector2.MoveTowards(d.position, transform.position, -DarknessMoveSpeed * Time.deltaTime);
                });
            }
        }
    }
}
