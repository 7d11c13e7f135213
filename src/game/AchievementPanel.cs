/*
 * Shows a pop-up for each award that the awards controller reports, one at a time. Awake
 * subscribes to OnAwardReceived. Each event queues the award and, if no display is running, starts
 * the Show coroutine, which empties the queue. The running flag is the only thing that stops two
 * coroutines from animating the same RectTransform at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class AchievementPanel : MonoBehaviour
    {
        /// <summary>
        /// Awards waiting to be shown; any that arrive during a display are appended and shown in
        /// arrival order.
        /// </summary>
        private readonly Queue<Achievement> _receivedAchievements = new Queue<Achievement>();
        public Image AwardImage;
        public Text AwardName;

        private CAwardsController _awardsController;

        private TextReplaceController _textReplaceController;

        private bool _isShowCoroutineRunning;

        private RectTransform _rectTransform;

        private const float ShowTime = 5f;

        private void Awake()
        {
            _textReplaceController = GameController.Instance.GetTextReplaceController();
            _awardsController = GameController.Instance.GetAwardsController();
            _awardsController.OnAwardReceived.AddListener(OnAwardReceived);
            _rectTransform = GetComponent<RectTransform>();
        }

        private void OnAwardReceived(Achievement ach)
        {
            _receivedAchievements.Enqueue(ach);
            if (!_isShowCoroutineRunning)
            {
                StartCoroutine(Show());
            }
        }

        private IEnumerator Show()
        {
            _isShowCoroutineRunning = true;
            while (_receivedAchievements.Count > 0)
            {
                var ach = _receivedAchievements.Dequeue();
                var initialPos = _rectTransform.anchoredPosition;
                var targetPos = _rectTransform.anchoredPosition;
                // The target y is the panel height plus 16, so a height of 100 gives 116. The step
                // below then moves up to 116 units per second, so the one-second loop reaches the
                // target from y 0.
                targetPos.y = _rectTransform.rect.height + 16;
                AwardImage.sprite = ach.Image;
                AwardName.text = _textReplaceController.GetText(string.Format("%{0}%", ach.NameKey));
                float moveTime = 0f;
                while (moveTime < 1f)
                {
                    _rectTransform.anchoredPosition = Vector3.MoveTowards(_rectTransform.anchoredPosition, targetPos, targetPos.y * Time.deltaTime);
                    moveTime += Time.deltaTime;
                    yield return null;
                }
                // Holds the award for ShowTime seconds, snaps the panel back, then pauses half a
                // second before the next queued award.
                yield return new WaitForSeconds(ShowTime);
                _rectTransform.anchoredPosition = initialPos;
                yield return new WaitForSeconds(.5f);
            }

            _isShowCoroutineRunning = false;
        }
    }
}
