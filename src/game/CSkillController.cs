/*
 * Builds and runs a level's skill bar. Awake reads the level's skill list, adjusts it for easy
 * difficulty, and creates one CSkillButton per skill, placed along the bar by its cost. It then
 * spreads overlapping buttons apart. Each frame Update adds elapsed time to a shared store,
 * clamped to a maximum, and passes it to every button. A click returns through SkillPress, which
 * starts the coroutine named after the skill and spends its cost; timed skills undo their effect
 * after a duration taken from SkillActiveTime.
 */
using game;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CSkillController : MonoBehaviour {

        public static CSkillController Instance;

        public CSkillButton skillButtonPrefrab;

        public List<Sprite> activeSkillSprites, inactiveSkillSprites;
        /// <summary>
        /// Indexed by the skill type's integer value, like the two sprite lists; the coroutines
        /// also read fixed slots from it.
        /// </summary>
        public List<float> SkillActiveTime;

        /// <summary>
        /// Sorted by x position after creation so that neighbouring buttons can be compared for
        /// overlap.
        /// </summary>
        List<CSkillButton> _skillButtons = new List<CSkillButton>(5);
        public bool IsAtLeastOneSkillUsed;

        Vector3 _randomResPosition;
        float _curentTimeStore, _maxTimeStore;
        Image _slider;
        CProfileManager _profileManager;
        CAwardsController _awardsController;

        /// <summary>
        /// Adds or removes stored time, clamps it between zero and _maxTimeStore, and updates the
        /// slider; with a maximum of 40, a store of 38 plus 5 gives 40 and a full bar.
        /// </summary>
        public void ChangeTime(float addTime)
        {
            _curentTimeStore += addTime;
            if (_curentTimeStore < 0)
            {
                _curentTimeStore = 0;
            }
            if (_curentTimeStore > _maxTimeStore)
            {
                _curentTimeStore = _maxTimeStore;
            }
            _slider.fillAmount = _curentTimeStore / _maxTimeStore;
        }

        void Awake()
        {
            Instance = this;

            _profileManager = GameController.Instance.GetProfileManager();
            _awardsController = GameController.Instance.GetAwardsController();

            // The level's skill list is edited in place, so the easy-difficulty change applies to
            // that config object.
            var levelConfig = FindObjectOfType<CLevelConfig>();
            var skills = levelConfig.skills;
            // On easy, freeze is dropped; if it is the only skill, it becomes the
            // plus-three-resources skill so the bar is not left empty.
            if (_profileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY)
            {
                int index = skills.FindIndex(s => s.skill == E_SKILL_TYPE.E_SKILL_FREEZE);
                if (index != -1)
                {
                    if(skills.Count == 1)
                        skills[index].skill = E_SKILL_TYPE.E_SKILL_PLUS_RES_3;
                    else 
                        skills.RemoveAt(index);
                }
            }

            if (skills.Count <= 0)
            {
                IsAtLeastOneSkillUsed = true; // чтобы прибавлять ачивку без специальных условий
                return;
            }

            // The bar spans ten seconds past the most expensive skill, so even the last button
            // sits short of the end.
            _maxTimeStore = skills.Max(s => s.needTime) + 10;
            Transform child = transform.Find("Bar");
            _slider = child.Find("Slider").GetComponent<Image>();
            float maxTimeStoreSpace = child.GetComponent<RectTransform>().sizeDelta.x;

            for (int i = 0; i < skills.Count; i++)
            {
                // The enum value picks this skill's sprites and duration.
                int imgIndex = (int)skills[i].skill;
                CSkillButton scb = Instantiate(skillButtonPrefrab);
                _skillButtons.Add(scb);
                scb.name = "BUTTON_" + GetFuncName(skills[i].skill);
                scb.transform.SetParent(transform, true);
                scb.transform.localScale = new Vector3(1, 1, 1);
                int needTime = skills[i].needTime;
                // Buttons sit along the bar, centred on zero, by cost fraction: cost 30 with a
                // maximum of 40 on a 400-wide bar gives (0.75 - 0.5) * 400 = 100.
                scb.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((needTime / _maxTimeStore - 0.5f) * maxTimeStoreSpace, 0); 
                // The cost is passed as an int; the button hands it back to SkillPress as the time
                // to spend.
                scb.SetParametrs(activeSkillSprites[imgIndex], inactiveSkillSprites[imgIndex], SkillPress, GetFuncName(skills[i].skill), needTime, SkillActiveTime[imgIndex]);

                if (GetFuncName(skills[i].skill) == "SKILL_RANDOM_RES")
                    _randomResPosition = gameObject.GetComponent<RectTransform>().localPosition + scb.GetComponent<RectTransform>().anchoredPosition3D;
            }
            // The x difference is scaled by 10000 before the int cast so that gaps under one unit
            // still order the buttons instead of truncating to zero.
            _skillButtons.Sort((f, s) => (int)((f.transform.localPosition.x - s.transform.localPosition.x) * 10000));

	        // Only bars of two or three buttons are spread; with one button, or more than three,
	        // the cost positions stand.
	        if (_skillButtons.Count == 2)
	        {
	            ResolveTwoButtonsCollision(
                    _skillButtons[0].GetComponent<RectTransform>(), 
                    _skillButtons[1].GetComponent<RectTransform>()
                    , 0);
	        }
	        else if (_skillButtons.Count == 3)
	        {
	            RectTransform rect0 = _skillButtons[0].GetComponent<RectTransform>();
	            RectTransform rect1 = _skillButtons[1].GetComponent<RectTransform>();
	            RectTransform rect2 = _skillButtons[2].GetComponent<RectTransform>();
                float width = rect0.sizeDelta.x;
                float diff = rect1.anchoredPosition.x - rect0.anchoredPosition.x;
                float diff2 = rect2.anchoredPosition.x - rect1.anchoredPosition.x;
                // Every check uses the first button's width; a gap over 1.5 widths on one side
                // means only the pair on the other side needs splitting.
                if (diff > width * 1.5f)
	                ResolveTwoButtonsCollision(rect1, rect2, 0);
                else if (diff2 > width * 1.5f)
	                ResolveTwoButtonsCollision(rect0, rect1, 0);
                else if (diff > width)
                {
	                // The left gap is clear but the right one is tight: the right pair is split
	                // evenly, then any new overlap is pushed rightward, so the first button keeps
	                // its place.
	                ResolveTwoButtonsCollision(rect1, rect2, 0);
	                ResolveTwoButtonsCollision(rect0, rect1, 1);
                    ResolveTwoButtonsCollision(rect1, rect2, 1);
                }
                else if (diff2 > width)
                {
	                // In the mirror case, after an even split the pushes go leftward, so the last
	                // button keeps its place.
	                ResolveTwoButtonsCollision(rect0, rect1, 0);
	                ResolveTwoButtonsCollision(rect1, rect2, -1);
                    ResolveTwoButtonsCollision(rect0, rect1, -1);
                }
                else
                {
                    // When both gaps are tight, the middle button stays and the outer ones are
                    // pushed outwards.
                    ResolveTwoButtonsCollision(rect0, rect1, -1);
                    ResolveTwoButtonsCollision(rect1, rect2, 1);
                }
            }
        }

        void Start()
        {
            // Start runs after Awake, so a bar with no buttons hides the whole object.
            if (_skillButtons.Count == 0)
                gameObject.SetActive(false);
        }

        /// <summary>
        /// Pushes two sorted buttons apart until their gap equals RTB0's width. coef picks which
        /// one moves: -1 moves only RTB0 left, 0 splits the move, and 1 moves only RTB1 right. With
        /// width 60 and gap 20, v is 20, and coef 0 shifts each by 20 for a gap of 60.
        /// </summary>
        private void ResolveTwoButtonsCollision(RectTransform RTB0, RectTransform RTB1, float coef)
        {
            var diff = RTB1.anchoredPosition.x - RTB0.anchoredPosition.x;
            if (diff >= RTB0.sizeDelta.x)
                return;
            var v = new Vector2((RTB0.sizeDelta.x - diff) / 2, 0);

            RTB0.anchoredPosition += v * (coef - 1);
            RTB1.anchoredPosition += v * (coef + 1);
        }

        void Update()
        {
            // Time accrues every frame, then each button decides its own enabled state from the
            // new total.
            ChangeTime(Time.deltaTime);
            foreach (var skillButton in _skillButtons)
                skillButton.ControllerUpdate(_curentTimeStore);
        }


        /// <summary>
        /// Maps a skill type to the coroutine name that SkillPress starts by string; any unlisted
        /// type falls back to the speed-up name.
        /// </summary>
        string GetFuncName(E_SKILL_TYPE SKILL_TYPE)
        {
            switch (SKILL_TYPE)
            {
                case E_SKILL_TYPE.E_SKILL_FAST_SPEED:
                    return "SKILL_SPEED_UP";
                case E_SKILL_TYPE.E_SKILL_FREEZE:
                    return "SKILL_FREEZE";
                case E_SKILL_TYPE.E_SKILL_FAST_RES_GENERATE:
                    return "SKILL_FAST_RES_GENERATE";
                case E_SKILL_TYPE.E_SKILL_PLUS_RES_3:
                    return "SKILL_PLUS_RES";
                case E_SKILL_TYPE.E_SKILL_MORE_RES:
                    return "SKILL_MORE_RES";
                case E_SKILL_TYPE.E_SKILL_PLUS_WORKER:
                    return "SKILL_ADD_WORKER";
                case E_SKILL_TYPE.E_SKILL_PLUS_RES_6:
                    return "SKILL_PLUS_MANY_RES";
                default:
                    return "SKILL_SPEED_UP";
            }
        }

        void SkillPress(string f_name, float timeCost)
        {
            _awardsController.AddAwardCollectableProgress(AwardCollectableType.BOOST_USAGE, 1);
            IsAtLeastOneSkillUsed = true;
            // StartCoroutine with a string looks the name up among this component's methods, so
            // each name returned by GetFuncName must match an IEnumerator method here.
            StartCoroutine(f_name);
            // The cost is spent after the effect starts; ChangeTime clamps the store at zero.
            ChangeTime(-timeCost);
        }

        IEnumerator SKILL_SPEED_UP()
        {
            // Every worker gets a 40 percent speed boost lasting for slot 0 of SkillActiveTime.
            CUnitController.Instance.GetWorkers().ForEach(w => w.SpeedUpByPercent(40, SkillActiveTime[0]));
            yield break;
        }

        IEnumerator SKILL_FREEZE()
        {
            float timeAdd = 5;
            CLevelTiming.Instance.ChangeCurrentTimer(-timeAdd);
            yield break;
        }

        IEnumerator SKILL_RANDOM_RES()
        {
            CLevelController.Instance.AddRandomRes(_randomResPosition);
            yield break;
        }

        IEnumerator SKILL_ADD_WORKER()
        {
            CWorker worker = CUnitController.Instance.MagickWorkerSetActive();
            // Worker duration comes from SkillActiveTime slot 5.
            yield return new WaitForSeconds(SkillActiveTime[5]);
            // After the wait, the summoned worker is flagged inactive.
            worker.isInactive = true;
        }

        IEnumerator SKILL_MORE_RES()
        {
            int addCount = 1;

            // Adds one bonus income for each of the five base resources, then removes it after
            // slot 4's duration with the same indices and amount.
            int[] resourcesSet = new int[5] { 0, 1, 2, 3, 4 };
            for (int i = 0; i < resourcesSet.Length; i++)
                CLevelController.Instance.AddBonusIncomeResource(ResourceList.BaseResources[resourcesSet[i]], addCount);

            yield return new WaitForSeconds(SkillActiveTime[4]);

            for (int i = 0; i < resourcesSet.Length; i++)
                CLevelController.Instance.AddBonusIncomeResource(ResourceList.BaseResources[resourcesSet[i]], -addCount);

        }

        IEnumerator SKILL_PLUS_RES()
        {
            // Adds three of each of the five resources at once; SKILL_PLUS_MANY_RES does the same
            // with six.
            ResourceList rL = new ResourceList(new int[5] { 3, 3, 3, 3, 3 });
            CLevelController.Instance.AddResource(rL);
            yield break;
        }

        IEnumerator SKILL_PLUS_MANY_RES()
        {
            ResourceList rL = new ResourceList(new int[5] { 6, 6, 6, 6, 6 });
            CLevelController.Instance.AddResource(rL);
            yield break;
        }

        IEnumerator SKILL_FAST_RES_GENERATE()
        {
            int addCount = 2;

            // The building list is collected once, so the same buildings have the change undone
            // after the wait.
            List<CBuildingResource> buildingsRes = new List<CBuildingResource>(5);
            foreach (CInteractableObject it in CLevelController.Instance.LevelObjectsList)
            {
                CBuildingResource br = it.GetComponent<CBuildingResource>();
                if (br)
                    buildingsRes.Add(br);
            }

            // Generation time drops by 2 for slot 2's duration, then goes back up by 2.
            foreach (var buildingRes in buildingsRes)
                buildingRes.ChangeGenerateTime(-addCount);

            yield return new WaitForSeconds(SkillActiveTime[2]);

            foreach (var buildingRes in buildingsRes)
                buildingRes.ChangeGenerateTime(addCount);
        }
    }
}
