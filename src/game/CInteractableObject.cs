/*
 * Base for clickable level objects that are worked through an ordered list of stages. A click in
 * HandleInteraction checks the price and reachability, pays, and registers the object as a work
 * target with the unit controller. Each arriving worker calls StartWorking; once every required
 * worker is present, a per-frame timer runs the stage's WorkTime, and FinishWorking then advances
 * the stage. CancelInteraction and ResetObject stop that timer through the shared cancellation
 * token source and clear the arrived workers. After the last stage the index becomes -1, and
 * subclasses react in OnObjectStagesComplete.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// Raised after each stage finishes, carrying the stage that just completed.
    /// </summary>
    public class OnObjectStageCompletedEvent : UnityEvent<Stage> { }

    public abstract class CInteractableObject : CBaseObject
    {
        public OnObjectStageCompletedEvent onObjectStageCompleted = new OnObjectStageCompletedEvent();
        /// <summary>
        /// Set while the object is paid for and waiting on, or being worked by, units. It blocks
        /// further clicks and gates the refund in CancelInteraction.
        /// </summary>
        [HideInInspector] public bool IsWorkTarget = false;

        [SerializeField] protected List<Stage> stages;
        /// <summary>
        /// Index into stages; -1 means every stage is done, and CurrentStage is then null.
        /// </summary>
        protected int CurrentStageIndex;
        public string InteractionDisabledTooltip;
        [SerializeField] private int dangerWeight = 1;

        protected HitImage MainImage;
        private GameObject _checkMarker;
        /// <summary>
        /// Workers that have reached the object for the current stage. Work starts only when this
        /// count reaches the stage's RequiredWorkers count.
        /// </summary>
        protected readonly List<IUniversalWorker> _arrivedWorkers = new List<IUniversalWorker>();
        private CancellationTokenSource _workCancellationTokenSource;
        /// <summary>
        /// Optional child named worker_pos. When it exists, GetPlacePos sends every worker type to
        /// the waypoint nearest it.
        /// </summary>
        private GameObject _workerPos;

        public List<Stage> Stages => stages;

        public virtual Stage CurrentStage => CurrentStageIndex == -1 ? null : stages[CurrentStageIndex];
        
        public int DangerWeight
        {
            get => dangerWeight;
            // Every assignment, including one to the same value, makes the level controller
            // recompute danger through ChangeDanger.
            set
            {
                dangerWeight = value;
                CLevelController.Instance.ChangeDanger();
            }
        }

        /// <summary>
        /// Index 0 is the object's own waypoint (PlacePos); later entries are the offset leaves
        /// added in InitOffsetPoints.
        /// </summary>
        protected readonly List<Point> PlacePoses = new List<Point>();
        public virtual Point PlacePos
        {
            get => PlacePoses.FirstOrDefault();
            set
            {
                // Writes only index 0, so the offset points keep their places in the list.
                if (PlacePoses.Count == 0)
                    PlacePoses.Add(value);
                else
                    PlacePoses[0] = value;
            }
        }

        protected virtual void Awake()
        {
            _workerPos = transform.Find("worker_pos")?.gameObject;
            // The search includes inactive children.
            MainImage = gameObject.GetComponentInChildren<HitImage>(true);
            if (MainImage == null)
                Debug.LogError("Missing HitImage for CInteractableObject. GameObject: " + gameObject.name);
        }

        protected virtual void Start()
        {
            // Uses a child named worker_position (Awake looks for worker_pos), or else the
            // object's own position. The nearest waypoint registers this object, and the point it
            // returns becomes PlacePos.
            Vector3 pos = transform.Find("worker_position")?.position ?? transform.position;
            PlacePos = CWaypoints.Instance.GetNearPoint(pos).AddObject(this);

            // Must run after PlacePos is set, because each offset leaf is attached to it.
            InitOffsetPoints();
        }

        public void StartAlarm()
        {
            MainImage.Highlight(Color.white);
            MainImage.JumpEffect();
        }

        public void ShowUiText(string textKey)
        {
            CLevelController.Instance.UiTextController.ShowUiText(textKey, transform.position);
        }

        public void ShowCheckMarker()
        {
            if (_checkMarker == null)
                CreateCheckMarker();

            _checkMarker.SetActive(true);
        }

        protected virtual void CreateCheckMarker()
        {
            _checkMarker = Instantiate(CLevelController.Instance.DefaultCheckMark, transform);
            _checkMarker.transform.rotation = Quaternion.identity;
            var coolider3d = GetComponentInChildren<Collider>();
            var coolider2d = GetComponentInChildren<Collider2D>();
            // The marker is centred on a 3D collider's bounds if there is one, else on a 2D
            // collider's bounds, else at the HitImage position.
            Vector3 pos;
            if (coolider3d != null)
                pos = coolider3d.bounds.center;
            else
                pos = coolider2d != null ? coolider2d.bounds.center : MainImage.transform.position;

            // The z value is one less than the object's, so the marker sits in front of it for a
            // camera looking along positive z.
            _checkMarker.transform.position = new Vector3(pos.x, pos.y, transform.position.z - 1);
        }

        public void HideCheckMarker()
        {
            _checkMarker?.SetActive(false);
        }

        public Point GetPlacePos(E_PEOPLE_TYPE type)
        {
            if (_workerPos != null)
                return CWaypoints.Instance.GetNearPoint(_workerPos.transform.position);

            if (CurrentStage == null)
                return PlacePos;

            // Required worker i gets the i-th place point counted from the end of PlacePoses.
            // Example: with PlacePoses [main, offset, offset1] and RequiredWorkers [worker, hero],
            // the worker gets offset1 (index 2) and the hero gets offset (index 1).
            for (int i = 0; i < CurrentStage.RequiredWorkers.Count; i++)
            {
                if (CurrentStage.RequiredWorkers[i].workerType == type)
                    return PlacePoses[PlacePoses.Count - 1 - i];
            }

            return PlacePos; // if cant find
        }

        public void Deactivate()
        {
            // Unregisters from the waypoint before hiding, so that point no longer lists this
            // object.
            PlacePos.RemoveObject(this);
            gameObject.SetActive(false);
        }

        public override void HandleInteraction()
        {
            // Ignored while the object is already a work target, is disabled, or has finished its
            // last stage.
            if (IsWorkTarget || InteractionDisabled || CurrentStage == null) return;

            // An assigned SpecialRequirementsSprite evaluates as true and routes to the failure
            // feedback, as does a shortfall in resources.
            if (CurrentStage.Price.SpecialRequirementsSprite 
                || !CLevelController.Instance.EnoughResources(CurrentStage.Price.Resources, true))
            {
                OnFailToMatchObjectStageRequirements();
                return;
            }
            
            // Every required worker type must be able to reach the object; one failure aborts the
            // click before anything is paid.
            foreach (var requiredWorker in CurrentStage.RequiredWorkers)
            {
                if (!CUnitController.Instance.HeroCanCame(requiredWorker.workerType, this, true))
                {
                    OnObjectUnreachable();
                    return;
                }
            }
            // Payment comes after all checks, so a rejected click costs nothing.
            CLevelController.Instance.PayPrice(CurrentStage.Price.Resources);

            OnInteractAnimation();

            var requiredWorkerTypes = CurrentStage.RequiredWorkers.Select(rw => rw.workerType).ToList();
            CUnitController.Instance.AddWorkerTarget(this, requiredWorkerTypes);
            IsWorkTarget = true;
        }

        public override void CancelInteraction()
        {
            if (!IsWorkTarget) return;

            // Refunds the price paid in HandleInteraction. IsWorkTarget guarantees that a payment
            // happened, except on a CTriggerInteractable, which never charges its stage's price.
            CLevelController.Instance.AddResource(CurrentStage.Price.Resources);
            
            CUnitController.Instance.RemoveWorkerTarget(this);
            HideCheckMarker();
            // Makes a running work timer exit without calling FinishWorking.
            _workCancellationTokenSource?.Cancel();
            ResetArrivedWorkers();
            IsWorkTarget = false;
            InteractionDisabled = false;
        }

        /// <summary>
        /// Returns the object to a given stage without refunding or notifying the unit controller.
        /// CRepeatable and CRestorable use it to run stages again.
        /// </summary>
        public void ResetObject(int stageIndex = 0)
        {
            HideCheckMarker();
            
            StopAllCoroutines();
            // StopAllCoroutines does not reach the work timer, which is not a coroutine.
            _workCancellationTokenSource?.Cancel();
            ResetArrivedWorkers();
            CurrentStageIndex = stageIndex;
            InteractionDisabled = false;
            IsWorkTarget = false;
        }

        public async virtual void StartWorking(IUniversalWorker worker)
        {
            // Find returns the default value when no entry matches the worker's type. Such a
            // worker is turned away without being recorded.
            var requiredWorker = CurrentStage.RequiredWorkers.Find(w => CommonIncludes.IsPeopleTypesEqual(w.workerType, worker.worker_type));
            if (requiredWorker.Equals(default(RequiredWorker)))
            {
                return;
            }

            _arrivedWorkers.Add(worker);
            // Blocks clicks and hover info as soon as the first worker arrives.
            InteractionDisabled = true;

            // Early arrivals wait in Idle until the last required worker arrives.
            if (_arrivedWorkers.Count < CurrentStage.RequiredWorkers.Count)
            {
                worker.SetWorkAnimation("Idle", 0f);
                return;
            }

            // Every arrived worker plays the animation of the entry matched by the last arrival.
            _arrivedWorkers.ForEach(w => w.SetWorkAnimation(requiredWorker.Animation, CurrentStage.WorkTime));

            HideCheckMarker();
            CurrentStage.interaction.StartInteraction.Invoke(CurrentStage.WorkTime);
            _workCancellationTokenSource = new CancellationTokenSource();
            var workTimeLeft = CurrentStage.WorkTime;
            // Counts WorkTime down by frame time and checks the token after each frame. Example:
            // WorkTime 2 at 60 frames per second ends after about 120 frames.
            while(workTimeLeft > 0)
            {
                workTimeLeft -= Time.deltaTime;
                await new WaitForEndOfFrame();
                if (_workCancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }
            }

            FinishWorking();
        }

        public async void StartWorking()
        {
            // Worker-free variant for stages whose first required worker type is E_TIME. It waits
            // the whole WorkTime in one step and checks for cancellation only afterwards.
            if(CurrentStage == null || CurrentStage.RequiredWorkers[0].workerType !=  E_PEOPLE_TYPE.E_TIME)
            {
                return;
            }

            CurrentStage.interaction.StartInteraction.Invoke(CurrentStage.WorkTime);
            _workCancellationTokenSource = new CancellationTokenSource();
            await new WaitForSeconds(CurrentStage.WorkTime);
            if (_workCancellationTokenSource.IsCancellationRequested)
                return;
            FinishWorking();
        }

        public void FinishWorking()
        {
            _arrivedWorkers.ForEach(worker => worker.StopWorking(this));
            ResetArrivedWorkers();

            IsWorkTarget = false;
            InteractionDisabled = false;
            // EndInteraction fires while CurrentStage still points to the finished stage, before
            // the index advances.
            CurrentStage.interaction.EndInteraction.Invoke();

            MoveToNextStage();
        }

        public virtual void MoveToNextStage()
        {
            // Captured first because the index changes below, and OnObjectStagesComplete may reset
            // it.
            var completedStage = CurrentStage;
            if (CurrentStageIndex < stages.Count - 1)
            {
                CurrentStageIndex++;
            }
            else
            {
                // Example: with 3 stages, finishing index 2 sets the index to -1.
                // OnObjectStagesComplete runs before onObjectStageCompleted is raised with stage
                // 2.
                CurrentStageIndex = -1;
                OnObjectStagesComplete();
            }
            onObjectStageCompleted.Invoke(completedStage);
        }

        protected virtual void OnObjectStagesComplete()
        {
        }

        protected void OnInteractAnimation()
        {
            ShowCheckMarker();
            MainImage.JumpEffect();
            CLevelController.Instance.Bubble.HideBubble();
            CLevelController.Instance.Bubble.ClickSound();
        }

        protected void CreateDefaultVfx()
        {
            var vfx = Instantiate(CLevelController.Instance.DefaultInteractionVFX);
            vfx.transform.position = transform.position;
            Destroy(vfx.gameObject, 2f);
        }
        
        protected override void OnMouseEnter()
        {
            // When there is no stage or interaction is disabled, a bubble appears only if
            // InteractionDisabledTooltip has text.
            if (CurrentStage != null && !InteractionDisabled)
            {
                BubbleInfo bubbleInfo = new BubbleInfo(nameTitle, transform.position, CurrentStage.Price.Resources, 
                    CurrentStage.Incom.Resources, 
                    CurrentStage.RequiredWorkers.Select(rw => rw.workerType).ToList(), 
                    CurrentStage.Price.SpecialRequirementsSprite 
                    );
                OnBubbleInfoUpdate.Invoke(bubbleInfo);
                CLevelController.Instance.Bubble.ShowBubble(bubbleInfo);
            }
            else if (!string.IsNullOrEmpty(InteractionDisabledTooltip))
            {
                BubbleInfo bubbleInfo = new BubbleInfo(InteractionDisabledTooltip, transform.position);
                CLevelController.Instance.Bubble.ShowBubble(bubbleInfo);
            }
        }

        protected override void OnMouseExit()
        {
            base.OnMouseExit();
            MainImage.SetNormalColor();
        }

        private void ResetArrivedWorkers()
        {
            _arrivedWorkers.Clear();
        }

        private void OnFailToMatchObjectStageRequirements()
        {
            BubbleInfo bubbleInfo = new BubbleInfo(nameTitle, transform.position)
                { lackRes = CLevelController.Instance.LackingResources(CurrentStage.Price.Resources) };
            CLevelController.Instance.Bubble.ShowBubble(bubbleInfo);
            CLevelController.Instance.Bubble.NeedResourcesSound();
            MainImage.Highlight(Color.red);
        }

        private void OnObjectUnreachable()
        {
            CLevelController.Instance.Bubble.BadClickSound();
            MainImage.Highlight(Color.red);
        }

        void InitOffsetPoints()
        {
            Transform _curr = transform.Find("offset");
            int i = 1;
            // Reads children named offset, offset1, offset2 and so on, stopping at the first
            // missing name; each one found adds a waypoint leaf linked to PlacePos. Example:
            // children offset, offset1 and offset3 give two leaves, because offset2 is missing.
            while (_curr)
            {
                PlacePoses.Add(CWaypoints.Instance.AddLeaf(PlacePos, (Vector2)_curr.position));
                _curr = transform.Find("offset" + i);
                i++;
            }
        }
    }
}
