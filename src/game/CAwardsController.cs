/*
 * Keeps the runtime list of achievements and their progress, stored in profile properties. Awake
 * loads the award definitions from the AwardsConfig resource and drops collector-only ones outside
 * collector mode. It then rebuilds the list from the profile, and rebuilds it again on each
 * profile or difficulty change. Collectable awards advance through AddAwardCollectableProgress and
 * one-off awards through ReceiveAward. Both write to the profile, raise OnAwardReceived once for
 * each newly completed award, and save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{ 
    /// <summary>
    /// Runtime state of one award. The constructor takes its string keys from AwardInfo's static
    /// dictionaries and starts the award incomplete with zero progress.
    /// </summary>
    public class Achievement
    {
        public int CurrentCollectedAmount;
        public int RequiredCollectedAmount;
        public Sprite Image;
        public string NameKey;
        public string CollectableKey;
        public bool IsComplete;
        public AwardType Type;
        public AwardCollectableType CollectableType;

        public Achievement(AwardInfo awardInfo)
        {
            Type = awardInfo.Name;
            CollectableType = awardInfo.AwardCollectableType;
            CurrentCollectedAmount = 0;
            RequiredCollectedAmount = awardInfo.CollectableAmount;
            Image = awardInfo.AwardSprite;
            NameKey = AwardInfo.AwardTypeToStringDict[awardInfo.Name];
            CollectableKey = AwardInfo.CollectableKeyToStringDict[awardInfo.AwardCollectableType];
            IsComplete = false;
        }
    }
    
    public class UnityAwardEvent:UnityEvent<Achievement> {}
 
    public class CAwardsController : MonoBehaviour
    {
        private CProfileManager _profileManager;
        private GameController _gameController;
        /// <summary>
        /// Each reload replaces this with a new list, so anything that keeps old Achievement
        /// objects stops seeing updates.
        /// </summary>
        public List<Achievement> Awards { get; private set; }
        public UnityAwardEvent OnAwardReceived = new UnityAwardEvent();
        private List<AwardInfo> _awardsInfo;
 
        /// <summary>
        /// Adds progressAmount to every incomplete award of this collectable type and stores the
        /// new count under its CollectableKey. With 10 required and 9 held, a progress of 1 gives
        /// 10, which completes the award: NameKey is set to 1 and the event fires. A progressAmount
        /// above 1 can push the count past the requirement. The profile is saved once at the end,
        /// even if every match was already complete.
        /// </summary>
        public void AddAwardCollectableProgress(AwardCollectableType collectableType, int progressAmount = 1)
        {
            var awards = Awards.FindAll(a =>
            {
                return a.CollectableType == collectableType;
            });
            // NONE marks awards that have no collectables, so it is rejected here.
            if (awards.Count == 0 || collectableType == AwardCollectableType.NONE)
            {
                Debug.LogError("Award of collectable type " + collectableType + " is not found");
                return;
            }
            awards.ForEach(award =>
            {
                if (award.IsComplete)
                {
                    return;
                }
                award.CurrentCollectedAmount += progressAmount;
                _profileManager.SetProperty(award.CollectableKey, award.CurrentCollectedAmount);
                award.IsComplete = award.CurrentCollectedAmount >= award.RequiredCollectedAmount;
                if (award.IsComplete)
                {
                    _profileManager.SetProperty(award.NameKey, 1);
                    OnAwardReceived.Invoke(award);
                }
            });
            _profileManager.SaveProfile();
        }

        /// <summary>
        /// Accepts only awards whose collectable type is NONE. An award that is already complete is
        /// left alone, with no event and no save.
        /// </summary>
        public void ReceiveAward(AwardType awardType)
        {
            Achievement award = Awards.Find(a =>
            {
                return a.Type == awardType;
            });
            if (award == null || award.CollectableType != AwardCollectableType.NONE)
            {
                Debug.LogError("Award of type " + awardType + " is not found or has CollectableType set");
                return;
            }

            if (award.IsComplete)
                return;
            award.IsComplete = true;
            _profileManager.SetProperty(award.NameKey, 1);
            OnAwardReceived.Invoke(award);
            _profileManager.SaveProfile();
        }

        private void Awake()
        {
            _profileManager = GameController.Instance.GetProfileManager();
            _gameController = GameController.Instance;
            _awardsInfo = Resources.Load<AwardsConfig>("AwardsConfig").Awards;
            _awardsInfo = _awardsInfo.FindAll(a => _gameController.IsCollectorMode || !a.OnlyCE);
            ReloadAwards();
            _profileManager.OnUserProfileChanged.AddListener(ReloadAwards);
            _profileManager.OnUserDifficultyChanged.AddListener(ReloadAwards);
        }

        private void ReloadAwards()
        {
            // A fresh list is filled in config order, which is the order AwardsPanel relies on
            // when it rebinds by index.
            Awards = new List<Achievement>();
            _awardsInfo.ForEach(LoadAward);
        }

        /// <summary>
        /// A stored NameKey of 1 means complete. A complete collectable award shows its full
        /// required amount, an incomplete one shows its stored progress, and awards of type NONE
        /// keep zero.
        /// </summary>
        private void LoadAward(AwardInfo awardInfo)
        {
            var awardModel = new Achievement(awardInfo);
            var isProfileAwardCompleted = _profileManager.GetProperty(awardModel.NameKey) == 1;
            awardModel.IsComplete = isProfileAwardCompleted;
            if (awardModel.IsComplete && awardInfo.AwardCollectableType != AwardCollectableType.NONE)
            {
                awardModel.CurrentCollectedAmount = awardModel.RequiredCollectedAmount;
            }
            else if (awardInfo.AwardCollectableType != AwardCollectableType.NONE)
            {
                awardModel.CurrentCollectedAmount = _profileManager.GetProperty(awardModel.CollectableKey);
            }
            
            Awards.Add(awardModel);
        }
    }
}
