/*
 * Replaces this object's Image sprite with Logos/logo.png from streaming assets when the file
 * exists, and shows it at half its native size.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CLogoChange : MonoBehaviour
	{
		private void Start()
		{
			LoadLogoSprite();
		}

		private void LoadLogoSprite()
		{
			var path = string.Format("{0}/Logos/logo.png", Application.streamingAssetsPath);
			if (!File.Exists(path))
				return;

			var img = GetComponent<Image>();
			img.sprite = CommonIncludes.LoadNewSprite(path, 100f, false);
			img.SetNativeSize();
			img.rectTransform.sizeDelta /= 2;
		}
	}
}
