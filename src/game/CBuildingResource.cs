/*
 * Stores a resource that builds up on a timer and lets a worker collect it through the
 * CInteractableObject stage machinery. UpgradeAndStart raises the yield per tick and starts the
 * LifeCycle coroutine once. Each tick adds stock, updates the count label and the current stage's
 * income, and shows the object. Completing a stage calls ResouceTaken, which removes up to five
 * units and hides the object once stock reaches zero. Stock is capped at ten, and a "zzz" marker
 * on the parent shows while the store is full.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

namespace game
{
    public class CBuildingResource: CInteractableObject
    {
        [SerializeField]
        private float GenerateTime = 1f;
        [SerializeField]
        public int UpgradeCount = 1;
        
        /// <summary>
        /// Stock never goes above this: LifeCycle clamps to it and skips ticks while full.
        /// </summary>
        private readonly int _maxResourceCount = 10;
        /// <summary>
        /// The most a single collection can take, and so the most income a stage ever offers.
        /// </summary>
        private readonly int _maxTakenResource = 5;
        
        [SerializeField]
        public Sprite Resource;
        public int GenerateResorceCount;
        private float _currentTime;
        private int _currentResCount;

        private Text _resCount;
        private GameObject _zzz;
        private Coroutine _lifeCycle;
        private Collider2D _collider;
        private SpriteRenderer _hitImageSpriteRenderer;
        
        /// <summary>
        /// Finishing a stage's work is what collects the resource, so no stage is advanced here.
        /// </summary>
        public override void MoveToNextStage()
        {
            ResouceTaken();
        }
        
        /// <summary>
        /// Rescales the elapsed time so the fraction of the cycle already done is kept. Example:
        /// GenerateTime 4, _currentTime 2 and delta 2 give _currentTime 2*6/4 = 3 and GenerateTime
        /// 6, still half way.
        /// </summary>
        public void ChangeGenerateTime(float delta)
        {
            _currentTime *= (GenerateTime + delta) / GenerateTime;
            GenerateTime += delta;
        }
        
        public void UpgradeAndStart()
        {
            GenerateResorceCount += UpgradeCount;
            
            // Repeated upgrades only add yield, since a second coroutine would double the ticks.
            if (_lifeCycle == null)
            {
                _lifeCycle = StartCoroutine(LifeCycle());
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Nothing can be collected until the first resource is generated.
            InteractionDisabled = true;
        }

        protected override void Start()
        {
            base.Start();

            _collider = GetComponent<Collider2D>();
            _hitImageSpriteRenderer = GetComponentInChildren<HitImage>().GetComponent<SpriteRenderer>();
            OnBubbleInfoUpdate.AddListener(AddSelfBubbleInfo);
            var building = transform.parent.GetComponent<CBuilding>();
            building.OnBubbleInfoUpdate.AddListener(AddBuildingBubbleInfo);
            
            _resCount = GetComponentInChildren<Text>();
            _resCount.gameObject.SetActive(false);
            
            // A mirrored parent would show the count backwards; subtracting twice the x scale
            // negates it, so 1 becomes -1.
            if (_resCount.transform.lossyScale.x < 0)
            {
                _resCount.transform.parent.localScale -= new Vector3(
                    _resCount.transform.parent.localScale.x * 2,
                    0);
            }
            
            // Runs with zero stock to clear the label and hide the collider and icon; _zzz is
            // still null at this point, which ZzzSetActive tolerates.
            ResouceTaken();
            
            _zzz = transform.parent.Find("zzz").gameObject;
            if (_zzz.transform.lossyScale.x < 0)
            {
                _zzz.transform.localScale = new Vector3(
                    -_zzz.transform.localScale.x,
                    _zzz.transform.localScale.y,
                    _zzz.transform.localScale.z);
            }
        }

        private void AddBuildingBubbleInfo(BubbleInfo bubbleInfo)
        {
            // The building's timebar gets data only once generation has started.
            if (GenerateResorceCount == 0)
            {
                return;
            }
            
            bubbleInfo.timebarData.totalTime = GenerateTime;
            bubbleInfo.timebarData.passedTime = _currentTime;
        }
        
        private void AddSelfBubbleInfo(BubbleInfo bubbleInfo)
        {
            bubbleInfo.incomRes = new ResourceList();
            bubbleInfo.incomRes.AddResource(Resource, _currentResCount);
        }
        
        private IEnumerator LifeCycle()
        {
            while (true)
            {
                _currentTime = 0;
                while (_currentTime < GenerateTime)
                {
                    yield return null;
                    _currentTime += Time.deltaTime;
                }

                // While full, the cycle restarts without adding anything.
                if (_currentResCount == _maxResourceCount)
                {
                    continue;
                }

                _currentResCount += GenerateResorceCount;

                // Example: 8 in stock with a yield of 3 gives 11, which is clamped to 10 and
                // marked full.
                if (_currentResCount >= _maxResourceCount)
                {
                    ZzzSetActive(true);
                    _currentResCount = _maxResourceCount;
                }

                EnableSelf(true);
                // The income offered to a worker is capped at five even when ten are stored.
                CurrentStage.Incom.Resources[Resource] = Math.Min(_currentResCount, _maxTakenResource);
                _resCount.text = _currentResCount.ToString();
                // A count of exactly one animates the icon flying in; later ticks pulse the label.
                StartCoroutine(
                    _currentResCount == 1
                        ? AnimateFirstRes(GetComponentInChildren<HitImage>().GetComponent<SpriteRenderer>().transform)
                        : AnimateAddRes(_resCount.transform));
            }
        }

        private void ZzzSetActive(bool isActive)
        {
            if (_zzz != null)
            {
                _zzz.SetActive(isActive);
            }
        }

        public void ResouceTaken()
        {
            ZzzSetActive(false);
            // Example: 8 becomes 3, and 3 becomes 0. The remainder is at most five, so it can be
            // offered whole as the next income.
            _currentResCount = Math.Max(0, _currentResCount - _maxTakenResource);
            CurrentStage.Incom.Resources[Resource] = _currentResCount;
            _resCount.text = _currentResCount > 0 ? _currentResCount.ToString() : string.Empty;
            if (_currentResCount == 0)
            {
                EnableSelf(false);
            }
        }

        private IEnumerator AnimateAddRes(Transform textTransform)
        {
            var half = 0.2f;
            var time = half;
            // time runs from 0.2 down to -0.2, so the scale goes from 1.0 up to 1.2 at the
            // midpoint and back, over about 0.4 seconds.
            while (time > -half)
            {
                var scale = 1 + half - Mathf.Abs(time);
                textTransform.localScale = Vector3.one * scale;
                yield return null;
                time -= Time.deltaTime;
            }
        }

        private IEnumerator AnimateFirstRes(Transform image)
        {
            // Collection is blocked while the icon flies from the parent to this object.
            InteractionDisabled = true;
            image.transform.position = transform.parent.position;
            yield return MoveCurves.Parabola(image, transform.position, 2f);
            InteractionDisabled = false;
        }

        private void EnableSelf(bool isEnable)
        {
            // Collider, icon, interaction flag and label are switched together, so an empty store
            // can be neither seen nor clicked.
            _collider.enabled = isEnable;
            _hitImageSpriteRenderer.enabled = isEnable;
            InteractionDisabled = !isEnable;
            _resCount.gameObject.SetActive(isEnable);           
        }
    }
}
