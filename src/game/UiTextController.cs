using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// Shows a translated text at a world position; it rises one unit over _showTime seconds and
    /// is then destroyed.
    /// </summary>
    public class UiTextController : MonoBehaviour
    {
        [SerializeField] private Text _textPrefab;
        [SerializeField] private float _showTime = 2f;

        public void ShowUiText(string key, Vector3 pos)
        {
            var text = Instantiate(_textPrefab, transform);
            text.text = GameController.Instance.GetTextReplaceController().GetTextByKey(key);
            StartCoroutine(Float(text, pos));
        }

        private IEnumerator Float(Text text, Vector3 pos)
        {
            pos.z = text.transform.position.z;
            var endPos = pos + Vector3.up;
            for (var t = 0f; t < 1f && text != null; t += Time.deltaTime / _showTime)
            {
                text.transform.position = Vector3.Lerp(pos, endPos, t);
                yield return null;
            }

            if (text != null)
                Destroy(text.gameObject);
        }
    }
}
