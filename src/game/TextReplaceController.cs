using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// The game's texts by key, read from the strings file of the build language in StreamingAssets
    /// (&lt;strings&gt;&lt;string key="..."&gt;text&lt;/string&gt;...&lt;/strings&gt;).
    /// </summary>
    public class TextReplaceController
    {
        private static readonly Regex TemplateKey = new Regex("%([^%]+)%");

        // Keys in file order, for GetStringsContains.
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public TextReplaceController(BUILD_LANG language)
        {
            var path = Path.Combine(Application.streamingAssetsPath, GameControllerConfig.LangToDictionaryFileMap[language]);
            if (!File.Exists(path))
            {
                Debug.LogError("Strings file " + path + " is missing: texts show their keys");
                return;
            }
            var document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(path);
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                var key = node.Attributes?["key"]?.Value;
                if (node.Name != "string" || key == null)
                {
                    continue;
                }
                if (!_texts.ContainsKey(key))
                {
                    _keys.Add(key);
                }
                _texts[key] = node.InnerText;
            }
        }

        /// <summary>
        /// The text of a key, or the key itself when the file lacks it (CDialog ends a dialogue on
        /// that).
        /// </summary>
        public string GetTextByKey(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// Replaces each %key% inside a string with its text; a string without one stays as it is.
        /// </summary>
        public string GetText(string template)
        {
            return template == null ? null : TemplateKey.Replace(template, m => GetTextByKey(m.Groups[1].Value));
        }

        /// <summary>
        /// The key's text with {0} replaced by the parameter, e.g. "Level {0}" with 3 gives "Level 3".
        /// </summary>
        public string GetTextWithParameter<T>(string key, T parameter)
        {
            var text = GetTextByKey(key);
            try
            {
                return string.Format(text, parameter);
            }
            catch (FormatException)
            {
                Debug.LogError("Text of " + key + " is not a format: " + text);
                return text;
            }
        }

        public string GetCurrentLevelNameText()
        {
            return GetTextWithParameter("Level", GameController.Instance.CurrentLevelNumber);
        }

        /// <summary>
        /// The texts whose keys contain the word, in file order (e.g. the credits' "authors_N").
        /// </summary>
        public string[] GetStringsContains(string word)
        {
            return _keys.Where(k => k.Contains(word)).Select(k => _texts[k]).ToArray();
        }

        /// <summary>
        /// Translates every Text of a panel, inactive ones too: each text is taken as a key or a
        /// %key% template.
        /// </summary>
        public void SetPanelParameter(GameObject panel)
        {
            foreach (var text in panel.GetComponentsInChildren<Text>(true))
            {
                text.text = GetText(GetTextByKey(text.text));
            }
        }
    }
}
