/*
 * Runs one level's UI and resource economy as a per-scene singleton. Awake caches services from
 * GameController, child panels and an arrow instance. Start begins music, grants the level's
 * starting resources, registers the interactable objects and opens the start panel, whose closing
 * launches the intro dialog. During play, AddResource, PayPrice and the bonus methods keep the
 * player's ResourceList in step with the on-screen counters and inventory, raising
 * OnResourceCountChange after changes. SetLevelComplete runs once, stops the timer, plays the end
 * clip and shows the result panel after a delay; other methods drive the scroll, simple and
 * danger-arrow overlays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace game
{
	public class CLevelController : MonoBehaviour, ISerializationCallbackReceiver
	{
		/// <summary>
		/// Set in Awake, so it points to the most recently awakened level controller.
		/// </summary>
		public static CLevelController Instance { get; private set; }
		/// <summary>
		/// Filled in AddAllObjects; EnoughResources searches it to alarm objects whose current
		/// stage yields a lacking resource.
		/// </summary>
		public List<CInteractableObject> LevelObjectsList { get; private set; }
	    public Sprite[] BaseResources;
		public List<Text> resource_text;// add inspector
		public AudioClip end_level_clip;// add inspector

		public CIncomeText IncomeTextPrefrab;
		public Transform incomParent;
		public GameObject DefaultCheckMark;

	    public GameObject DefaultInteractionVFX;

	    public UnityEvent OnResourceCountChange;

	    public GameObject DefaultDangerousObjectArrowPrefab;

	    public CObjectiveMarker DefaultObjectiveMark;

	    public GameObject DeathEnemyAnimationPrefab;

	    public CBubble Bubble;

	    private ResourceList _playersResources;
        private ResourceList _bonusIncomeResource;
        private ResourceList _bonusIncomeResourcePercent;

		private GameObject _inGameMenuPanel;
	    private GameObject _scrollPanel;
	    private AudioSource _audioSource;
	    private CLevelResult _levelResultPanel;

		private bool _isLevelComplete;
		private const float LevelResultWaitTime = 3f;
		
        private GameObject _dangerousObjectArrow;
        private Coroutine _dangerArrowCoroutine;

        // my links
        private CSceneManager _sceneManager;
	    private TextReplaceController _textReplaceController;
	    private CSoundManager _soundManager;
	    private CAwardsController _awardsController;
	    private CDialog _dialogPanel;
		private StartPanel _levelStartPanel;

		private GameObject _levelBar;

        public UiTextController UiTextController { get { return _uiTextController; } }
	    private UiTextController _uiTextController;

        void Awake ()
		{
		    Instance = this;

		    _sceneManager = GameController.Instance.GetSceneManager();
		    _textReplaceController = GameController.Instance.GetTextReplaceController();
		    _soundManager = GameController.Instance.GetSoundManager();
		    _awardsController = GameController.Instance.GetAwardsController();
		    _dialogPanel = GetComponent<CDialog>();
		    _levelStartPanel = GetComponentInChildren<StartPanel>(true);
		    _uiTextController = GetComponent<UiTextController>();

            // transform.Find returns null when no child has this name, so each named child must
            // exist under this object or Awake throws here.
            _levelBar = transform.Find("level_bar").gameObject;
		    _levelBar.GetComponentInChildren<Text>().text = GameController.Instance.GetTextReplaceController().GetCurrentLevelNameText();

            _inGameMenuPanel = transform.Find("in_game_menu").gameObject;
            _scrollPanel = transform.Find("scroll_panel").gameObject;

            // Takes the first CLevelResult among the children, inactive ones included; with none,
            // the indexer throws.
            _levelResultPanel = GetComponentsInChildren<CLevelResult>(true)[0];

            GetComponent<Canvas>().worldCamera = Camera.main;

            _playersResources = new ResourceList(new int[0]);
		    LevelObjectsList = new List<CInteractableObject>();
            _bonusIncomeResource = new ResourceList();
            _bonusIncomeResourcePercent = new ResourceList();

		    _audioSource = _soundManager.AttachSfxAudioSource(gameObject);
            Bubble = gameObject.GetComponent<CBubble>();

            // One arrow is created here and reused: ShowArrow moves and reactivates it instead of
            // spawning new ones.
            _dangerousObjectArrow = Instantiate(DefaultDangerousObjectArrowPrefab);
            _dangerousObjectArrow.SetActive(false);
		}

        void Start()
	    {
	        _soundManager.StartMusicClip(CLevelConfig.Instance.music);
            _soundManager.StartAmbientClip(CLevelConfig.Instance.ambient);

            CUnitController.Instance.LevelStart();

            // Start resources go through AddResource, so the counters, floating income text and
            // inventory update as for any other income.
            AddResource(CLevelConfig.Instance.start_resorce, new Vector3(-10, -10, -10));
            UpdateResourceStrings();
            AddAllObjects();
		    // The intro dialog is tied to the start panel's close event before the panel is shown,
		    // so it starts only after that panel closes.
		    _levelStartPanel.OnStartPanelClose.AddListener(
		        () => _dialogPanel.MainStart(
			        CLevelConfig.Instance.DialogSprites, 
			        CLevelConfig.Instance.dialog_key, 
			        CLevelConfig.Instance.dialog_left_first
			        )
			);
            _levelStartPanel.ShowPanel();

            CLevelConfig.Instance.StartLevelEvent.Invoke();
	    }

        public CDialog GetDialogPanel()
	    {
	        return _dialogPanel;
	    }

		public void ShowIncomeText(Sprite resSprite, int count, Vector3 pos)
        {
			// Zero and negative amounts produce no floating text.
			if (count <= 0) 
				return;
	        CIncomeText inT = Instantiate(IncomeTextPrefrab);
	        inT.transform.SetParent(incomParent);
	        StartCoroutine(inT.Show(count, resSprite, pos, true));
		}

		public void AddRandomRes(Vector3 pos)
		{
			int[] values = { 0, 1, 2, 3 };
			// Random.Range with ints excludes the upper bound, so values.Length picks any of
			// the four entries.
			int ind = Random.Range(0, values.Length);
			Sprite res = ResourceList.BaseResources[values[ind]];
			// Yields 20 to 45 in steps of 5: Range(0, 6) returns 0 to 5, e.g. 3 gives 3 * 5 + 20 =
			// 35.
			int count = Random.Range(0, 6) * 5 + 20;
			_playersResources.AddResource(res, count);

		    CIncomeText inT = Instantiate(IncomeTextPrefrab);
		    inT.transform.SetParent(incomParent);
		    StartCoroutine(inT.Show(count, res, pos, false));
			return;
		}

		public void AddResource(ResourceList res)
		{
			AddResource(res, CommonIncludes.NanVector3);
		}

		public void AddResource(ResourceList res, Vector3 pos)
        {
			// Two passes: the first adds only resources for which IsNeedShow holds, then the
			// counters refresh once, and the second shows floating income at the unit's door
			// position and pushes non-base amounts into the inventory UI.
			foreach (var r in res)
			{
				if (!ResourceList.IsNeedShow(r.Key))
					continue;
				_playersResources.AddResource(r.Key, r.Value);
            }
            UpdateResourceStrings();
			foreach (var r in res)
			{
			    if (!ResourceList.IsNeedShow(r.Key))
			        continue;

				ShowIncomeText(r.Key, r.Value, CUnitController.Instance.DoorPosition);
				if (ResourceList.IsBase(r.Key))
					continue;
				CUIinventory.ChangeInventoryObject(r.Key, r.Value);
            }
		}

		public void AddHiddenResources(ResourceList res)
		{
            foreach (var r in res)
            {
				// Each positive base amount counts toward collectable award progress, looked up by
				// the sprite's name, so the dictionary needs a key for each base sprite name.
				if (r.Value > 0 && ResourceList.IsBase(r.Key))
				{
					_awardsController.AddAwardCollectableProgress(CommonIncludes.ResNameToCollectableKeyDict[r.Key.name], r.Value);
				}
                // Only resources that are not shown are added to the totals here; shown ones go
                // through AddResource.
                if (ResourceList.IsNeedShow(r.Key))
                    continue;
                _playersResources.AddResource(r.Key, r.Value);
            }

            OnResourceCountChange.Invoke();
        }

		private void UpdateResourceStrings ()
		{
			// resource_text is indexed in parallel with BaseResources, so it needs one Text per
			// base resource in the same order.
			for (int i = 0; i < ResourceList.BaseResources.Length; i++)
				resource_text[i].text = ("" + _playersResources[ResourceList.BaseResources[i]]);

		    OnResourceCountChange.Invoke();
		}

        public void AddAllObjects() {
            // FindObjectsOfType returns only active objects, and AddRange appends, so a second
            // call lists objects already present again.
            LevelObjectsList.AddRange(FindObjectsOfType<CInteractableObject>());
            ChangeDanger();
        }

        public void ChangeDanger() {
            // Recomputes which waypoints are reachable from the unit's current place.
            CWaypoints.Instance.MarkAllReachablePointFrom(CUnitController.Instance.PlacePos);
        }

		public int GetInventoryObjectCount(Sprite sprite)
		{
			// A sprite never added counts as zero.
			return _playersResources.ContainsKey(sprite) ? _playersResources[sprite] : 0;
		}

		public bool IsBaseUiPanelVisible()
		{
			// True while any of the scroll, in-game menu, dialog or result panel is active.
			return (_scrollPanel?.activeSelf ?? false) || (_inGameMenuPanel?.activeSelf ?? false) ||
			       _dialogPanel.DialogPanel.activeSelf || _levelResultPanel.gameObject.activeSelf;
		}

		public void SetLevelComplete()
		{
			// The flag makes completion one-shot; later calls return here.
			if (_isLevelComplete)
				return;
			_isLevelComplete = true;
            CLevelTiming.Instance.StopTimer();

			var tutorial = FindObjectOfType<CTutorialControl>();
            if (tutorial)
                tutorial.gameObject.SetActive(false);

            var inGameDialog = gameObject.GetComponent<InGameDialog>();
            if (inGameDialog)
                inGameDialog.StartInGameDialog(GetComponent<CDialog>());

			_soundManager.StartSound(this, _audioSource, end_level_clip, 0f);
			CLevelConfig.Instance.EndLevelEvent.Invoke();
            Bubble.HideBubble();

            // The no-boost award is granted only when no skill was used during the level.
            if (!(CSkillController.Instance.IsAtLeastOneSkillUsed))
            {
                _awardsController.ReceiveAward(AwardType.NO_BOOST);
            }

            // The result panel opens after LevelResultWaitTime, 3 seconds, while SetLevelComplete
            // itself returns at once.
            StartCoroutine(ShowLevelResultPanel(LevelResultWaitTime));
		}

	    private IEnumerator ShowLevelResultPanel(float time)
        {
            if (time > 0)
                yield return new WaitForSeconds(time);

            // Adds ExternalChangedTime to the main timer and truncates to whole seconds.
            var timeOmLevel = (int)(CLevelTiming.Instance.GameMainTimer + CLevelTiming.Instance.ExternalChangedTime);
          
            // Minutes and zero-padded seconds, e.g. 125 seconds gives 125 / 60 = 2 and 125 % 60 =
            // 5, shown as "2:05".
            var timeText = _textReplaceController.GetTextWithParameter("Time", 
		        $"{timeOmLevel / 60}:{timeOmLevel % 60:00}");
            var medal = CLevelTiming.Instance.Medal;
            _levelResultPanel.Show(timeText, medal);
	    }

	    public bool EnoughResources(ResourceList price, bool isAlarm = false)
	    {
	        // Returns false at the first key the player has too little of, counting a missing key
	        // as zero, so with isAlarm only objects tied to that first lacking resource start
	        // their alarm.
	        foreach (var key in price.Keys)
	        {
	            var playerResCount = _playersResources.ContainsKey(key) ? _playersResources[key] : 0;
	            if (playerResCount < price[key])
	            {
	                if (isAlarm)
	                {
                        var all = LevelObjectsList.FindAll(o => o.CurrentStage != null && (o.CurrentStage.Incom.Resources.ContainsKey(key)));
                        foreach (var o in all) {
                            o.StartAlarm();
                        }
	                }
                    return false;
	            }
	        }
	        return true;
	    }

		public bool EnoughResource(Sprite sprite, int count)
		{
			// Unlike EnoughResources, a sprite the player never had returns false even when count
			// is zero or negative.
			if (!_playersResources.ContainsKey(sprite))
				return false;
			return _playersResources[sprite] >= count;
		}

		public ResourceList LackingResources(ResourceList price)
		{
			var res = new ResourceList();
			foreach (var key in price.Keys)
			{
				var resCount = _playersResources.ContainsKey(key) ? _playersResources[key] : 0;
				// Only shortfalls are listed, e.g. a price of 30 with 10 held adds 20; an empty
				// result means the price is covered.
				if (resCount < price[key])
					res.Add(key, price[key] - resCount);
			}
			return res;
		}

		public bool PayPrice(ResourceList price)
		{
			// Checks without alarms; on a shortage nothing is deducted and false is returned.
			if (!EnoughResources(price))
				return false;
            _playersResources.RemResourceList(price);
			foreach (var r in price)
            {
				// Base resources appear only as counters and hidden ones have no UI, so only shown
				// non-base items change the inventory, by the negative amount.
				if (!ResourceList.IsNeedShow(r.Key) || ResourceList.IsBase(r.Key))
					continue;
				CUIinventory.ChangeInventoryObject(r.Key, -r.Value);
            }
        	UpdateResourceStrings();
			return true;
		}

		public ResourceList UseAllIncomeResourcesBonus(ResourceList income)
		{
		    if (income == null)
		        return new ResourceList();
			// Changes are made to income.Copy() rather than to income itself.
			var res = income.Copy();

			// Percent bonuses apply first, then flat ones, in integer math: income 40 with 25
			// percent and flat 5 gives 40 * 125 / 100 = 50, then 55; 10 at 15 percent gives 1150 /
			// 100 = 11.
			foreach (var key in _bonusIncomeResourcePercent.Keys)
			{
			    if (res.ContainsKey(key))
			        res[key] = (res[key]*(_bonusIncomeResourcePercent[key] + 100))/100;
			}

		    foreach (var key in _bonusIncomeResource.Keys)
			{
                // Flat bonuses only raise amounts already above zero, so they never add a type the
                // income does not contain.
                if (res.ContainsKey(key) && res[key] > 0)
                    res[key] += _bonusIncomeResource[key];
		    }

		    return res;
		}

        public void AddBonusIncomeResource(Sprite sprite, int count)
        {
            _bonusIncomeResource.AddResource(sprite, count);
        }
        public void AddBonusIncomeResourcePercent(Sprite sprite, int count)
        {
            _bonusIncomeResourcePercent.AddResource(sprite, count);
        }

        public void OnAfterDeserialize()
        {
            // Unity calls this after deserializing the component, filling the static
            // ResourceList.BaseResources from the inspector array for AddRandomRes and
            // UpdateResourceStrings to read.
            ResourceList.BaseResources = BaseResources;
        }

        public void ShowSimplePanel(string sceneName)
        {
            // Disables the in-game menu buttons while the confirmation panel is open.
            SetButtonsInteractible(false);
            var simplePanel = transform.Find("simple_panel");
            // The title's text key is the scene name plus "_title".
            simplePanel.Find("title").GetComponent<Text>().text = _textReplaceController.GetTextByKey(sceneName + "_title");
            simplePanel.gameObject.SetActive(true);
            var yesButton = simplePanel.Find("yes_button").GetComponent<Button>();
            // Clearing earlier listeners keeps repeated calls from stacking several scene moves on
            // the one button.
            yesButton.onClick.RemoveAllListeners();
            yesButton.onClick.AddListener(() => MoveToScene(sceneName));
        }

	    public void SetButtonsInteractible(bool isOn)
	    {
	        var buttons = _inGameMenuPanel.transform.Find("buttons").GetComponentsInChildren<Button>();
	        foreach (var button in buttons)
	            button.interactable = isOn;
	    }

        public void ShowScrollPanel(Sprite sprite)
        {
            _scrollPanel.SetActive(true);
            // Pausing sound and setting timeScale to 0 freezes play while the scroll is open;
            // HideScrollPanel undoes both.
            _soundManager.SetAllSoundPause(true);
            Time.timeScale = 0;
            // The text key is the sprite's name, so each scroll sprite needs a matching text
            // entry.
            _scrollPanel.transform.GetChild(0).Find("Text").GetComponent<Text>().text = _textReplaceController.GetTextByKey(sprite.name);
            _scrollPanel.transform.GetChild(0).Find("Image").GetComponent<Image>().sprite = sprite;
        }

        public void HideScrollPanel()
        {
            _scrollPanel.SetActive(false);
            _soundManager.SetAllSoundPause(false);
            Time.timeScale = 1;
        }

	    public void MoveToScene(string buttonName)
	    {
	        // Two button names are special cases; any other string is taken as a scene name and
	        // loaded through the loading scene.
	        if (buttonName == "continue_button")
	            _sceneManager.MoveToScene(_sceneManager.GetAfterLevelScene(), false);
	        else if (buttonName == "Restart")
	            _sceneManager.ReplayLevel();
	        else
	            _sceneManager.MoveToScene(buttonName, false);
	    }

        public void ShowDanger(Point dangerPoint)
        {
            // Alarms the first object at the point with a positive DangerWeight; a point with none
            // shows nothing.
            var dangerObject = dangerPoint.objects.Find(
                obj => obj.DangerWeight > 0);
            if (!dangerObject)
                return;
            dangerObject.StartAlarm();
            ShowArrow(dangerObject.transform.position);
        }

        private void ShowArrow(Vector3 pos)
        {
            // Stopping the running arrow coroutine keeps its pending hide from cutting the new one
            // short, so the arrow stays up for the full duration after the latest call.
            if (_dangerArrowCoroutine != null)
                StopCoroutine(_dangerArrowCoroutine);
            _dangerArrowCoroutine = StartCoroutine(DangerArrow(pos));
        }

        private IEnumerator DangerArrow(Vector3 pos, float duration = 1.5f)
        {
            // Moves the single shared arrow; the default duration is 1.5 seconds.
            _dangerousObjectArrow.transform.position = pos;
            if (!_dangerousObjectArrow.activeSelf)
                _dangerousObjectArrow.SetActive(true);
            yield return new WaitForSeconds(duration);
            _dangerousObjectArrow.SetActive(false);
        }

        public void OnBeforeSerialize()
        {
        }
    }
}
