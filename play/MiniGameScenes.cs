using System;
using System.Collections.Generic;
using game;
using Majong;
using NutsGame;
using UnityEngine;
using UnityEngine.UI;

using static Play.LevelScenes;

namespace Play
{
    /// <summary>
    /// The two mini-games the map offers: Level_101 (mahjong) and Level_201 (nuts). Each game's
    /// controller sits on its canvas with the start panel, the dialog and the result panel under it.
    /// </summary>
    public static class MiniGameScenes
    {
        /// <summary>The width of each mahjong layer's grid (MajongController.LayerFullWidth).</summary>
        private const int MajongWidth = 6;

        /// <summary>
        /// The mahjong layers, bottom first, rows from the top: a digit N is a chip showing chip_N,
        /// '.' an empty cell (an inactive placeholder). Each type is there four times. An upper chip
        /// lies half a chip to the right of its cell, over two lower chips.
        /// </summary>
        private static readonly string[][] MajongLayers =
        {
            new[] { ".1232.", "456563", "365654", ".2141." },
            new[] { "......", ".1.2..", ".3.4..", "......" },
        };

        /// <summary>The nut trees, in the order of SquirellController.States, whose catcher stands under each.</summary>
        public static readonly string[] NutPlaces = { "DownLeft", "UpLeft", "UpRight", "DownRight" };

        // A chip's place in the grid, and its collider a little smaller so that only chips of
        // different layers overlap.
        private static readonly Vector2 ChipSize = new Vector2(0.9f, 1.3f);
        private static readonly Vector2 ChipCollider = new Vector2(0.86f, 1.26f);

        /// <summary>Level_101: two layers of chips, the medal bar, shuffle, start, dialog and result panels.</summary>
        public static void BuildMajong()
        {
            Build.Camera();
            Build.EventSystem();
            var board = Build.Obj("Board").transform;
            var layers = new List<GameObject>();
            for (var i = 0; i < MajongLayers.Length; i++)
                layers.Add(MajongLayer(i, board));

            var canvas = Build.Canvas("MajongCanvas");
            var bar = Build.Image("TimerBar", canvas.transform, "timer_bg", new Vector2(0, 480));
            var timerImage = Build.Image("Timer", bar.transform, "timer_fill");
            var stars = new List<GameObject>();
            for (var i = 1; i <= 3; i++)
                stars.Add(Build.Image("star_" + i, bar.transform, "star", new Vector2(100 * (i - 2), 40)).gameObject);

            Dialog(canvas.transform, "mahjong_dialog_", Build.Sprite("pers_owl"));
            var controller = canvas.gameObject.AddComponent<MajongController>();
            controller.MusicClip = LEVEL_MUSIC_TYPE.MYSTICAL_THEME;
            controller.Layers = layers;
            controller.LayerFullWidth = MajongWidth;
            controller.ShuffleClip = new AudioClip { name = "majong_shuffle" };
            controller.ChipClickClip = new AudioClip { name = "majong_click" };
            controller.ChipRemoveClip = new AudioClip { name = "majong_remove" };
            var timer = canvas.gameObject.AddComponent<MajongTimer>();
            timer.TimerImage = timerImage;
            timer.Stars = stars;
            Build.Button("ShuffleButton", canvas.transform, controller, "RearrangeTest", null, "Shuffle").GetComponent<RectTransform>().anchoredPosition = new Vector2(800, -450);
            controller.LevelResultPanel = ResultPanel(canvas.transform, controller, "ContinueToMapScene", null, "RestartCurrentScene", null);
            StartScreen(canvas.transform);
        }

        /// <summary>A full grid of chips; the cells of upper layers lie half a chip right and in front.</summary>
        private static GameObject MajongLayer(int index, Transform board)
        {
            var layer = Build.Obj("Layer_" + index, board, new Vector3(index * ChipSize.x / 2, 0, -index));
            var rows = MajongLayers[index];
            for (var r = 0; r < rows.Length; r++)
            {
                for (var c = 0; c < MajongWidth; c++)
                {
                    var cell = rows[r][c];
                    var pos = new Vector3((c - (MajongWidth - 1) / 2f) * ChipSize.x, ((rows.Length - 1) / 2f - r) * ChipSize.y, 0);
                    var image = Build.SpriteObj("Chip_" + r + "_" + c, layer.transform, "chip_" + (cell == '.' ? '0' : cell), pos);
                    image.gameObject.AddComponent<BoxCollider2D>().size = ChipCollider;
                    var chip = image.gameObject.AddComponent<MajongChip>();
                    chip.ChipImage = image;
                    chip.SelectionImage = Build.SpriteObj("selection", image.transform, "chip_selection");
                    chip.SelectionImage.color = new Color(1, 1, 1, 0);
                    image.gameObject.SetActive(cell != '.');
                }
            }
            return layer;
        }

        /// <summary>
        /// Level_201: four nut trees over the ground, the squirrel with a catcher under each tree, the
        /// owl, and the HUD, menu, start, dialog and result panels on the canvas.
        /// </summary>
        public static void BuildNuts()
        {
            Build.Camera();
            Build.EventSystem();
            var forest = Build.Obj("Forest").transform;
            Build.SpriteObj("Background", forest, "nuts_bg", new Vector3(0, 0, 10));
            var ground = Build.SpriteObj("Ground", forest, "nuts_ground", new Vector3(0, -4.5f, 0));
            ground.tag = "ground";
            ground.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(20, 2);
            var squirrel = Build.Obj("Squirrel", forest, new Vector3(0, -2.5f, 0));
            for (var i = 0; i < NutPlaces.Length; i++)
            {
                var up = NutPlaces[i].StartsWith("Up");
                var x = (i - 1.5f) * 3;
                Build.Obj("Tree_" + NutPlaces[i], forest, new Vector3(x, up ? 3 : 2, 0)).AddComponent<NutGenerator>();
                var state = Build.SpriteObj(NutPlaces[i], squirrel.transform, "squirrel_" + NutPlaces[i].ToLowerInvariant(), new Vector3(x, 0, 0));
                var catcher = Build.Obj("Catcher", state.transform, new Vector3(0, up ? 1.5f : 0.5f, 0));
                catcher.tag = "nuts_catcher";
                catcher.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.5f);
            }
            var squirrelController = squirrel.AddComponent<SquirellController>();
            var owl = Build.SpriteObj("Owl", forest, "owl", new Vector3(0, 4, 0)).gameObject;
            owl.SetActive(false);

            var canvas = Build.Canvas("NutsCanvas");
            var stats = Build.Image("GameStatsPanel", canvas.transform, "stats_bg", new Vector2(0, 480)).transform;
            Build.Image("timeline", stats, "timeline");
            Build.Text("score-text", stats, "0", new Vector2(-300, 0));
            var lives = Build.Rect("lives-panel", stats, new Vector2(300, 0));
            for (var i = 1; i <= 5; i++)
            {
                var heart = Build.Image("heart_" + i, lives, "heart", new Vector2(40 * i, 0)).gameObject.AddComponent<Animator>();
                heart.AddState("heart_lost");
                heart.enabled = false;
            }
            for (var i = 0; i < NutPlaces.Length; i++)
                Build.Button(NutPlaces[i] + "Button", canvas.transform, squirrelController, "SetState", i, NutPlaces[i])
                    .GetComponent<RectTransform>().anchoredPosition = new Vector2(200 * (i - 1.5f), -480);

            Dialog(canvas.transform, "nuts_dialog_", Build.Sprite("pers_squirrel"));
            var controller = canvas.gameObject.AddComponent<NutsGameController>();
            controller.MusicClip = LEVEL_MUSIC_TYPE.VILLAGE_THEME;
            controller.CatchNutAudio = new AudioClip { name = "nut_catch" };
            controller.CrushNutAudio = new AudioClip { name = "nut_crush" };
            controller.AddTimeAudio = new AudioClip { name = "nut_add_time" };
            controller.CommonNutPrefab = NutPrefab("CommonNut", Nut.Types.COMMON);
            controller.GoodNutPrefab = NutPrefab("GoodNut", Nut.Types.GOOD);
            controller.BadNutPrefab = NutPrefab("BadNut", Nut.Types.BAD);
            controller.Owl = owl;

            var hud = canvas.gameObject.AddComponent<NutsGameInterfaceController>();
            hud.GameStatsPanel = stats.gameObject;
            var menu = Build.Image("MenuPanel", canvas.transform, "menu_bg").gameObject;
            Build.Button("Resume", menu.transform, menu, "SetActive", false, "Resume");
            Build.Button("Map", menu.transform, hud, "Continue", null, "Map").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -60);
            Build.Button("MenuButton", canvas.transform, menu, "SetActive", true, "Menu").GetComponent<RectTransform>().anchoredPosition = new Vector2(850, 480);
            hud.MenuPanel = menu;
            hud.LevelResultPanel = ResultPanel(canvas.transform, hud, "Continue", null, "Replay", null);
            StartScreen(canvas.transform);
        }

        /// <summary>A nut prefab: a trigger collider and a child per stage in Stages order, the first one shown.</summary>
        private static Nut NutPrefab(string name, Nut.Types type)
        {
            var root = Build.Prefab(name);
            var collider = root.AddComponent<CircleCollider2D>();
            collider.radius = 0.3f;
            collider.isTrigger = true;
            var nut = root.AddComponent<Nut>();
            nut.Type = type;
            nut.SplintersSprite = Build.Sprite("nut_splinters");
            foreach (Nut.Stages stage in Enum.GetValues(typeof(Nut.Stages)))
            {
                var stageName = stage.ToString().ToLowerInvariant();
                Build.SpriteObj(stageName, root.transform, "nut_" + type.ToString().ToLowerInvariant() + "_" + stageName)
                    .gameObject.SetActive(stage == Nut.Stages.SMALL_GREEN);
            }
            return nut;
        }
    }
}
