/*
 * Tracks collection of a set number of one resource. The level controller's resource-change event
 * recomputes how many are still missing from the inventory count for ResourceSprite, raises
 * OnChangeCount, and completes once the target is reached.
 */
using System;
using UnityEngine;
using Object = System.Object;

namespace game
{
    public class CSubObjectiveResource : CSubObjective
    {
        public Sprite ResourceSprite;
        public int ResourceCount;
        private int _currentResourceCount;
        private CLevelController _levelController;

        public CSubObjectiveResource() {}

        private void Awake()
        {
            DecrementCounter = ResourceCount;
        }

        private void Start()
        {
            _levelController = CLevelController.Instance;
            _levelController.OnResourceCountChange.AddListener(OnResourceCountChange);
        }

        private void OnResourceCountChange()
        {
            _currentResourceCount = _levelController.GetInventoryObjectCount(ResourceSprite);
            // Goes negative when the inventory holds more than needed: 7 held against a
            // ResourceCount of 5 gives -2.
            DecrementCounter = ResourceCount - _currentResourceCount;
            OnChangeCount.Invoke();
            if (_currentResourceCount >= ResourceCount) Complete();
        }

    }
}
