/*
 * Represents one tile of a mahjong-style board, keeping lists of the tiles beside it horizontally,
 * vertically and on higher layers. It counts as free only when nothing lies above it and it has at
 * most one horizontal and one vertical neighbour. Every neighbour link also subscribes this tile
 * to the neighbour's completion callback, so a completed tile removes itself from the lists of
 * each tile that linked it. Clicks on free tiles go to the controller, which selects, completes or
 * retypes tiles, while blocked tiles pulse red. The type is the number in the sprite name, and
 * completion plays a fly-away animation before the object is deactivated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using game;
using UnityEngine;

namespace Majong {
    public class MajongChip : MonoBehaviour {
        public SpriteRenderer ChipImage;

        public SpriteRenderer SelectionImage;

        private Vector3 defaultScale;

        private Action<MajongChip> notifications;
        private Collider2D _collider;
        private Coroutine selectedCoroutine;

        private bool isCompleted;
        public bool IsCompleted {
            get { return isCompleted; }
        }

        public bool IsActive {
            // Example: a tile with one left neighbour and one below, and nothing above, is free;
            // adding a right neighbour makes two horizontal entries and blocks it.
            get { return aboveNear.Count == 0 && horizontalNear.Count <= 1 && verticalNear.Count <= 1; }
        }

        public MajongController Controller { get; set; }

        public int Layer { get; set; }
        private Sprite _currentSprite;

        public int Type { get; private set; }

        public Action<MajongChip> Notification {
            // The setter only adds handlers; each AddNearChip call adds one handler and one list
            // entry, so each invoke removes exactly one entry.
            set { notifications += value; }
        }

        private readonly List<MajongChip> horizontalNear = new List<MajongChip>();
        private readonly List<MajongChip> verticalNear = new List<MajongChip>();
        private readonly List<MajongChip> aboveNear = new List<MajongChip>();

        private static Color enableColor = CommonIncludes.ConvertColor(255, 255, 255, 255);
        private static Color disableColor = CommonIncludes.ConvertColor(255, 255, 255, 0);
        private static Color dangerColor = CommonIncludes.ConvertColor(255, 75, 75, 255);
        private static Color darkColor = CommonIncludes.ConvertColor(170, 170, 130, 255);

        private void Start() {
            _collider = GetComponent<Collider2D>();
            // At most ten overlapping colliders are read; any further ones are not seen.
            var objects = new Collider2D[10];
            int objects_count = _collider.OverlapCollider(new ContactFilter2D(), objects);

            for (int i = 0; i < objects_count; i++) {
                var chip = objects[i].GetComponent<MajongChip>();
                // Only overlapping tiles on a higher layer count as above; same or lower layer
                // overlaps are ignored, so Layer must already be set when this runs.
                if (chip != null && chip.Layer > Layer) {
                    AddNearChip(chip, SIDE.ABOVE);
                }
            }

            ChipImage = GetComponent<SpriteRenderer>();
            // Example: sprite "chip_12" gives Type 12; anything but digits left after removing
            // "chip_" makes Convert.ToInt32 throw.
            Type = Convert.ToInt32(ChipImage.sprite.name.Replace("chip_", string.Empty));
            _currentSprite = ChipImage.sprite;
            defaultScale = transform.localScale;
        }

        public void AddNearChip(MajongChip chip, SIDE side) {
            switch (side) {
            case SIDE.TOP:
            case SIDE.BOTTOM:
                verticalNear.Add(chip);
                break;
            case SIDE.LEFT:
            case SIDE.RIGHT:
                horizontalNear.Add(chip);
                break;
            case SIDE.ABOVE:
                aboveNear.Add(chip);
                break;
            }
            chip.Notification = NotificateMe;
        }

        public void OnMouseUp() {
            // Completed tiles and a paused game ignore clicks.
            if (isCompleted || Controller.Pause) {
                return;
            }
            if (IsActive) {
                Controller.ClickOnChip(this);
            }
            else if (SelectionImage) {
                if (selectedCoroutine != null) {
                    StopCoroutine(selectedCoroutine);
                }
                // For a blocked tile, any running highlight is stopped and the selection image
                // pulses red over 0.2 s.
                selectedCoroutine = StartCoroutine(CommonIncludes.UniversalPingPongLerp(0f, 1f, 0.2f, true, (a) => { SelectionImage.color = new Color(dangerColor.r, dangerColor.g, dangerColor.b, a); }));
            }
        }

        public void SetSelected(bool b) {
            if (SelectionImage) {
                // Alpha is cleared first, so false hides the highlight and true fades it in from
                // zero over 0.05 s.
                SelectionImage.color = disableColor;
                if (b) {
                    if (selectedCoroutine != null) {
                        StopCoroutine(selectedCoroutine);
                    }
                    selectedCoroutine = StartCoroutine(CommonIncludes.UniversalTimeLerp(0f, 1f, 0.05f, (a) => { SelectionImage.color = new Color(enableColor.r, enableColor.g, enableColor.b, a); }));
                }
            }
        }

        public void SetCompleted() {
            if (notifications != null) {
                // Neighbours are told first, so their IsActive already reflects this tile's
                // removal when the controller checks for remaining moves.
                notifications.Invoke(this);
            }
            else {
                Debug.Log(string.Format("notification is null for {0}", gameObject.name));
            }
            StartCoroutine(CompleteAnim());
            // With the collider off no further clicks arrive, and isCompleted keeps the tile out
            // of the controller's searches.
            _collider.enabled = false;
            isCompleted = true;
        }

        private IEnumerator CompleteAnim() {
            float flyTime = 1.5f;
            float currentFlyTimer = 0f;
            var fromPos = transform.position;
            // Target is 8 units lower and 10 less on z.
            var toPos = transform.position - new Vector3(0, 8f, 10);
            if (SelectionImage) {
                SelectionImage.gameObject.SetActive(false);
            }
            var fromRot = transform.rotation;
            // Integer Range excludes the upper bound, so the final spin is 200 to 299 degrees.
            var toRot = Quaternion.Euler(0, 0, UnityEngine.Random.Range(200, 300));
            // Fading starts at 70% of the flight: with 1.5 s it runs from 1.05 s to 1.5 s, and at
            // 1.275 s the colour is halfway to transparent.
            float invisibleOffset = flyTime * 0.7f;
            while (currentFlyTimer < flyTime) {
                currentFlyTimer += Time.deltaTime;
                transform.rotation = Quaternion.Lerp(fromRot, toRot, currentFlyTimer / flyTime);
                transform.position = Vector3.Lerp(fromPos, toPos, currentFlyTimer / flyTime);
                if (currentFlyTimer >= invisibleOffset) {
                    ChipImage.color = Color.Lerp(enableColor, disableColor, (currentFlyTimer - invisibleOffset) / (flyTime - invisibleOffset));
                }
                yield return new WaitForEndOfFrame();
            }
            gameObject.SetActive(false);
        }

        private void NotificateMe(MajongChip sender) {
            // Removes sender from the first list holding it, one entry per notification.
            bool b = horizontalNear.Remove(sender);
            if (!b)
                b = verticalNear.Remove(sender);
            if (!b)
                aboveNear.Remove(sender);
        }

        public void UpdateLayerColor(int currentLayer) {
            if (!isCompleted) {
                // Completed tiles keep the colour of their fade.
                ChipImage.color = currentLayer == Layer ? enableColor : darkColor;
            }
        }

        public void ChangeTypeS(Sprite new_sprite) {
            // Type and _currentSprite change immediately, so later type comparisons in the same
            // shuffle see the new value, while the visible sprite changes halfway through d.
            Type = Convert.ToInt32(new_sprite.name.Replace("chip_", string.Empty));
            float d = UnityEngine.Random.Range(0.15f, 0.35f);
            // This stops every coroutine on the tile, including a selection fade or red pulse.
            StopAllCoroutines();
            _currentSprite = new_sprite;
            StartCoroutine(CommonIncludes.DoAfterSeconds(d / 2f, () => { ChipImage.sprite = new_sprite; }));
            StartCoroutine(CommonIncludes.UniversalPingPongLerp(defaultScale.x, 0f, d, true, (s) => { transform.localScale = new Vector3(s, s, 1f); }));
        }

        public Sprite GetTypeS() {
            return _currentSprite;
        }
    }
}
