/*
 * Shows the inventory strip: one slot per panel child, each with an icon, a count and a flash
 * effect. The static ChangeInventoryObject lets other code add or remove items by sprite. It
 * updates the slot already showing that sprite, or else claims the first empty slot. A slot whose
 * count drops to zero hides itself and clears its icon, which frees it again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CUIinventory : MonoBehaviour
    {
        public GameObject inventory_panel;

        private static CUIinventory Instance;
        private CInventoryUIObject[] _inventoryUiList;

        private void OnEnable()
        {
            // The most recently enabled instance becomes the static target; calls made before any
            // OnEnable are ignored.
            Instance = this;
            // The slots are built once, so the items shown survive the strip being hidden.
            if (_inventoryUiList != null)
                return;

            _inventoryUiList = new CInventoryUIObject[inventory_panel.transform.childCount - 2]; //"- 2" since there is background and positions game objects
            for (int i = 0; i < _inventoryUiList.Length; i++)
                _inventoryUiList[i] = new CInventoryUIObject(inventory_panel.transform.GetChild(i).gameObject);
        }

        public static void ChangeInventoryObject(Sprite sprite, int count)
        {
            if (Instance == null || sprite == null)
                return;

            // зелчение существующей
            for (int i = 0; i < Instance._inventoryUiList.Length; i++)
            {
                // Sprites are compared as objects, so only the same Sprite object matches an
                // existing slot.
                CInventoryUIObject go = Instance._inventoryUiList[i];
                if (go.GetIconSprite() != sprite)
                    continue;
                go.ChangeCount(count);
                return;
            }
            // новая иконка
            for (int i = 0; i < Instance._inventoryUiList.Length; i++)
            {
                CInventoryUIObject go = Instance._inventoryUiList[i];
                // If no slot matches and none is empty, the change is dropped.
                if (go.GetIconSprite() == null)
                {
                    go.SetIconSprite(sprite);
                    // A negative count for a new sprite clears the slot again straight away.
                    go.ChangeCount(count);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Wraps one slot's child objects; the slot counts as empty while its icon sprite is null.
    /// </summary>
    internal class CInventoryUIObject
    {
        GameObject _baseImage;
        Text _countText;
        ParticleSystem _flash;
        Image _iconImage;
        int _count;
        Tooltip _tooltip;

        public CInventoryUIObject(GameObject baseImage)
        {
            _baseImage = baseImage;
            var imgs = _baseImage.GetComponentsInChildren<Image>();
            // The second Image found is the icon.
            _iconImage = imgs[1];
            _countText = _baseImage.GetComponentInChildren<Text>();
            _flash = _baseImage.GetComponentInChildren<ParticleSystem>();
            SetIconSprite(null);
            _baseImage.SetActive(false);
            _tooltip = baseImage.GetComponent<Tooltip>();
        }

        public void ChangeCount(int add)
        {
            _count += add;

            // Counts never go below zero; reaching zero hides the slot and clears the icon so that
            // ChangeInventoryObject can reuse it.
            if (_count <= 0)
            {
                _count = 0;
                _baseImage.SetActive(false);
                SetIconSprite(null);
                return;
            }

            _countText.text = _count.ToString();
            // Only increases show the slot; a decrease that leaves items updates the text but
            // keeps visibility as it was.
            if(add > 0)
                _baseImage.SetActive(true);
            // Stopping first restarts the flash on every change, even if it is still playing.
            _flash.Stop();
            _flash.Play();
        }

        public Sprite GetIconSprite()
        {
            return _iconImage.sprite;
        }

        public void SetIconSprite(Sprite sprite)
        {
            _iconImage.sprite = sprite;
            if (_tooltip != null && sprite != null)
            {
                string spriteName = sprite.name;
                // The tooltip title is the localized text keyed by the sprite name; clearing the
                // sprite keeps the old title.
                _tooltip.TooltipTitle = GameController.Instance.GetTextReplaceController().GetText(spriteName);
            }
        }

        public Vector2 GetPosition()
        {
            // The world position is returned as a Vector2, so z is dropped.
            return _baseImage.transform.position;
        }
    }
}
