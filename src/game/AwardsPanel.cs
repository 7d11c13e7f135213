/*
 * Builds one Award tile per controller award when created, and rebinds the tiles each time the
 * panel is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class AwardsPanel : MonoBehaviour
    {
        public Award AwardPanelPrefab;
        private CAwardsController _awardsController;
        private List<Award> _awardObjects = new List<Award>();

        private void Awake()
        {
            _awardsController = GameController.Instance.GetAwardsController();
            // ReloadAwards replaces the Achievement objects, keeping their order, so
            // RefreshAwards hands each tile the current one.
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
                // Tiles are created as children of this panel, in the same order as the awards
                // list.
                var awardObject = Instantiate(AwardPanelPrefab, transform);
                awardObject.Init(award);
                _awardObjects.Add(awardObject);
            });
        }

        /// <summary>
        /// Rebinds by index, so the controller list must hold at least as many entries as there are
        /// tiles, in the order the tiles were made.
        /// </summary>
        private void RefreshAwards()
        {
            for (var i = 0; i < _awardObjects.Count; i++)
                _awardObjects[i].Init(_awardsController.Awards[i]);
        }
    }
}
