using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// Keeps the level's objectives (CLevelConfig.objectives): at the start it registers every
    /// sub-objective of the scene, then shows one row per objective, its text with what is left
    /// and a tick when done, and completes the level once all objectives are done.
    /// </summary>
    public class CObjectivesController : MonoBehaviour
    {
        [SerializeField] private Toggle _objectiveRowPrefab;
        [SerializeField] private Transform _objectivesParent;

        public static CObjectivesController Instance { get; private set; }

        private List<CObjective> _objectives;
        private readonly List<Toggle> _rows = new List<Toggle>();
        private TextReplaceController _textReplaceController;

        private void Awake()
        {
            Instance = this;
            _textReplaceController = GameController.Instance.GetTextReplaceController();
        }

        private void Start()
        {
            _objectives = CLevelConfig.Instance.objectives ?? new List<CObjective>();
            foreach (var objective in _objectives)
            {
                _rows.Add(Instantiate(_objectiveRowPrefab, _objectivesParent));
                objective.Init(OnObjectiveChange);
                OnObjectiveChange(objective);
            }

            foreach (var subObjective in FindObjectsOfType<CSubObjective>())
                subObjective.RuntimeInit();
        }

        public CObjective GetObjectiveByIndex(int index)
        {
            return _objectives != null && index >= 0 && index < _objectives.Count ? _objectives[index] : null;
        }

        public void RevertObjectiveCompletion(CObjective objective)
        {
            objective?.RevertCompletion();
        }

        private void OnObjectiveChange(CObjective objective)
        {
            var row = _rows[_objectives.IndexOf(objective)];
            var text = _textReplaceController.GetTextByKey(objective.TextKey);
            row.isOn = objective.IsCompleted;
            row.GetComponentInChildren<Text>().text = objective.IsCompleted ? text : text + ": " + objective.RemainingCount;

            if (_objectives.TrueForAll(o => o.IsCompleted))
                CLevelController.Instance.SetLevelComplete();
        }
    }
}
