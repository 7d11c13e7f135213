/*
 * Drives a tooltip bubble that shows a title, resource rows, hero portraits, a building's current
 * and next output, and an optional timebar. ShowBubble fills every part from a BubbleInfo and
 * places the bubble at z 100. After BubbleInfo.deltaTime, Update calls FlipBubble, which moves it
 * to z -25 and keeps it inside the parent rect. While it is shown, resource-count changes from
 * CLevelController redraw the need row, so the shortage colouring stays current. HideBubble moves
 * the bubble to z -100 and cancels any pending flip.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CBubble : MonoBehaviour
    {
        public GameObject bubble;

        /// <summary>
        /// Cached in Start. ShowBubble, FlipBubble and HideBubble all use it, so none of them may
        /// run before Start.
        /// </summary>
        private RectTransform bubbleRectTransform;
        public Text Title;
        public GameObject NeedRow;
        public GameObject IncomeRow;
        public GameObject NowRow;
        public GameObject AfterRow;
        public GameObject LackRow;
        public GameObject LeftRow;
        public GameObject Pictures;
        public GameObject TimebarRow;
        public Sprite[] PeopleTypeToSprite;

        public AudioClip BubleStartSound;
        public AudioClip BubleClickSound;
        public AudioClip BubleBadClickSound;
        public AudioClip BubleNeedResourcesSound;
        private AudioSource audioSource;
        private CSoundManager _soundManager;


        private BubbleInfo bubbleInfo;
        private Text nowText;
        private Image nowImage;
        private Text afterText;
        private Image afterImage;
        /// <summary>
        /// Both colours are read from the prefab's text slots in Start. brightColor marks resources
        /// the player is short of, and defaultColor is used for the rest.
        /// </summary>
        private Color defaultColor;
        private Color brightColor;

        /// <summary>
        /// endTime and isTimeSet schedule the single FlipBubble call that Update makes.
        /// </summary>
        private float endTime;
        private bool isTimeSet;

        private CTimeBar timebar;

        /// <summary>
        /// Slot lists for each resource row. Slot i holds the i-th visible resource, so a row can
        /// show no more resources than it has slots.
        /// </summary>
        private readonly List<Text> incomeTexts = new List<Text>();
        private readonly List<Image> incomeImages = new List<Image>();
        private readonly List<Text> needTexts = new List<Text>();
        private readonly List<Image> needImages = new List<Image>();
        private readonly List<Text> lackTexts = new List<Text>();
        private readonly List<Image> lackImages = new List<Image>();
        private readonly List<Text> leftTexts = new List<Text>();
        private readonly List<Image> leftImages = new List<Image>();
        private TextReplaceController _textReplaceController;

        private void Awake()
        {
            _soundManager = GameController.Instance.GetSoundManager();
            _textReplaceController = GameController.Instance.GetTextReplaceController();
        }

        // Use this for initialization
        private void Start ()
        {
            bubble.SetActive(true);
            bubbleRectTransform = bubble.GetComponent<RectTransform>();
            InitTextRows();
            timebar = TimebarRow.GetComponentInChildren<CTimeBar>(true);
            // Read after InitTextRows, from the first value slots, before any SetResource call
            // recolours them.
            brightColor = needTexts[0].color;
            defaultColor = incomeTexts[0].color;
            // The need row is redrawn on every resource change for the rest of this object's life.
            // UpdateBubble ignores calls while the bubble object is inactive or before the first
            // ShowBubble.
            CLevelController.Instance.OnResourceCountChange.AddListener(UpdateBubble);
            audioSource = GameController.Instance.GetSoundManager().AttachSfxAudioSource(gameObject);
        }

        private void InitTextRows()
        {
            // The first Text found in each row is dropped, so the text lists hold only the value
            // slots; the image lists keep every Image found.
            incomeTexts.AddRange(IncomeRow.GetComponentsInChildren<Text>());
            incomeTexts.RemoveAt(0);
            needTexts.AddRange(NeedRow.GetComponentsInChildren<Text>());
            needTexts.RemoveAt(0);
            leftTexts.AddRange(LeftRow.GetComponentsInChildren<Text>());
            leftTexts.RemoveAt(0);
            lackTexts.AddRange(LackRow.GetComponentsInChildren<Text>());
            lackTexts.RemoveAt(0);

            incomeImages.AddRange(IncomeRow.GetComponentsInChildren<Image>());
            needImages.AddRange(NeedRow.GetComponentsInChildren<Image>());
            lackImages.AddRange(LackRow.GetComponentsInChildren<Image>());
            leftImages.AddRange(LeftRow.GetComponentsInChildren<Image>());

            // In the now and after rows, the second Text holds the count and the first Image holds
            // the income sprite.
            nowText = NowRow.GetComponentsInChildren<Text>()[1];
            afterText = AfterRow.GetComponentsInChildren<Text>()[1];
            nowImage = NowRow.GetComponentInChildren<Image>();
            afterImage = AfterRow.GetComponentInChildren<Image>();
        }

        public void ShowBubble(BubbleInfo _bubbleInfo)
        {
            // A null title means there is nothing to show, so the call is ignored and the bubble
            // keeps its previous content.
            if (_bubbleInfo.title == null)
            {
                return;
            }
            bubbleInfo = _bubbleInfo;
            Title.text = _textReplaceController.GetTextByKey(bubbleInfo.title);
            NeedRow.SetActive(SetNeedLine());
            IncomeRow.SetActive(SetIncomeLine());
            LackRow.SetActive(SetLackLine());
            LeftRow.SetActive(SetLeftLine());
            SetPictures();
            SetBuildingIncome();
            SetTimebar();
            // With the default deltaTime of 0.01, the flip happens on the first frame that comes
            // at least 0.01 seconds later.
            endTime = Time.time + _bubbleInfo.deltaTime;
            isTimeSet = true;
            // A pivot y of -0.17 puts the bubble above its point. FlipBubble may switch it to 1.17
            // so the bubble hangs below.
            bubbleRectTransform.pivot = new Vector2(0.5f, -.17f);

            bubbleRectTransform.position = new Vector3(bubbleInfo.position.x, bubbleInfo.position.y, 100f);
        }

        private void SetTimebar()
        {
            // A TimebarData equal to its default, with both times 0, means no timebar.
            if (bubbleInfo.timebarData.Equals(new BubbleInfo.TimebarData()))
            {
                TimebarRow.SetActive(false);
                return;
            }
            TimebarRow.SetActive(true);
            timebar.StartFilling(bubbleInfo.timebarData.totalTime, bubbleInfo.timebarData.passedTime);
        }

        private void SetPictures()
        {
            // E_NONE and E_TIME entries are removed before counting. A null heroes list also hides
            // the portraits.
            var heroes = bubbleInfo.heroes?.FindAll(h => h != E_PEOPLE_TYPE.E_NONE && h != E_PEOPLE_TYPE.E_TIME);
            var lenght = heroes?.Count;
            if (lenght == null || lenght == 0)
            {
                Pictures.SetActive(false);
                return;
            }
            Pictures.SetActive(true);
            var count = 1;
            foreach (Transform t in Pictures.transform)
            {
                // Turns on the first lenght portraits and hides the rest; the index is taken from
                // the filtered heroes list.
                if (lenght >= count)
                {
                    // PeopleTypeToSprite is indexed by the enum's integer value, so its order must
                    // match E_PEOPLE_TYPE.
                    t.gameObject.GetComponent<Image>().sprite = PeopleTypeToSprite[(int) heroes[count - 1]];
                    t.gameObject.SetActive(true);
                    count++;
                }
                else
                {
                    t.gameObject.SetActive(false);
                }
            }
        }

        private void SetBuildingIncome()
        {
            // With no income sprite, both rows are hidden. Otherwise each row shows only when its
            // count is above zero.
            if (bubbleInfo.buildingIncome == null)
            {
                NowRow.SetActive(false);
                AfterRow.SetActive(false);
                return;
            }
            nowImage.sprite = bubbleInfo.buildingIncome;
            afterImage.sprite = bubbleInfo.buildingIncome;
            nowText.text = bubbleInfo.nowCount.ToString();
            afterText.text = bubbleInfo.afterCount.ToString();
            NowRow.SetActive(bubbleInfo.nowCount > 0);
            AfterRow.SetActive(bubbleInfo.afterCount > 0);
        }

        private void UpdateBubble()
        {
            if (!bubble.activeSelf || bubbleInfo == null)
            {
                return;
            }
            // Only the need row is redrawn, because its colouring depends on the current stock;
            // the other rows keep what ShowBubble set.
            NeedRow.SetActive(SetNeedLine());
        }

        private void Update()
        {
            // Runs once per ShowBubble: the flag is cleared after the flip, and HideBubble clears
            // it to skip a pending flip.
            if (!isTimeSet || Time.time < endTime)
            {
                return;
            }
            FlipBubble();
            isTimeSet = false;
        }

        private void FlipBubble()
        {

            bubbleRectTransform.position = new Vector3(bubbleInfo.position.x, bubbleInfo.position.y, -25f);
            var bubblePosition = bubbleRectTransform.anchoredPosition;
            // Half the parent size gives the distance from the centre to each edge; a 1920 by 1080
            // parent gives 960 and 540.
            var rectTransformScreenSize = bubble.transform.parent.GetComponent<RectTransform>().sizeDelta / 2;
            // If the bubble's top plus an 80-unit margin reaches the top edge, the pivot flips so
            // the bubble hangs below the point. For example, y 400 with height 100 gives 580,
            // which exceeds 540.
            if (bubblePosition.y + bubbleRectTransform.sizeDelta.y + 80 >= rectTransformScreenSize.y)
            {
                bubbleRectTransform.pivot = new Vector2(.5f, 1.17f);
            }

            // x is clamped so the whole width of the bubble stays inside the parent. In that
            // parent, a bubble 400 wide gives maxX 760, so an x of 900 becomes 760.
            var maxX = rectTransformScreenSize.x - bubbleRectTransform.sizeDelta.x / 2;
            bubblePosition.x = Mathf.Clamp(bubblePosition.x, -maxX, maxX);
            bubbleRectTransform.anchoredPosition = bubblePosition;
        }

        public void HideBubble()
        {
            // Only z changes and the bubble stays active, so UpdateBubble keeps redrawing the need
            // row.
            bubbleRectTransform.position = new Vector3(bubbleRectTransform.position.x, bubbleRectTransform.position.y, -100f);
            isTimeSet = false;
        }

        private bool SetIncomeLine()
        {
            // Income goes through the level controller's bonus step before display. The row is
            // cleared first, so slots left over from an earlier bubble stay hidden.
            var incomeRes = CLevelController.Instance.UseAllIncomeResourcesBonus(bubbleInfo.incomRes);
            ClearIncomeLine();
            if (incomeRes == null || incomeRes.Count == 0)
            {
                return false;
            }
            incomeRes = incomeRes.GetVisibleResources();
            var i = 0;
            foreach (var res in incomeRes)
            {
                SetResource(incomeTexts[i], incomeImages[i], res);
                i++;
            }
            // Returns false when no resource passes the visibility filter, which hides the whole
            // row.
            return incomeRes.Count > 0;
        }

        private bool SetNeedLine()
        {
            var needRes = bubbleInfo.needRes;
            ClearNeedLine();
            if (needRes == null || needRes.Count == 0)
            {
                return false;
            }
            needRes = needRes.GetVisibleResources();
            var i = 0;
            foreach (var res in needRes)
            {
                // A needed resource is drawn in brightColor when the level doesn't have enough of
                // it.
                SetResource(needTexts[i], needImages[i], res, !CLevelController.Instance.EnoughResource(res.Key, res.Value));
                i++;
            }
            return needRes.Count > 0;
        }

        private bool SetLackLine()
        {
            var lackRes = bubbleInfo.lackRes;
            ClearLackLine();
            if (lackRes == null || lackRes.Count == 0)
            {
                return false;
            }
            lackRes = lackRes.GetVisibleResources();
            var i = 0;
            foreach (var res in lackRes)
            {
                // Lacking resources are always drawn in brightColor.
                SetResource(lackTexts[i], lackImages[i], res, true);
                i++;
            }
            return lackRes.Count > 0;
        }

        private bool SetLeftLine()
        {
            var leftRes = bubbleInfo.resourcesLeft;
            ClearLeftLine();
            if (leftRes == null || leftRes.Count == 0)
            {
                return false;
            }
            leftRes = leftRes.GetVisibleResources();
            var i = 0;
            foreach (var res in leftRes)
            {
                SetResource(leftTexts[i], leftImages[i], res);
                i++;
            }
            return leftRes.Count > 0;
        }

        /// <summary>
        /// Fills one slot with the count as text and the sprite as its icon. redText picks
        /// brightColor; otherwise defaultColor is used.
        /// </summary>
        private void SetResource(Text text, Image image, KeyValuePair<Sprite, int> res, bool redText = false)
        {
            text.gameObject.SetActive(true);
            text.text = res.Value.ToString();
            text.color = redText ? brightColor : defaultColor;
            image.gameObject.SetActive(true);
            image.sprite = res.Key;
        }

        /// <summary>
        /// Each Clear method hides every slot in its row before the row is refilled.
        /// </summary>
        private void ClearNeedLine()
        {
            needImages.ForEach(i => i.gameObject.SetActive(false));
            needTexts.ForEach(t => t.gameObject.SetActive(false));
        }

        private void ClearIncomeLine()
        {
            incomeImages.ForEach(i => i.gameObject.SetActive(false));
            incomeTexts.ForEach(t => t.gameObject.SetActive(false));
        }

        private void ClearLackLine()
        {
            lackImages.ForEach(i => i.gameObject.SetActive(false));
            lackTexts.ForEach(t => t.gameObject.SetActive(false));
        }

        private void ClearLeftLine()
        {
            leftImages.ForEach(i => i.gameObject.SetActive(false));
            leftTexts.ForEach(t => t.gameObject.SetActive(false));
        }

        /// <summary>
        /// The sound methods play their clip through the SFX source that Start attached to this
        /// object.
        /// </summary>
        internal void NeedResourcesSound()
        {
            _soundManager.StartSound(this, audioSource, BubleNeedResourcesSound);
        }

        public void ClickSound()
        {
            _soundManager.StartSound(this, audioSource, BubleClickSound);
        }

        public void BadClickSound()
        {
            _soundManager.StartSound(this, audioSource, BubleBadClickSound);
        }
    }

    public class BubbleInfo
    {
        /// <summary>
        /// SetTimebar treats zero for both times as no timebar.
        /// </summary>
        public struct TimebarData
        {
            public float totalTime;
            public float passedTime;
        } 
        public string title;
        public Vector2 position;
        /// <summary>
        /// Seconds between ShowBubble and the FlipBubble call made from Update.
        /// </summary>
        public float deltaTime = 0.01f;

        public ResourceList needRes;
        public ResourceList incomRes;
        public ResourceList lackRes;
        public List<E_PEOPLE_TYPE> heroes;
        public Sprite bigSprite;
        public Sprite buildingIncome;
        public int nowCount;
        public int afterCount;
        public ResourceList resourcesLeft;
        public TimebarData timebarData;

        public BubbleInfo(string _title, Vector2 _position, ResourceList _needRes = null, ResourceList _incomRes = null, List<E_PEOPLE_TYPE> _hero = null, Sprite _bigSprite = null)
        {
            title = _title;
            position = _position;
            needRes = _needRes;
            incomRes = _incomRes;
            heroes = _hero;
            bigSprite = _bigSprite;
        }
        /// <summary>
        /// Leaves title null, so ShowBubble ignores this info until a title is set.
        /// </summary>
        public BubbleInfo() { }
    }
}
