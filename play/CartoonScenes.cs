using game;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The cartoon scenes the map names and AllCartoon, where seen cartoons can be watched again.
    /// A cartoon scene holds two CCartoonScene parts, the first chained to the second by
    /// NextCartoon, each with one frame per caption, and the caption Text beside them.
    /// </summary>
    public static class CartoonScenes
    {
        public const string BeforeLevel1 = "Cartoon_1";
        public const string AfterLevel1 = "Cartoon_2";

        /// <summary>Every cartoon scene: its name and how many captions each of its two parts shows.</summary>
        public static readonly (string name, int first, int second)[] Cartoons =
        {
            (BeforeLevel1, 2, 1),
            (AfterLevel1, 1, 1),
        };

        public static void Register()
        {
            foreach (var cartoon in Cartoons)
            {
                var c = cartoon;
                EngineHost.RegisterScene(c.name, () => BuildCartoon(c.name, c.first, c.second));
            }
        }

        /// <summary>Captions are keys cartoon_N_1, cartoon_N_2, ... in the strings file, in showing order.</summary>
        public static void BuildCartoon(string name, int first, int second)
        {
            Build.Camera();
            Build.EventSystem();
            var canvas = Build.Canvas("CartoonCanvas").transform;
            var key = name.ToLowerInvariant();
            var part1 = Part("Part_1", canvas, key, 1, first);
            var part2 = Part("Part_2", canvas, key, first + 1, second);
            part1.NextCartoon = part2;
            part2.gameObject.SetActive(false);
            Build.Text("Text", canvas, "", new Vector2(0, -450));
            Build.Button("SkipButton", canvas, part1, "Skip", null, "Skip");
        }

        private static CCartoonScene Part(string name, Transform parent, string key, int from, int count)
        {
            var part = Build.Rect(name, parent, default, new Vector2(1920, 1080)).gameObject.AddComponent<CCartoonScene>();
            part.strings = new System.Collections.Generic.List<string>();
            part.MusicClip = LEVEL_MUSIC_TYPE.MAIN_THEME;
            part.single_string_time = 8f;
            for (var i = from; i < from + count; i++)
            {
                part.strings.Add(key + "_" + i);
                Build.Image("frame_" + i, part.transform, key + "_" + i);
            }
            return part;
        }

        /// <summary>AllCartoon: a button for each cartoon scene (shown once it was seen) and a back button.</summary>
        public static void BuildAllCartoon()
        {
            Build.Camera();
            Build.EventSystem();
            var canvas = Build.Canvas("AllCartoonCanvas").transform;
            var panel = Build.Image("Cartoons", canvas, "all_cartoon_bg").transform;
            Build.Text("Title", panel, "Cartoons", new Vector2(0, 450));
            var x = -300f;
            foreach (var cartoon in Cartoons)
            {
                var image = Build.Image(cartoon.name, panel, cartoon.name.ToLowerInvariant() + "_thumb", new Vector2(x, 0));
                image.gameObject.AddComponent<Button>();
                image.gameObject.AddComponent<MapCartoonButton>();
                x += 300;
            }
            MapScenes.BackButton(canvas, panel.gameObject);
            MapScenes.Bubble(canvas);
        }
    }
}
