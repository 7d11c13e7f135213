/*
 * Asset describing one level's walkthrough: screenshot, objectives and a step count.
 * GetWalkthroughText builds the localized text on its first call and caches it. The text contains
 * a level heading, a goals list, a comment and numbered steps, each looked up by key from the text
 * replace controller.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System;
using UnityEngine;

namespace game
{
    [Serializable]
    public class ObjectivesDictionary : SerializableDictionaryBase<string, int> { }
    
    [CreateAssetMenu(fileName = "WalkthroughItem", menuName = "WalkthroughItem", order = 58)]
    public class WalkthroughItem: ScriptableObject
    {
        [SerializeField]
        public int LevelNumber;
        
        [SerializeField]
        public Sprite LevelScreenshot;
        
        [SerializeField]
        public ObjectivesDictionary LevelObjectives;
        
        [SerializeField]
        public int WalkthroughStepsCount;

        /// <summary>
        /// Private with no SerializeField, so Unity does not save it and the text is rebuilt after
        /// the asset reloads.
        /// </summary>
        private string _walkthroughText;
        private const string CommentKey = "walkthrough_comment_";
        private const string StepKey = "walkthrough_step_";

        public string GetWalkthroughText()
        {
            // Nothing in this class clears the cache, so later calls return the first text built.
            if (!string.IsNullOrEmpty(_walkthroughText))
            {
                return _walkthroughText;
            }
            _walkthroughText = PrepareWalkthroughText();

            return _walkthroughText;
        }

        private string PrepareWalkthroughText()
        {
            var textReplaceController = GameController.Instance.GetTextReplaceController();
            var newLine = Environment.NewLine;
            var resultText = textReplaceController.GetTextWithParameter("Level", LevelNumber) + newLine + newLine;
            resultText += textReplaceController.GetTextByKey("Goals") + newLine;
            foreach (var pair in LevelObjectives)
            {
                resultText += " - ";
                // A positive value is passed as the parameter for the key's text; a value of 0 or
                // less uses the key's plain text.
                resultText += pair.Value > 0 ? textReplaceController.GetTextWithParameter(pair.Key, pair.Value) : textReplaceController.GetTextByKey(pair.Key);
                resultText += newLine;
            }
            resultText += newLine;

            // Keys are built from the level number: level 3 uses walkthrough_comment_3, and its
            // step 2 uses walkthrough_step_3_2, shown as "2) ".
            var key = $"{CommentKey}{LevelNumber}";
            var commentary = textReplaceController.GetTextByKey(key);
            resultText += commentary + newLine;

            // Steps are numbered from 1 to WalkthroughStepsCount; a count of 0 adds no steps.
            for (var i = 1; i <= WalkthroughStepsCount; i++)
            {
                var stepKey = $"{StepKey}{LevelNumber}_{i}";
                var step = textReplaceController.GetTextByKey(stepKey);
                resultText += $"{i}) {step}" + newLine;
            }
            
            return resultText;
        }
    }
    
    
}
