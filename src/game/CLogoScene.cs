/*
 * Plays splash logos listed in Logos/Logos.xml under streaming assets and then moves to the main
 * menu. Each Logo element gives, by attribute position, an image path, a display time in
 * milliseconds and a skippable flag. Each logo fades in and out over timeToHide seconds, and a
 * skippable logo can be ended with any key. A finished logo's sprite is destroyed. After the last
 * logo, the scene change is retried every frame until the screen resolution check has finished.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CLogoScene : MonoBehaviour
	{
		public Image mainImage;
		public float timeToHide = 1.0f;

		private readonly List<Sprite> _sprites = new List<Sprite>();
		private int _currentIndex = -1;

		private readonly List<int> _times = new List<int>();
		private readonly List<bool> _skippables = new List<bool>();

		private float _middleTime;
		private float _currentTime;


		private bool _currentSkippable;
		private readonly Color _fadeColor = new Color(1, 1, 1, 0f);

		//cached components
		private CScreenResolutionController _resolutionController;


		// Use this for initialization
		private void Start()
		{
			_resolutionController = GameController.Instance.GetScreenResolutionController();

			var fileName = string.Format("{0}/Logos/Logos.xml", Application.streamingAssetsPath);
			if (File.Exists(fileName))
			{
				string text;
				using (var sr = new StreamReader(fileName))
				{
					text = sr.ReadToEnd();
				}
				var xd = new XmlDocument();
				// With no resolver, references to external resources in the XML are not loaded.
				xd.XmlResolver = null;
				Debug.Log(text);
				xd.LoadXml(text);
				if (xd.DocumentElement != null && xd.DocumentElement.Name == "Logos")
				{
					foreach (XmlNode node in xd.DocumentElement)
					{
						// Attributes are read by position, not by name, so their order in the XML
						// matters.
						if (node.Name != "Logo" || node.Attributes == null || node.Attributes.Count < 3)
							continue;
						var path = string.Format("{0}/{1}", Application.streamingAssetsPath, node.Attributes[0].Value);
						if (!File.Exists(path))
							continue;

						_sprites.Add(CommonIncludes.LoadNewSprite(path, 100f, false));
						_times.Add(int.Parse(node.Attributes[1].Value));
						// Any value starting with a lowercase 't', such as "true", makes the logo
						// skippable.
						_skippables.Add(node.Attributes[2].Value[0] == 't');
					}
				}
			}

			NextLogo();
			// The extra half second keeps the computed alpha below zero at first, which delays the
			// first fade-in; with no logos the scene change follows at once.
			_currentTime += 0.5f;
		}

		private void NextLogo()
		{
			if (_currentIndex >= 0 && _currentIndex < _sprites.Count)
			{
				// Frees the sprite of the logo that just finished, since each is loaded from file.
				Destroy(_sprites[_currentIndex]);
			}

			_currentIndex++;
			if (_currentIndex >= _sprites.Count)
				return;
			StartLogo(_currentIndex);
		}

		private void StartLogo(int index)
		{
			mainImage.color = _fadeColor;
			mainImage.sprite = _sprites[index];
			_currentSkippable = _skippables[index];
			// A 2000 ms logo with timeToHide 1 lasts 4 s, with its midpoint at 2 s.
			_currentTime = _times[index] / 1000f + 2 * timeToHide;
			_middleTime = _currentTime / 2f;
		}

		// Update is called once per frame
		private void Update()
		{
			if (Input.anyKeyDown && _currentSkippable)
			{
				NextLogo();
			}
			_currentTime -= Time.deltaTime;

			var color = _fadeColor;
			// In the first half, alpha rises from 0 and reaches 1 after timeToHide seconds; in the
			// second half it falls, going below 1 in the last timeToHide seconds.
			color.a = (_currentTime > _middleTime ? (_middleTime * 2 - _currentTime) : _currentTime) / timeToHide;
			mainImage.color = color;

			if (_currentTime < 0)
			{
				NextLogo();
			}

			// Stays true after the last logo, so MoveToNextScene is called every frame until it
			// succeeds.
			if (_currentIndex >= _sprites.Count)
			{
				MoveToNextScene();
			}
		}

		private void MoveToNextScene()
		{
			if (_resolutionController.IsCheckWindowHeightCoroutineFinished)
			{
				GameController.Instance.GetSceneManager().MoveToScene("MainMenuScene", false);
			}
		}
	}
}
