/*
 * Asset holding build-wide settings: a flags value for the build type, a cursor texture and the
 * build language. Its static members map a language to its strings file and build a logo file name
 * from the language and a collector flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "GameControllerConfig", menuName = "GameController Config", order = 52)]
    public class GameControllerConfig: ScriptableObject
    {
        [SerializeField, EnumFlags]
        public BUILDS_TYPE _buildsType;

        [SerializeField]
        public Texture2D _gameCursor;
        
        [SerializeField]
        public BUILD_LANG BuildLanguage;

        /// <summary>
        /// A language without an entry here makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static Dictionary<BUILD_LANG, string> LangToDictionaryFileMap = new Dictionary<BUILD_LANG, string>
        {
            { BUILD_LANG.ENG, "strings_en.xml"},
            { BUILD_LANG.RUS, "strings_ru.xml"},
            { BUILD_LANG.DCH, "strings_de.xml"}
        };

        /// <summary>
        /// Gives logo_CE_RUS.png for a collector build in RUS and logo_ENG.png for a standard build
        /// in ENG. A language outside the switch gets no suffix, giving logo.png or logo_CE.png.
        /// </summary>
        public static string GetLogoFileNameByLang(BUILD_LANG lang, bool isCollectors)
        {
            var logoName = "logo";
            if (isCollectors)
            {
                logoName += "_CE";
            }
            switch (lang)
            {
                case BUILD_LANG.ENG:
                    logoName += "_ENG";
                    break;
                case BUILD_LANG.DCH:
                    logoName += "_DCH";
                    break;
                case BUILD_LANG.RUS:
                    logoName += "_RUS";
                    break;
            }
            logoName += ".png";

            return logoName;
        }
    }
}
