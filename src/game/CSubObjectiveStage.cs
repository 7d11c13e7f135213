/*
 * Completes a subobjective when a named stage of the interactable object on the same GameObject
 * finishes, and drives an objective marker above that object. Awake subscribes to the object's
 * stage-completed event and looks for a marker; Start creates a default marker if none was found.
 * While the marker is shown, a coroutine sets its state about once a second from whether the
 * object's current stage can be completed now. Hiding the marker stops that coroutine, and showing
 * it restarts the coroutine if it is not already running.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    [RequireComponent(typeof(CInteractableObject))]
    public class CSubObjectiveStage : CSubObjective
    {
        public string TargetStageName;
        public CObjectiveMarker CustomObjectiveMarker;
        public bool MarkerHiddenOnStart;
        private CInteractableObject _interactableObject;
        private CObjectiveMarker _objectiveMarker;
        private Coroutine _accessibilityCycleCoroutine;
        /// <summary>
        /// Counted down by Time.deltaTime, so the one-second interval follows scaled game time.
        /// </summary>
        private readonly float _accessibilityCycleTimeout = 1f;
        private CLevelController _levelController;

        public override void ShowMarker()
        {
            // Covers a ShowMarker call that arrives before Start has created a fallback marker.
            if (_objectiveMarker == null)
            {
                _objectiveMarker = Instantiate(CLevelController.Instance.DefaultObjectiveMark, transform);
                AlignObjectiveMarker();
            }

            _objectiveMarker.gameObject.SetActive(true);

            // Keeps a second check loop from running next to the first.
            if (_accessibilityCycleCoroutine == null)
            {
                _accessibilityCycleCoroutine = StartCoroutine(AccessibilityCycle());
            }
        }

        public override void HideMarker()
        {
            if (_objectiveMarker != null)
            {
                _objectiveMarker.gameObject.SetActive(false);
            }
            
            if (_accessibilityCycleCoroutine != null)
            {
                StopCoroutine(_accessibilityCycleCoroutine);
                _accessibilityCycleCoroutine = null;
            }
        }

        protected override void Complete()
        {
            // Hiding first also stops the check loop, so it cannot change the marker state after
            // completion.
            HideMarker();
            base.Complete();
        }

        public override void UndoComplete()
        {
            base.UndoComplete();
            // The marker comes back only after the base state is undone, and ShowMarker restarts
            // the check loop.
            ShowMarker();
        }

        private void Awake()
        {
            _interactableObject = GetComponent<CInteractableObject>();
            _interactableObject.onObjectStageCompleted.AddListener(OnObjectStageCompleted);
            // A custom marker wins; otherwise the true argument lets an inactive child marker be
            // found too.
            _objectiveMarker = CustomObjectiveMarker != null ? CustomObjectiveMarker : GetComponentInChildren<CObjectiveMarker>(true);
        }

        private void Start()
        {
            _levelController = CLevelController.Instance;

            if (_objectiveMarker == null)
            {
                // Normally levels place marker icons as children of interactive objects in the scene. However,
                // to remain compatible with already existing levels, here we check if the current subobjective
                // doesn't have a corresponding marker. If there isn't one, a default one is instantiated here.
                _objectiveMarker = Instantiate(CLevelController.Instance.DefaultObjectiveMark, transform);
                AlignObjectiveMarker();
            }

            // With MarkerHiddenOnStart no check loop runs until ShowMarker is called.
            if (!MarkerHiddenOnStart)
            {
                _accessibilityCycleCoroutine = StartCoroutine(AccessibilityCycle());
            }
            else
            {
                _objectiveMarker.gameObject.SetActive(false);
            }
        }

        private void AlignObjectiveMarker()
        {
            // Place marker icon at the top of the object, with a small vertical offset
            
            Collider col = GetComponentInChildren<Collider>();
            
            if (col != null)
            {
                Vector3 pivot = _objectiveMarker.transform.position;
                // Raises the marker by half the collider height plus 0.4 units. A collider 2 units
                // tall puts it 1.4 above the object's pivot, where Instantiate placed it.
                pivot.y += col.bounds.size.y / 2 + 0.4f;
                _objectiveMarker.transform.position = pivot;
            }
            else
            {
                // With no 3D collider in the children, the same offset is taken from a 2D
                // collider.
                Collider2D col2d = GetComponentInChildren<Collider2D>();
                Vector3 pivot = _objectiveMarker.transform.position;
                pivot.y += col2d.bounds.size.y / 2 + 0.4f;
                _objectiveMarker.transform.position = pivot;
            }
        }

        private void OnObjectStageCompleted(Stage completedStage)
        {
            // Other stages are ignored, and so is any event after completion, so the counter drops
            // only once.
            if (IsCompleted || completedStage.StageName != TargetStageName) return;

            DecreaseCounter(1);
            Complete();
        }

        private bool CheckIfCanComplete()
        {
            var targetStage = _interactableObject.CurrentStage;

            if (targetStage == null || targetStage.StageName != TargetStageName) return false;
            // An object already marked as a work target counts as completable without a resource
            // check.
            if (_interactableObject.IsWorkTarget) return true;
            
            // Otherwise it counts as completable only when the level controller reports enough
            // resources for the stage price.
            return _levelController.EnoughResources(targetStage.Price.Resources, false);
        }

        private IEnumerator AccessibilityCycle()
        {
            while (true)
            {
                var timeout = _accessibilityCycleTimeout;
                while (timeout > 0)
                {
                    timeout -= Time.deltaTime;
                    yield return null;
                }

                _objectiveMarker.SetState(CheckIfCanComplete());
            }
        }
    }
}
