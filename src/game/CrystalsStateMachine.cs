/*
 * Maps combinations of crystal positions to sets of active scene objects. Start subscribes to
 * every crystal listed in the first state. On each crystal change the first state whose crystals
 * all match becomes current. When that differs from the previous one, every managed object is
 * turned off, the state's objects are turned on and its event is invoked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    [System.Serializable]
    public class CrystalState
    {
        public Crystal                 Crystal;
        public Crystal.CrystalStates   State;
    }

    [System.Serializable]
    public class CrystalStateMachineState
    {
        public List<CrystalState> CrystalStates;
        public List<GameObject>   ActiveGameObjects;
        
        public UnityEvent OnStateActivated = new UnityEvent();
    }
    
    public class CrystalsStateMachine : MonoBehaviour
    {
        public List<GameObject>   ManagedObjects;
        public List<CrystalStateMachineState> States;

        private readonly HashSet<Crystal> _managedCrystals = new HashSet<Crystal>();

        private CrystalStateMachineState _currentState;

        private void Start()
        {
            // Requires at least one state; only crystals named in States[0] are subscribed, and
            // the HashSet keeps duplicates from subscribing twice.
            States[0].CrystalStates.ForEach(state => _managedCrystals.Add(state.Crystal));
            
            foreach (var crystal in _managedCrystals) 
                crystal.OnCrystalStateChange.AddListener(OnCrystalStateChange);
        }

        private void OnCrystalStateChange()
        {
            // Returns the earliest matching state, and a state with no crystal entries always
            // matches.
            var state = States.Find(s =>
            {
                foreach (var ss in s.CrystalStates)
                {
                    if (ss.State != ss.Crystal.State)
                        return false;
                }
                
                return true;
            });
            
            // Compared by reference; while no state matches and none was current, objects are left
            // as they are.
            if (_currentState == state)
                return;
            
            _currentState = state;
            
            // With no matching state everything managed ends up off.
            ManagedObjects.ForEach(o => o.SetActive(false));
            
            _currentState?.ActiveGameObjects.ForEach(o => o.SetActive(true));
            
            _currentState?.OnStateActivated.Invoke();
        }
    }
}
