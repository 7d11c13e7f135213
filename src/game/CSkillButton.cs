/*
 * Drives one button on the skill bar: the controller configures it once through SetParametrs, then
 * calls ControllerUpdate every frame with the stored time. A click hides the tooltip and hands the
 * skill name and cost to the controller's callback. It then runs StartSkill, which drains the
 * overlay fill over the skill's duration, and plays the press sound. Hovering brightens the icon
 * and shows a localized tooltip bubble.
 */
using game;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CSkillButton : MonoBehaviour
    {
        public AudioClip skill_press_clip;
        public AudioClip skill_stop_clip;
        public AudioClip skill_ready_clip;

        public float workTime;
        Image skillImage, active;
        Button button;
        Color dimColor;
        bool isWork;
        AudioSource audioSource;

        int needTime;
        Sprite activeSkill;
        Sprite inactiveSkill;

        CSoundManager _soundManager;

        void Awake()
        {
            _soundManager = GameController.Instance.GetSoundManager();
            audioSource = GameController.Instance.GetSoundManager().AttachSfxAudioSource(gameObject);
            button = GetComponent<Button>();
            skillImage = GetComponent<Image>();
            active = transform.GetChild(0).GetComponent<Image>();
            // The image's starting color is kept as the dim state that SetSkillBrightness(false)
            // restores.
            dimColor = skillImage.color;
        }
        public void SetParametrs(Sprite _activeSkill, Sprite _inactiveSkill, SkillDelegate _delegate, string f_name, int _needTime, float _workTime)
        {
            workTime = _workTime;
            needTime = _needTime;
            activeSkill = _activeSkill;
            inactiveSkill = _inactiveSkill;

            // Listeners run in the order they were added, so the bubble is hidden before the skill
            // callback fires and before the countdown starts.
            button.onClick.AddListener(OnMouseExit);
            button.onClick.AddListener(delegate { _delegate(f_name, _needTime); });
            // The lambda reads the workTime field at click time, so a later change to that field
            // affects the next use.
            button.onClick.AddListener(delegate { StartCoroutine(StartSkill(workTime)); });
            button.onClick.AddListener(delegate { _soundManager.StartSound(this, audioSource, skill_press_clip); });

            // The button starts disabled until ControllerUpdate sees enough stored time.
            button.interactable = false;
            SetSkillBrightness(false);
            skillImage.sprite = inactiveSkill;
            active.sprite = activeSkill;
            skillImage.SetNativeSize();
        }

        IEnumerator StartSkill(float workTime)
        {
            // A non-positive duration skips the countdown, so the button is not locked and isWork
            // stays false.
            if (workTime <= 0)
                yield break;

            button.interactable = false;
            isWork = true;

            GameObject fx = active.transform.GetChild(0).gameObject;
            fx.SetActive(true);
            float curentTime = workTime;
            while (curentTime > 0.0f)
            {
                // The fill goes from 1 down toward 0; with workTime 4, after 1 second it is 0.75.
                active.fillAmount = curentTime / workTime;
                yield return null;
                curentTime -= Time.deltaTime;
            }
            isWork = false;
            fx.SetActive(false);
            active.fillAmount = 1;
        }

        public void ControllerUpdate(float curentTime)
        {
            // The button is enabled only when stored time reaches the cost and no countdown is
            // running; the active overlay also stays visible during the countdown.
            button.interactable = curentTime >= needTime && !isWork;
            active.gameObject.SetActive(button.interactable || isWork);
        }

        void OnMouseEnter()
        {
            SetSkillBrightness(true);
            // The tooltip key is the sprite name up to its last underscore, so "a_b_c" gives
            // "a_b".
            string key = skillImage.sprite.name.Remove(skillImage.sprite.name.LastIndexOf('_'));
            var text = GameController.Instance.GetTextReplaceController().GetTextByKey(key);
            var bi = new BubbleInfo(text, (Vector2)(transform.position + new Vector3(0f, 0.5f)))
            {
                deltaTime = 0.01f
            };
            CLevelController.Instance.Bubble.ShowBubble(bi);
        }

        void OnMouseExit()
        {
            CLevelController.Instance.Bubble.HideBubble();
            SetSkillBrightness(false);
        }

        void SetSkillBrightness(bool isBright)
        {
            skillImage.color = isBright ? Color.white : dimColor;
        }
    }
}
