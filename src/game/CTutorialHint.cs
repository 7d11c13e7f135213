/*
 * One tutorial step. It starts hidden, is shown by CTutorialControl, and places an arrow over each
 * listed object. Once enough TriggersToHide have fired, it hides itself and its arrows and raises
 * OnHintCompletedEvent. TriggersToShow only decide whether the hint may be shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class CTutorialHint : MonoBehaviour
    {
        /// <summary>
        /// Hide-trigger activations needed to close the hint; Awake replaces 0 with the full count
        /// of TriggersToHide.
        /// </summary>
        public int TriggersCountBeforeHide;
        public CTutorialArrow TutorialArrowPrefab;
        public bool DisableForEasyMode;

        [HideInInspector] 
        public UnityEvent OnHintCompletedEvent = new UnityEvent();
        public List<GameEventTrigger> TriggersToShow = new List<GameEventTrigger>();
        public List<GameEventTrigger> TriggersToHide = new List<GameEventTrigger>();
        public List<GameObject> ObjectsToPoint = new List<GameObject>();
        private readonly List<CTutorialArrow> _tutorialArrows = new List<CTutorialArrow>();
        /// <summary>
        /// Trigger fires only while IsTriggered is unset, so this counts how many hide triggers
        /// have fired.
        /// </summary>
        private int _triggeredEventsCount;

        public bool IsUncompletedShowTriggersExists()
        {
            // True when any show-trigger has not fired; an empty list gives false, so such a hint
            // can be shown at once.
            return TriggersToShow.Find(t => !t.IsTriggered) != null;
        }
        
        public void Show()
        {
            gameObject.SetActive(true);
            // If the hide count is already reached, the hint closes at once and no arrows are
            // created.
            if (CheckTriggerEventsCount() == false)
            {
                InitArrows();
            }
        }

        public void Disable()
        {
            gameObject.SetActive(false);
            _tutorialArrows.ForEach(arrow=>arrow.gameObject.SetActive(false));
            OnHintCompletedEvent.Invoke();
        }

        private void Awake()
        {
            gameObject.SetActive(false);
            if (TriggersCountBeforeHide == 0)
                TriggersCountBeforeHide = TriggersToHide.Count;
            // These listeners also count hide triggers that fire while the hint is hidden, so a
            // step done early can close the hint as soon as it is shown.
            TriggersToHide.ForEach(t => t.OnTriggerActivated.AddListener(() => {
                _triggeredEventsCount += 1;
            }));
        }

        private void InitArrows()
        {
            foreach (var objectToPoint in ObjectsToPoint)
            {
                var disabledForEasy =
                    DisableForEasyMode && GameController.Instance.GetProfileManager().CurrentProfileDifficulty ==
                    DIFFICULTY_NAMES.EASY;
                // A missing or inactive target, or easy difficulty with DisableForEasyMode set,
                // closes the whole hint, not only that arrow. Arrows already created for earlier
                // targets are hidden by Disable.
                if (objectToPoint == null || !objectToPoint.gameObject.activeSelf || disabledForEasy)
                {
                    Disable();
                    return;
                }
                // Arrows are parented to the hint's parent rather than the hint, which is why
                // Disable hides them one by one.
                var tutorialArrow = Instantiate(TutorialArrowPrefab, transform.parent);
                tutorialArrow.Initialize(objectToPoint);
                _tutorialArrows.Add(tutorialArrow);
            }
        }

        private void Update()
        {
            // Checked every frame while the hint is active, so it closes on the frame the count is
            // reached.
            CheckTriggerEventsCount();
        }

        private bool CheckTriggerEventsCount()
        {
            if (_triggeredEventsCount < TriggersCountBeforeHide) return false;
            Disable();
            return true;
        }
    }
}
