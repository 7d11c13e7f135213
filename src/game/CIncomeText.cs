/*
 * Coroutine that shows a "+count" label with a resource icon at a world position. It scales the
 * label up over about a third of a second, moves it up one unit over about a second, then destroys
 * it. Queued labels share the static _lastTime, so they appear at least half a second apart.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CIncomeText : MonoBehaviour
	{
		private static float _lastTime = 0f;

		public IEnumerator Show(int count, Sprite resSprite, Vector2 pos, bool isQueue)
		{
			if (isQueue)
			{
				// If the last queued label is scheduled 0.3 s from now, this one waits 0.3 s, and
				// the shared slot moves 0.5 s later for the next label.
				var waitTime = _lastTime - Time.time;
				if (waitTime > 0)
				{
					_lastTime += 0.5f;
					yield return new WaitForSeconds(waitTime);
				}
				else
				{
					_lastTime = Time.time + 0.5f;
				}
			}

			gameObject.SetActive(true);
			gameObject.GetComponent<Text>().text = ("+" + count);
			transform.Find("icon").GetComponent<Image>().sprite = resSprite;

			var startPos = (Vector3)pos;
			// Local position is reset first, then the world position is set while the current z is
			// kept.
			transform.localPosition = Vector3.zero;
			startPos.z = transform.position.z;
			transform.position = startPos;

			for (var scale = 0f; scale <= 1f; scale += 3.0f * Time.deltaTime)
			{
				transform.localScale = new Vector3(scale, scale, 1f);
				yield return null;
			}

			var endPosition = startPos + new Vector3(0, 1f);

			for (var t = 0f; t <= 1f; t += Time.deltaTime)
			{
				transform.position = Vector3.Lerp(startPos, endPosition, t);
				yield return null;
			}

			Destroy(gameObject);
		}
	}
}
