/*
 * Mirrors the profile's difficulty in three toggles when shown; SelectDifficulty writes the
 * selected one back to the profile and saves it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class GameModePanel : MonoBehaviour
    {
        public Toggle EasyToggle;
        public Toggle NormalToggle;
        public Toggle HardToggle;

        CProfileManager _profileManager;

        public void SelectDifficulty()
        {
            _profileManager.CurrentProfileDifficulty = GetSelectedDifficultyValue();
            _profileManager.SaveProfile();
        }

        void Awake()
        {
            _profileManager = GameController.Instance.GetProfileManager();
        }

        DIFFICULTY_NAMES GetSelectedDifficultyValue()
        {
            // Easy wins if several toggles are on; if neither easy nor hard is on, the result is
            // normal.
            if (EasyToggle.isOn)
                return DIFFICULTY_NAMES.EASY;

            return HardToggle.isOn ? DIFFICULTY_NAMES.HARD : DIFFICULTY_NAMES.NORMAL;
        }

        private void OnEnable()
        {
            // All toggles are cleared first so that exactly one matches the profile; any other
            // stored value shows as normal.
            EasyToggle.isOn = false;
            HardToggle.isOn = false;
            NormalToggle.isOn = false;

            switch (_profileManager.CurrentProfileDifficulty)
            {
                case DIFFICULTY_NAMES.EASY:
                    EasyToggle.isOn = true;
                    break;
                case DIFFICULTY_NAMES.HARD:
                    HardToggle.isOn = true;
                    break;
                default:
                    NormalToggle.isOn = true;
                    break;
            }
        }
    }
}
