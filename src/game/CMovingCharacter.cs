/*
 * Moves a character along a waypoint path and keeps its animation, facing and visibility in step.
 * AwaitMoveTo gets a list of points from CWaypoints and may drop a dangerous last point. It then
 * cancels any running move and starts Move, which interpolates the transform point to point at the
 * current Speed. Timed slow-down and speed-up percentages feed into Speed, and per-frame countdown
 * tasks clear them again. Move, AwaitWaitThenExec and StopMoving share one cancellation source, so
 * a new move or a stop ends every pending wait. Awake must run first: it finds the "image" child,
 * the Animator and the renderers the other members use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public abstract class CMovingCharacter : MonoBehaviour
    {
        #region hidden_protected_fields

        /// <summary>
        /// The current path; Move walks it from index 0 to its last point.
        /// </summary>
        protected List<Point>                Road                       = new List<Point>();
        /// <summary>
        /// Property of the path point most recently left, set through SetRoadProperty; Move resets
        /// it to null on arrival.
        /// </summary>
        protected string                     ActiveRoadProperty;
        
        #endregion
        #region serialized_protected_fields
        
        public bool      Is3DModel;
        protected Transform ModelTransform;
        /// <summary>
        /// Index of the point Move is currently heading to, advanced by GetNextTarget.
        /// </summary>
        protected int       CurrentRoadPointIndex;
        
        protected Action OnSlowDownActivated;
        protected Action OnSlowDownDeactivated;
        protected Action OnSpeedUpActivated;
        protected Action OnSpeedUpDeactivated;

        #endregion

        #region hidden_private_fields

        /// <summary>
        /// Shared by every movement and wait task; cancelling it and replacing it with a fresh
        /// source is how a move or wait is abandoned.
        /// </summary>
        private CancellationTokenSource          _asyncTasksCancellationTokenSource = new CancellationTokenSource();
        private readonly List<Renderer>          _allRenderers                      = new List<Renderer>();
        
        private float               _slowDownPercent;
        private float               _slowDownDuration;
        private Task                _slowDownTask;

        private float _speedUpPercent;
        private float _speedUpDuration;
        private Task  _speedUpTask;

        private bool         _isVisible;
        private Action       _onArrivedAction;
        
        #endregion

        [SerializeField] private float _speed = 4;
        public float Speed
        {
            // Base speed adjusted by both active percentages, e.g. base 4, speed-up 50, slow-down
            // 25 gives 4 + 4 * 25 / 100 = 5.
            get => _speed + _speed * (_speedUpPercent - _slowDownPercent) / 100f;
            
            set
            {
                _speed = value;
                // Pushes the effective speed, modifiers included, to the animator rather than the
                // raw base value.
                StateMachine.SetFloat(FloatSpeed, Speed);
            }
        }

        #region slowing_and_speeding_up
        
        private async Task AwaitSlowDown()
        {
            OnSlowDownActivated?.Invoke();
        
            // Reads the field every frame, so later SlowDownByPercent calls can extend this
            // countdown without starting a second task.
            while (_slowDownDuration > 0)
            {
                _slowDownDuration -= Time.deltaTime;
                await new WaitForUpdate();
            }

            _slowDownPercent = 0;
        
            OnSlowDownDeactivated?.Invoke();
        }

        public void SlowDownByPercent(float percent, float duration)
        {
            // The newest percent replaces the old one, but the duration only grows: with 1 s left,
            // a 3 s call gives 3 s and a 0.5 s call keeps 1 s.
            _slowDownPercent = percent;
            
            if (duration > _slowDownDuration)
                _slowDownDuration = duration;

            // A new countdown starts only when none is running, so the activate and deactivate
            // callbacks fire once per continuous effect.
            if (_slowDownTask == null || _slowDownTask.IsCompleted)
                _slowDownTask = AwaitSlowDown();
        }
        
        private async Task AwaitSpeedUp()
        {
            OnSpeedUpActivated?.Invoke();

            while (_speedUpDuration > 0)
            {
                _speedUpDuration -= Time.deltaTime;
                await new WaitForUpdate();
            }

            _speedUpPercent = 0;

            OnSpeedUpDeactivated?.Invoke();
        }

        public void SpeedUpByPercent(float percent, float duration)
        {
            // Same rules as SlowDownByPercent: the latest percent wins, the duration only extends,
            // and one countdown task runs at a time.
            _speedUpPercent = percent;
            
            if (duration > _speedUpDuration)
                _speedUpDuration = duration;

            if (_speedUpTask == null || _speedUpTask.IsCompleted)
                _speedUpTask = AwaitSpeedUp();
        }

        #endregion

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                SetVisible(_isVisible);
            }
        }
        
        public void SetCurrentPosition(Vector3 pos)
        {
            // Depth is rebuilt from height, and any z passed in is overwritten.
            pos.z = pos.y * CommonIncludes.PlaneAngle;
            transform.position = pos;
        }

        protected abstract Animator StateMachine { get; set; }
        /// <summary>
        /// Animator parameter ids are hashed once and shared by all characters.
        /// </summary>
        public static readonly int FloatSpeed     = Animator.StringToHash("Speed");
        public static readonly int FloatDirection = Animator.StringToHash("Direction");
        public static readonly int StartMoving    = Animator.StringToHash("StartMoving");
        public static readonly int Idle           = Animator.StringToHash("Idle");
        /// <summary>
        /// These strings are compared with the property of each path point to pick special
        /// handling.
        /// </summary>
        public static readonly string IsLadderUpRoadProp   = "isLadderUp";
        public static readonly string IsLadderDownRoadProp = "isLadderDown";
        public static readonly string IsPortalRoadProp = "isPortal";
        public static readonly string SwitchMaskVisibilityRoadProp = "switchMaskVisibility";
        
        public async Task AwaitMoveTo(Point to, bool considerDanger = true, Action onArrivedAction = null)
        {
            Road = CWaypoints.Instance.GetPath(transform.position, to);

            // An empty path returns before cancelling, so a move already in progress keeps
            // running.
            if (!Road.Any())
                return;

            var dangerousPoint = Road.Count - 1;
            // Only the final point is checked; considerDanger false keeps it.
            if (Road[dangerousPoint].IsDangerous && considerDanger)
                Road.RemoveAt(dangerousPoint);

            // The old Move loop notices its cancelled token at its next check, and this new move
            // gets a fresh token.
            _asyncTasksCancellationTokenSource?.Cancel();
            _asyncTasksCancellationTokenSource = new CancellationTokenSource();
            // Stored in a field, so a later AwaitMoveTo replaces it and a cancelled move never
            // invokes it.
            _onArrivedAction = onArrivedAction;
            await Move(_asyncTasksCancellationTokenSource.Token);
        }
        
        /// <summary>
        /// This method sets the direction of the character.
        /// </summary>
        public void SetDirection(GameObject obj) => SetDirection(obj.transform.position);
        public virtual void SetDirection(Vector3 nextPosition)
        {
            if (Is3DModel)
            {
                // Looking at the model's own position would give no direction, so the facing is
                // left unchanged.
                if (nextPosition == ModelTransform.position)
                    return;
                
                // On ladders the target is replaced by a point one unit along z, so the model
                // faces a fixed direction whatever the path does.
                if (ActiveRoadProperty == IsLadderUpRoadProp || ActiveRoadProperty == IsLadderDownRoadProp)
                    nextPosition = ModelTransform.position + new Vector3(0, 0, 1);

                // Rotation and offset are reset before LookAt so the result does not depend on the
                // previous facing.
                ModelTransform.localRotation = Quaternion.Euler(0, 0, CommonIncludes.PlaneAngleDeg);
                ModelTransform.localPosition = Vector3.zero; 
                
                ModelTransform.LookAt(nextPosition, CommonIncludes.PlaneNormal); 
            }
            else
            {
                var dirInVector = nextPosition - transform.position;
                // 2D sprites are not rotated; the animator receives the angle of the step vector
                // and picks the matching animation.
                StateMachine.SetFloat(FloatDirection,CommonIncludes.AngleByVector(dirInVector));
            }
        }
        
        /// <summary>
        /// Works on the list Awake filled, so it has no effect before Awake.
        /// </summary>
        public virtual void SetVisible(bool b) => 
            _allRenderers.ForEach(r => r.enabled = b);
        
        public virtual void SwitchMaskVisibility()
        {
            var spriteRenderers = ModelTransform.GetComponentsInChildren<SpriteRenderer>().ToList();

            foreach (var renderer in spriteRenderers)
            {
                // Only None turns into VisibleInsideMask; any other mode, including
                // VisibleOutsideMask, becomes None.
                renderer.maskInteraction = renderer.maskInteraction == SpriteMaskInteraction.None
                    ? SpriteMaskInteraction.VisibleInsideMask 
                    : SpriteMaskInteraction.None;
            }
        }

        public void SetEffectByName(string effectName, bool b)
        {
            Transform t = transform.Find(effectName);
            // An effect that is not found is ignored.
            if (!t)
                return;
            
            t.gameObject.SetActive(b);
            
            // The effect object is still activated, but its particles are stopped while the
            // character is hidden.
            if (!IsVisible)
                t.GetComponent<ParticleSystem>().Stop();
        }

        /// <summary>
        /// GetNextTarget calls this with the property of the point being left, so overrides can
        /// react to each segment.
        /// </summary>
        protected virtual void SetRoadProperty(string property)
        {
            ActiveRoadProperty = property;
        }

        protected virtual void StopMoving()
        {
            _asyncTasksCancellationTokenSource?.Cancel();
            _asyncTasksCancellationTokenSource = new CancellationTokenSource();
            
            // Cancelling first ends Move and any AwaitWaitThenExec before the idle animation
            // plays.
            StateMachine.Play(Idle);
        }

        protected async Task AwaitWaitThenExec(float timeWaiting, Action action = null)
        {
            var timer = 0f;
            // The token is captured at the start, so a later StopMoving or AwaitMoveTo skips the
            // action.
            var ct = _asyncTasksCancellationTokenSource.Token;
            
            // With timeWaiting of zero or less the action runs at once, without waiting a frame.
            while (timer < timeWaiting)
            {
                if (ct.IsCancellationRequested)
                    return;
                
                timer += Time.deltaTime;
                await new WaitForUpdate();
            }
            
            action?.Invoke();
        }
        
        #region unity_callbacks
        protected void Awake()
        {
            ModelTransform = transform.Find("image");
            
            StateMachine = GetComponentInChildren<Animator>();
            var particleSystems = GetComponentsInChildren<ParticleSystem>();
            
            _allRenderers.AddRange(GetComponentsInChildren<Renderer>());
            // The "image" child is normally under this transform as well, so its renderers can
            // appear twice; setting enabled twice to the same value is harmless.
            _allRenderers.AddRange(ModelTransform.GetComponentsInChildren<Renderer>());
            _allRenderers.AddRange(particleSystems.Select(ps => ps.GetComponent<Renderer>()));
        }

        protected virtual void Update(){}
        
        #endregion

        private async Task Move(CancellationToken t)
        {
            PrepareMovement();

            // Waiting one frame lets a move that is replaced straight away stop before touching
            // the transform.
            await new WaitForUpdate();
            if (t.IsCancellationRequested)
                return;

            var elapsedTime = 0f;

            // A path of one point skips the loop and goes straight to arrival.
            while (CurrentRoadPointIndex < Road.Count - 1)
            {
                var nextTarget = GetNextTarget();
                
                SetDirection(nextTarget);
                
                // Both the point being left and the new target are portals, so the character jumps
                // instead of walking and leftover time is dropped.
                if (ActiveRoadProperty == IsPortalRoadProp && Road[CurrentRoadPointIndex].property == IsPortalRoadProp)
                {
                    transform.position = nextTarget;
                    elapsedTime = 0;
                }
                
                var dirInVector = nextTarget - transform.position;
                var dist        = dirInVector.magnitude;
                
                // A zero-length segment is skipped; the index has already advanced.
                if (dist <= Single.Epsilon)
                    continue;
                
                // Speed is read once per segment, so a slow-down takes effect from the next point.
                var timeToPass = dist / Speed;
                
                var currPos    = transform.position;
                while (elapsedTime < timeToPass)
                {
                    if (t.IsCancellationRequested) 
                        return;
                    
                    transform.position = Vector3.Lerp(currPos, nextTarget, elapsedTime / timeToPass);
                    elapsedTime += Time.deltaTime;
                    await new WaitForUpdate();
                }

                transform.position = nextTarget;
                // Overshoot carries into the next segment: with speed 4 and length 2, timeToPass
                // is 0.5, and an elapsed 0.52 leaves 0.02 already spent.
                elapsedTime -= timeToPass;
            }

            // Only reached when the whole path completes; cancelled moves return earlier and skip
            // the arrival action.
            ActiveRoadProperty = null;
            _onArrivedAction?.Invoke();
        }

        private void PrepareMovement()
        {
            // The index is reset to 0 so each new path starts from its first point.
            StateMachine.SetTrigger(StartMoving);
            CurrentRoadPointIndex = 0;
        }

        private Vector3 GetNextTarget()
        {
            SetRoadProperty(Road[CurrentRoadPointIndex].property);

            CurrentRoadPointIndex++;
            
            var target = Road[CurrentRoadPointIndex].position;
            // Adds the height-based depth to the point's own z, while SetCurrentPosition replaces
            // z instead.
            target.z += target.y * CommonIncludes.PlaneAngle;

            return target;
        }
    }
}
