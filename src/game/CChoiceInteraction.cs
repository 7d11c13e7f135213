/*
 * Shows a radial menu of buttons around a CChoiceObject, one button per ButtonsParams entry. Index
 * i of ButtonsParams, of _buttons and of the object's stages all refer to the same choice.
 * Releasing the mouse on the object opens the menu, hovering a button fills a resource panel with
 * that stage's price and income, clicking a button hands its stage to the object, and a right
 * click cancels the running interaction. Awake instantiates the interface prefab, and Start then
 * caches its panels and builds the buttons, so the menu works only after Start. One-time buttons
 * lock after use and unlock on cancel, and once no button is usable the object disables
 * interaction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using EventTrigger = UnityEngine.EventSystems.EventTrigger;
using EventTriggerType = UnityEngine.EventSystems.EventTriggerType;

namespace game
{
    /// <summary>
    /// Settings for one button; its position in the list decides which stage the button selects.
    /// </summary>
    [Serializable]
    public class ButtonParams
    {
        public Sprite sprite;
        /// <summary>
        /// When set, the button locks after it successfully starts work and unlocks if that work is
        /// cancelled.
        /// </summary>
        public bool oneTimeAction;
        /// <summary>
        /// False shows a lock and makes the button non-interactable from the start.
        /// </summary>
        public bool enabled = true;
    }

    public class CChoiceInteraction : CInteraction
    {   
        [SerializeField]
        private GameObject ChoiceInterfacePrefab;
        [SerializeField]
        public Button ChoiceInterfaceButtonPrefab;
        [SerializeField]
        private float buttonDistance = 42f;
        
        [SerializeField]
        private List<ButtonParams> ButtonsParams = new List<ButtonParams>();
        private readonly List<Button> _buttons = new List<Button>();
        private Button _lastChosenButton;
        private readonly Color _defaultColor = Color.white;
        private readonly Color _brightColor = Color.red;

        /// <summary>
        /// Half grey at nearly zero alpha, so locked buttons and their lock icon are almost
        /// invisible.
        /// </summary>
        private readonly Color _disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.01f);
        
        private CChoiceObject _choiceObject;
        private GameObject _choiceInterface;

        private Text[] _incomeTexts;
        private Image[] _incomeImages;

        private Text[] _needTexts;
        private Image[] _needImages;

        private Transform _incomeTransform;
        private Transform _needTransform;
        private Transform _resTransform;

        public void ShowChoiceInterface()
        {
            // The cast picks the string overload, which hides the income panel; the ResourceList
            // overload returns on null without hiding anything.
            SetIncome((string)null);
            SetNeed(null);

            _choiceInterface.SetActive(true);
            AlignChoiceInterface();
        }

        private void AlignChoiceInterface()
        {
            // World position of the top-right screen corner; the checks below treat the view as
            // running from minus to plus this value on each axis.
            var bounds = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
            var radius = _choiceInterface.GetComponent<CircleCollider2D>().radius
                         * _choiceInterface.transform.lossyScale.x;
            var newChoiceInterfacePosition = _choiceInterface.transform.position;
            
            // Align horizontal
            var freeSpace = bounds.x - (Math.Abs(newChoiceInterfacePosition.x) + radius);
            // Moves the menu inward by the overflow. Example: bounds.x 8, x 7 and radius 2 give
            // free space -1, so x becomes 6, or -6 when it starts at -7.
            if (freeSpace < 0)
            {
                newChoiceInterfacePosition.x += newChoiceInterfacePosition.x > 0
                    ? freeSpace
                    : -freeSpace;
            }

            // Align vertical
            freeSpace = bounds.y - (Math.Abs(newChoiceInterfacePosition.y) + radius);
            if (freeSpace < 0)
            {
                // Vertical overflow gets an extra 0.5 margin, so an overflow of 1 moves the menu
                // by 1.5.
                newChoiceInterfacePosition.y += newChoiceInterfacePosition.y > 0
                    ? freeSpace - 0.5f
                    : -freeSpace + 0.5f;
            }

            _choiceInterface.transform.position = newChoiceInterfacePosition;
        }

        public void HideChoiceInterface()
        {
            _choiceInterface.SetActive(false);
        }

        public void ButtonClick(int index)
        {
            var stage = _choiceObject.GetChoice(index);
            _choiceObject.HandleInteraction(stage);
            HideChoiceInterface();
            
            // Locking depends on the object having accepted the choice as a work target; if it
            // refused, the button stays usable.
            if (ButtonsParams[index].oneTimeAction && _choiceObject.IsWorkTarget)
            {
                _buttons[index].interactable = false;
            }
        }

        private void OnMouseOver()
        {
            if (_choiceObject.InteractionDisabled)
            {
                return;
            }

            if (Input.GetMouseButtonUp(1))
            {
                CancelInteraction();
            }
        }

        private void CancelInteraction()
        {
            // _lastChosenButton is null until a button has been clicked; then this finds nothing,
            // and only the error is logged before cancelling.
            var buttonIndex = _buttons.FindIndex(b => b == _lastChosenButton);
            if (buttonIndex != -1)
            {
                if (ButtonsParams[buttonIndex].oneTimeAction)
                {
                    _buttons[buttonIndex].interactable = true;
                }
            }
            else
            {
                Debug.LogError("Can't find lastChosenButton inside _buttons array. Smth wrong.");
            }
            
            _choiceObject.CancelInteraction();
        }

        private void OnMouseUp()
        {
            // The menu does not open while the object is disabled or already being worked on.
            if (_choiceObject.InteractionDisabled || _choiceObject.IsWorkTarget)
            {
                return;
            }

            ShowChoiceInterface();
        }

        private void Awake()
        {
            _choiceObject = gameObject.GetComponent<CChoiceObject>();

            if (_choiceObject == null)
            {
                Debug.LogError("No ChoiceObject for magickInteraction");
            }
            
            // The interface is parented to this object so it follows it; an "interface_position"
            // child, if present, sets where it appears.
            var choiceInterface = Instantiate(ChoiceInterfacePrefab, transform);
            var interfacePosition = transform.Find("interface_position");

            if (interfacePosition != null)
            {
                choiceInterface.transform.position = interfacePosition.position;
            }

            // Only the "buttons" child is shown and hidden, and the layout and alignment work on
            // it.
            _choiceInterface = choiceInterface.transform.Find("buttons").gameObject;
        }

        private void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            _resTransform = _choiceInterface.transform.Find("res");
            _incomeTransform = _resTransform.Find("incom");
            _needTransform = _resTransform.Find("need");

            // The true flag includes inactive children, since the panels may start hidden.
            _incomeTexts = _incomeTransform.GetComponentsInChildren<Text>(true);
            _incomeImages = _incomeTransform.GetComponentsInChildren<Image>(true);
            _needTexts = _needTransform.GetComponentsInChildren<Text>(true);
            _needImages = _needTransform.GetComponentsInChildren<Image>(true);

            BindOnPointerExitInterfaceEvent();
            GenerateButtons();

            _choiceObject.onObjectStageCompleted.AddListener(stage =>
            {
                // After each completed stage, if every button is locked or used, the object stops
                // accepting interaction.
                var anyActiveInteraction = !(_buttons.FindIndex(b => b.interactable) == -1);
                if (!anyActiveInteraction)
                {
                    _choiceObject.InteractionDisabled = true;
                }
            });
        }

        private void BindOnPointerExitInterfaceEvent()
        {
            // Moving the pointer out of the menu area closes it.
            var chEvent = _choiceInterface.gameObject.AddComponent<EventTrigger>();
            var ch = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
            ch.callback.AddListener(data =>
            {
                HideChoiceInterface();
            });
            chEvent.triggers.Add(ch);
        }

        private void GenerateButtons()
        {
            foreach (var buttonParams in ButtonsParams)
            {
                var button = Instantiate(ChoiceInterfaceButtonPrefab, _choiceInterface.transform);

                // Disabled entries still get a button, so the indexes stay aligned with
                // ButtonsParams and the stages.
                if (!buttonParams.enabled)
                {
                    DisableButton(button);
                }
                
                _buttons.Add(button);
            }
            
            for (var i = 0; i < _buttons.Count; i++)
            {
                var button = _buttons[i];
                // Slots are spaced evenly, offset by half a slot, going counter-clockwise from the
                // top. Example with four buttons: the angles are 45, 135, 225 and 315 degrees, and
                // button 0 sits at about (-29.7, 29.7) with the default distance of 42.
                var angle = Mathf.PI * 2f / ButtonsParams.Count * (i + 0.5f);
                button.transform.localPosition = new Vector3(
                                                     -Mathf.Sin(angle), 
                                                     Mathf.Cos(angle)) * 
                                                     buttonDistance;
                // The first child of the button prefab holds the choice icon.
                button.transform.GetChild(0).GetComponent<Image>().sprite =
                    ButtonsParams[i].sprite;
                
                // A copy of i for the closures; otherwise all of them would share the loop
                // variable's last value.
                var j = i;
                button.onClick.AddListener(() =>
                {
                    // The clicked button is remembered so CancelInteraction can unlock it.
                    _lastChosenButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
                    ButtonClick(j);
                });

                var chEventMouseIn = button.gameObject.AddComponent<EventTrigger>();
                var chMouseIn = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };

                chMouseIn.callback.AddListener(data =>
                {
                    OnMouseInButton(j);
                });
                chEventMouseIn.triggers.Add(chMouseIn);

                var chMouseOut = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
                chMouseOut.callback.AddListener(data =>
                {
                    _resTransform.gameObject.SetActive(false);
                });
                // The exit entry goes on the same trigger as the enter entry and hides the
                // resource panel.
                chEventMouseIn.triggers.Add(chMouseOut);
            }
        }

        private void DisableButton(Button button)
        {
            var lockTransform = button.transform.Find("lock");

            lockTransform.gameObject.SetActive(true);
            lockTransform.GetComponent<Image>().color = _disabledColor;
            
            var colors = button.colors;
            colors.disabledColor = _disabledColor;
            button.colors = colors;
            
            button.interactable = false;
        }

        private void OnMouseInButton(int index)
        {
            // Locked or used buttons show no details.
            if (!_buttons[index].interactable)
            {
                return;
            }
            
            var stage = _choiceObject.GetChoice(index);
            _resTransform.gameObject.SetActive(true);
            SetNeed(stage.Price.Resources);
            // A stage with no resource income shows its name, looked up as text, instead.
            if (stage.Incom.Resources.IsEmpty())
            {
                SetIncome(stage.StageName);
            }
            else
            {
                SetIncome(stage.Incom.Resources);
            }
        }

        private void SetIncome(string text)
        {
            if (text == null)
            {
                _incomeTransform.gameObject.SetActive(false);
                return;
            }

            _incomeTransform.gameObject.SetActive(true);
            // Clears every slot first; images and texts are paired by index and assumed equal in
            // number.
            for (int i = 0; i < _incomeTexts.Length; i++)
            {
                _incomeImages[i].gameObject.SetActive(false);
                _incomeTexts[i].text = string.Empty;
            }

            // The text shown is the one found for the key, placed in the first slot.
            _incomeTexts[0].text = GameController.Instance.GetTextReplaceController().GetTextByKey(text);
        }

        private void SetIncome(ResourceList res)
        {
            if (res == null)
            {
                return;
            }

            _incomeTransform.gameObject.SetActive(true);

            int i = 0;
            // Fills slots in the list's enumeration order; the panel needs at least as many slots
            // as resources listed.
            foreach (var pair in res)
            {
                _incomeImages[i].gameObject.SetActive(true);
                _incomeImages[i].sprite = pair.Key;
                _incomeTexts[i].text = pair.Value.ToString();
                ++i;
            }

            // Slots after the last resource are hidden and cleared so earlier contents don't
            // linger.
            for (; i < _incomeTexts.Length; i++)
            {
                _incomeImages[i].gameObject.SetActive(false);
                _incomeTexts[i].text = string.Empty;
            }
        }

        private void SetNeed(ResourceList res)
        {
            if (res == null)
            {
                _needTransform.gameObject.SetActive(false);
                return;
            }
            
            _needTransform.gameObject.SetActive(true);

            int i = 0;
            foreach (var pair in res)
            {
                _needImages[i].gameObject.SetActive(true);
                _needImages[i].sprite = pair.Key;
                _needTexts[i].text = pair.Value.ToString();
                // Amounts for which CLevelController.EnoughResource is false are coloured red, the
                // others white.
                _needTexts[i].color =
                    CLevelController.Instance.EnoughResource(pair.Key, pair.Value)
                        ? _defaultColor
                        : _brightColor;
                ++i;
            }

            for (; i < _needTexts.Length; i++)
            {
                _needImages[i].gameObject.SetActive(false);
                _needTexts[i].text = string.Empty;
            }
        }
    }
}
