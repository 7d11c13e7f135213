using game;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The map scenes (MapScene, MapSceneCE): a level button for each level the host offers, the
    /// bubble their tooltips show in, a cartoon button, the bonus chapter button, the parallax
    /// background and a back button to the main menu.
    /// </summary>
    public static class MapScenes
    {
        /// <summary>The levels the host offers: name, the level whose medal opens it, cartoons before and after.</summary>
        public static readonly (string name, int unlockBy, string before, string after)[] Levels =
        {
            ("Level_1", 0, CartoonScenes.BeforeLevel1, CartoonScenes.AfterLevel1),
            ("Level_2", 1, "", ""),
            ("Level_101", 1, "", ""),
            ("Level_201", 2, "", ""),
        };

        public static void BuildMap()
        {
            BuildMapScene(false);
        }

        public static void BuildMapCE()
        {
            BuildMapScene(true);
        }

        private static void BuildMapScene(bool isCE)
        {
            Build.Camera();
            Build.EventSystem();
            var canvas = Build.Canvas("MapCanvas").transform;
            var parallax = Build.Image("Parallax", canvas, "map_parallax");
            parallax.gameObject.AddComponent<Animator>().AddState("Parallax");
            parallax.gameObject.AddComponent<ParallaxController>();

            var map = Build.Image("Map", canvas, isCE ? "map_ce" : "map").transform;
            var x = -600f;
            foreach (var level in Levels)
            {
                LevelButton(level.name, map, new Vector2(x, -200), level.unlockBy, level.before, level.after);
                x += 300;
            }
            Build.Image(CartoonScenes.BeforeLevel1, map, "map_cartoon_button", new Vector2(-600, 0)).gameObject
                .AddComponent<Button>().gameObject.AddComponent<MapCartoonButton>();
            BonusChapter(map);
            if (isCE)
            {
                var ce = Build.Image("CE_Content", map, "ce_badge", new Vector2(700, 400));
                ce.gameObject.AddComponent<DisableIfNotCE>();
                Build.Text("Text", ce.transform, "Collector's content");
                Build.Image("ce_music_box", map, "ce_music_box", new Vector2(700, 300)).gameObject.AddComponent<DisableIfNotCE>();
            }
            BackButton(canvas, map.gameObject);
            Bubble(canvas);
        }

        /// <summary>A MapLevelButton: its Image and Button, three medal icons first, then its number Text.</summary>
        public static MapLevelButton LevelButton(string name, Transform parent, Vector2 pos, int unlockBy, string before, string after)
        {
            var image = Build.Image(name, parent, "level_disabled", pos);
            image.gameObject.AddComponent<Button>();
            for (var i = 1; i <= 3; i++)
                Build.Image("medal_" + i, image.transform, "medal", new Vector2(-30 + 30 * (i - 1), -40));
            Build.Text("Text", image.transform);
            var button = image.gameObject.AddComponent<MapLevelButton>();
            var majong = name.StartsWith("Level_1") && name.Length == 9;
            var nuts = name.StartsWith("Level_2") && name.Length == 9;
            button.EnabledSprite = Build.Sprite(majong ? "map_majong_enabled" : nuts ? "map_nuts_enabled" : "map_level_enabled");
            button.DisabledSprite = Build.Sprite(majong ? "map_majong_disabled" : nuts ? "map_nuts_disabled" : "map_level_disabled");
            button.StartLevelSound = new AudioClip { name = "start_level" };
            button.UnlockIfLevelComplete = unlockBy;
            button.BeforeLevelCartoon = before;
            button.AfterLevelCartoon = after;
            return button;
        }

        /// <summary>The bonus chapter button with its requirements tooltip (hidden until a locked click).</summary>
        private static void BonusChapter(Transform parent)
        {
            var image = Build.Image("BonusChapterButton", parent, "bonus_chapter", new Vector2(600, 200));
            image.gameObject.AddComponent<Button>();
            var tooltip = Build.Image("BonusChapterRequirementsTooltip", image.transform, "tooltip_bg", new Vector2(0, 80));
            Build.Text("Text", tooltip.transform, "Finish every level with a medal to open the bonus chapter.");
            tooltip.gameObject.SetActive(false);
            image.gameObject.AddComponent<BonusChapterButton>().BonusChapterRequirementsTooltip = tooltip.gameObject;
        }

        /// <summary>The tooltip bubble (MapSceneBubble finds its Image and Text in Awake, so it starts active).</summary>
        public static void Bubble(Transform canvas)
        {
            var bubble = Build.Image("MapSceneBubble", canvas, "bubble");
            Build.Text("Text", bubble.transform);
            bubble.gameObject.AddComponent<MapSceneBubble>();
        }

        /// <summary>A back button to the main menu, wired to a PanelCeController holding the scene's panel.</summary>
        public static void BackButton(Transform canvas, GameObject panel)
        {
            var controller = canvas.gameObject.AddComponent<PanelCeController>();
            controller.InitialActivePanel = panel;
            Build.Button("BackButton", canvas, controller, "ToMainMenu", null, "Back");
        }
    }
}
