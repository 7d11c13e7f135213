// Stand-in for the Unity engine: UI components (UnityEngine.UI) that keep their state and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        private string _text = "";

        public virtual string text { get => _text; set => _text = value ?? ""; }
    }

    public class Image : Graphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Math.Clamp(value, 0f, 1f); }

        public virtual void SetNativeSize()
        {
        }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color disabledColor { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        private Image _image;

        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; }
        // The editor fills the target graphic with the object's own Image; unset, this does the same.
        public Image image { get => _image != null ? _image : GetComponent<Image>(); set => _image = value; }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        private bool _isOn;

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value || !value && group && !Array.Exists(FindObjectsOfType<Toggle>(), o => o != this && o.group == group && o.isOn))
                    return;
                _isOn = value;
                if (value && group)
                    foreach (var other in FindObjectsOfType<Toggle>())
                        if (other != this && other.group == group)
                            other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    // The toggles whose group is this one are exclusive: turning one on turns the others off, and the
    // last one on stays on, as the engine's group does by default (switching off is not allowed).
    public class ToggleGroup : UIBehaviour
    {
    }

    // A click opens the list: a "Dropdown List" child with a Toggle "Item i: option" per option (the
    // chosen one on); clicking an item chooses it and closes the list.
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private List<string> _options = new List<string>();
        private int _value;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => _value;
            set
            {
                if (value == _value || _options.Count == 0)
                    return;
                _value = Math.Clamp(value, 0, _options.Count - 1);
                onValueChanged.Invoke(_value);
            }
        }

        public void AddOptions(List<string> options) => _options.AddRange(options);

        public void OnPointerClick(PointerEventData eventData)
        {
            if (transform.Find("Dropdown List") != null)
                return;
            var list = new GameObject("Dropdown List", typeof(RectTransform));
            list.transform.SetParent(transform, false);
            for (var i = 0; i < _options.Count; i++)
            {
                var index = i;
                var item = new GameObject("Item " + i + ": " + _options[i], typeof(RectTransform));
                item.transform.SetParent(list.transform, false);
                var toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == _value;
                toggle.onValueChanged.AddListener(_ =>
                {
                    value = index;
                    Destroy(list);
                });
            }
        }
    }

    public class Scrollbar : Selectable
    {
        private float _value;

        public float value { get => _value; set => _value = Math.Clamp(value, 0f, 1f); }
    }

    public class ScrollRect : UIBehaviour
    {
        public Vector2 velocity { get; set; }
        public float decelerationRate { get; set; } = 0.135f;

        // Left alone, the velocity dies down (inertia), as the engine's does.
        private void LateUpdate()
        {
            velocity *= Mathf.Pow(decelerationRate, Time.unscaledDeltaTime);
            if (velocity.magnitude < 1f)
                velocity = Vector2.zero;
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
    }
}
