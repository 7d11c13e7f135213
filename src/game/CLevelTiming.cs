/*
 * Counts down the time for each medal of the level, starting with three. The limits come from the
 * level config, and the fill of the current medal image shrinks as time passes. When time runs
 * out, the medal is lost with a sound and an animation, and the countdown restarts for the next
 * medal until none are left. On easy difficulty, or after StopTimer, only the total game time
 * keeps counting. ChangeCurrentTimer shifts the countdown, and a negative shift also plays a
 * ten-second freeze effect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CLevelTiming : MonoBehaviour
	{
		public Image[] medalImages;
		public Image freezeImage;
		public Animator snowParticle;
		public Animator[] medalAnimator;
		public AudioClip Timeout;

		public static CLevelTiming Instance { get; private set; }

		public float GameMainTimer { get; private set; }

		public float ExternalChangedTime { get; private set; }

		public int Medal { get; private set; }

		private AudioSource _audioSource;

		private CLevelConfig _levelConfig;

		/// <summary>
		/// Indexed by Medal-1, so _timers[2] is the first countdown and _timers[0] is the last.
		/// </summary>
		private float[] _timers = new float[3];
		private float gameCurrentTimer;

		private bool _isRelaxMode;
		

		private void OnEnable()
		{
			Instance = this;
			Medal = 3;
			_audioSource = GameController.Instance.GetSoundManager().AttachSfxAudioSource(gameObject);
		}
		// Use this for initialization
		private void Start()
		{
			ExternalChangedTime = 0;
			_levelConfig = CLevelConfig.Instance;
			// Replaces the default array, so LevelTimings needs at least three entries.
			_timers = _levelConfig.LevelTimings;

			// On easy difficulty the frame and every child image are hidden and the countdown
			// never runs.
			_isRelaxMode = GameController.Instance.GetProfileManager().CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY;
			if (_isRelaxMode)
			{
				transform.parent.gameObject.GetComponent<Image>().enabled = false;
				foreach (var image in GetComponentsInChildren<Image>())
				{
					image.enabled = false;
				}
			}
		}

		public void StopTimer()
		{
			_isRelaxMode = true;
		}

		// Update is called once per frame
		private void Update()
		{
			GameMainTimer += Time.deltaTime;

			if (_isRelaxMode)
				return;

			gameCurrentTimer += Time.deltaTime;

			var index = Medal - 1;
			// Once Medal reaches 0 there is nothing left to count down.
			if (index < 0)
				return;

			var timer = _timers[index];
			// With a 60 s limit and 15 s used, fill is 0.75.
			var fill = (timer - gameCurrentTimer) / timer;

			// Fill only goes down, so time added back with a negative delta does not refill the
			// image.
			if (medalImages[index].fillAmount > fill)
				medalImages[index].fillAmount = fill;

			if (fill > 0)
				return;

			GameController.Instance.GetSoundManager().StartSound(this, _audioSource, Timeout, 0);

			medalImages[index].gameObject.SetActive(false);

			if (medalAnimator[index])
			{
				medalAnimator[index].enabled = true;
			}

			Medal--;

			// Restarts the count for the next medal.
			gameCurrentTimer = 0;
		}

		public void ChangeCurrentTimer(float delta)
		{
			gameCurrentTimer += delta;
			ExternalChangedTime += delta;
			// A negative delta moves the countdown back, giving more time, and starts the freeze
			// overlay.
			if (delta < 0f)
			{
				StartCoroutine(SetFreezePause(10f));
			}
		}

		public IEnumerator SetFreezePause(float delta)
		{
			var color = freezeImage.color;
			snowParticle.SetBool("isWorking", true);
			// Fades in over about one second and holds for delta-2 seconds, then fades out over
			// about one second, so the effect lasts about delta seconds in scaled time.
			for (var f = 0f; f <= 1f; f += Time.deltaTime)
			{
				color.a = f;
				freezeImage.color = color;
				yield return null;
			}
			yield return new WaitForSeconds(delta - 2f);
			snowParticle.SetBool("isWorking", false);
			for (var f = 1f; f >= 0f; f -= Time.deltaTime)
			{
				color.a = f;
				freezeImage.color = color;
				yield return null;
			}
		}
	}
}
