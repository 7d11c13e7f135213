/*
 * A building that goes through upgrade stages. A marker placed over its collider shows whether
 * current resources cover the next stage's price. The number of stages comes from the level config
 * by ObjectType; once the stage index reaches it, the building is disabled. The marker is
 * refreshed on every resource change, after every stage move and once at Start.
 */
using System.Linq;
using UnityEngine;

namespace game
{
    public class CBuilding : CInteractableObject
    {
        #region Public properties
        public E_UPGRADE_TYPE ObjectType;
        public GameObject upgradeMarkerPrefab;
        #endregion

        #region Private properties
        private int _upgradeCount;
        private GameObject _upgradeMarker;
        private CBuildingResource _buildingResource;
        #endregion

        #region Overrides
        /// <summary>
        /// Runs the base Awake first, then creates the marker so it exists before Start refreshes
        /// it.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();
            GenerateUpgradeMarker();
        }

        protected override void Start()
        {
            base.Start();

            _upgradeCount = CLevelConfig.Instance.GetUpgradeCountByType(ObjectType);
            _buildingResource = GetComponentInChildren<CBuildingResource>();
            CLevelController.Instance.OnResourceCountChange.AddListener(HighlightUpgradeMarker);
            HighlightUpgradeMarker();
        }

        public override void MoveToNextStage()
        {
            base.MoveToNextStage();

            HighlightUpgradeMarker();

            // With 3 upgrades, moving to stage index 3 completes the building.
            if (CurrentStageIndex >= _upgradeCount)
            {
                OnObjectStagesComplete();
            }
        }

        void DisableBuilding()
        {
            // A stage index of -1 marks the building as finished.
            CurrentStageIndex = -1;
            _upgradeMarker.SetActive(false);
            InteractionDisabled = true;
        }

        protected override void OnObjectStagesComplete()
        {
            DisableBuilding();
        }
        #endregion

        #region Private API

        void GenerateUpgradeMarker()
        {
            _upgradeMarker = Instantiate(upgradeMarkerPrefab, transform);
            Vector3 center = GetComponent<Collider2D>().bounds.center;
            // Centred on the collider and 0.001 lower on z than the building, so the marker and
            // the building never share a depth.
            _upgradeMarker.transform.position = new Vector3(center.x, center.y, gameObject.transform.position.z - 0.001f); 
        }

        void HighlightUpgradeMarker()
        {
            // With no current stage there is no price to check, so the marker is left as it is.
            if (CurrentStage == null)
                return;

            if (CurrentStageIndex >= _upgradeCount)
            {
                DisableBuilding();
            }
            else
            {
                var isResourceEnough = CLevelController.Instance.EnoughResources(CurrentStage.Price.Resources, false);
                // Child 0 is shown when the price can be paid, child 1 when it can't.
                _upgradeMarker.transform.GetChild(0).gameObject.SetActive(isResourceEnough);
                _upgradeMarker.transform.GetChild(1).gameObject.SetActive(!isResourceEnough);
            }
        }

/// <summary>
/// Replaces the base hover: it shows the bubble even when interaction is disabled or the title is
/// empty, and adds the price, required workers and resource output.
/// </summary>
protected override void OnMouseEnter()
        {
            BubbleInfo info = new BubbleInfo(nameTitle, gameObject.transform.position);
            if (CurrentStage != null)
            {
                info.needRes = CurrentStage.Price.Resources;
                info.heroes = CurrentStage.RequiredWorkers.Select(rw => rw.workerType).ToList();
                info.bigSprite = CurrentStage.Price.SpecialRequirementsSprite;
            }

            if (_buildingResource != null)
            {
                // The after-upgrade count is the current output plus the upgrade step, or 0 when
                // no further upgrade is possible.
                info.afterCount = CurrentStage != null && !InteractionDisabled
                        ? _buildingResource.GenerateResorceCount + _buildingResource.UpgradeCount
                        : 0;
                info.buildingIncome = _buildingResource.Resource;
                info.nowCount = _buildingResource.GenerateResorceCount;
            }

            OnBubbleInfoUpdate.Invoke(info);
            CLevelController.Instance.Bubble.ShowBubble(info);
        }


        #endregion
    }

}
