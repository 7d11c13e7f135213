using System.Collections.Generic;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Builds one Award tile per award once, then refreshes their state every time the panel is
    /// shown.
    /// </summary>
    public class AwardsPanel : MonoBehaviour
    {
        public Award AwardPanelPrefab;
        private CAwardsController _awardsController;
        private List<Award> _awardObjects = new List<Award>();

        private void Awake()
        {
            _awardsController = GameController.Instance.GetAwardsController();
            // Tiles hold the Achievement objects present at this point; ReloadAwards creates new
            // objects that these tiles do not receive.
            InitAwards();
        }

        private void OnEnable()
        {
            RefreshAwards();
        }

        private void InitAwards()
        {
            _awardsController.Awards.ForEach(award =>
            {
                var awardObject = Instantiate(AwardPanelPrefab, transform);
                awardObject.Init(award);
                _awardObjects.Add(awardObject);
            });
        }

        private void RefreshAwards()
        {
            _awardObjects.ForEach(a => a.RefreshSelf());
        }
    }
}
