/*
 * Shows one of four poses by keeping exactly one child object active. Child i of the transform is
 * the pose for enum value i; Awake maps them and starts in DOWN_RIGHT. SetState takes the pose as
 * an int and throws for values outside the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NutsGame
{
    public class SquirellController : MonoBehaviour
    {
        [Serializable]
        public enum States {
            DOWN_LEFT, UP_LEFT, UP_RIGHT, DOWN_RIGHT
        }
        private readonly Dictionary<States, GameObject> _states = new Dictionary<States, GameObject>();

        public void SetState(int state)
        {
            foreach (var obj in _states.Values){
                obj.SetActive(false);
            }

            _states[(States)state].SetActive(true);
        }

        void Awake()
        {
            var statesCound = Enum.GetValues(typeof(States)).Length;
            for (int i = 0; i < statesCound; i++)
            {
                _states[(States)i] = transform.GetChild(i).gameObject;
                _states[(States)i].SetActive(false);
            }

            SetState((int)States.DOWN_RIGHT);
        }
    }
}
