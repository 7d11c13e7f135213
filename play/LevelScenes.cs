using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The level scenes (Level_N), made of parts later levels reuse: the level canvas (CLevelController
    /// with its HUD, bubble, dialog, start, scroll, confirm and result panels, the medal timer, the
    /// objectives and the skill bar), the level's CLevelConfig, the waypoint roads, the house with its
    /// workers and hero, and the objects the player works (each with its HitImage, collider and click).
    /// </summary>
    public static class LevelScenes
    {
        /// <summary>What a level's parts share: the base resource sprites, the canvas and the config.</summary>
        public sealed class Level
        {
            public Sprite Food, Wood, Stone, Gold, Mana;
            public Transform Canvas;
            public CLevelConfig Config;
        }

        public static void Register()
        {
            EngineHost.RegisterScene("Level_1", BuildLevel1);
        }

        /// <summary>
        /// Level 1: a tree, the farm with its food stock, a quarry, a fishing spot, stones that block
        /// the way to a berry bush, a broken bridge before the altar, a signal fire, a help scroll and
        /// an owl; goals: rebuild the farm and the bridge, gather food, light the signal fire.
        /// </summary>
        public static void BuildLevel1()
        {
            // Made before the level controller, so it starts first and counts the start resources in.
            var food = Sub<CSubObjectiveResource>(Build.Obj("food_goal"), 1);
            var level = LevelCanvas("level_1_dialog_", "level_1_end_dialog_", 4, "level_1_goal_1", "level_1_goal_2", "level_1_goal_3");
            var config = level.Config;
            config.start_resorce = Res((level.Food, 10), (level.Wood, 40), (level.Stone, 10), (level.Gold, 0), (level.Mana, 0));
            config.timing = new LevelTimingData { goldTime = 120, silverTime = 60, bronzeTime = 60 };
            config.food_upgrade_count = 1;
            config.music = LEVEL_MUSIC_TYPE.VILLAGE_THEME;
            config.ambient = LEVEL_AMBIENT_TYPE.BIRDS;
            config.skills = new[] { E_SKILL_TYPE.E_SKILL_FAST_SPEED, E_SKILL_TYPE.E_SKILL_FREEZE, E_SKILL_TYPE.E_SKILL_PLUS_RES_3,
                E_SKILL_TYPE.E_SKILL_MORE_RES, E_SKILL_TYPE.E_SKILL_PLUS_WORKER, E_SKILL_TYPE.E_SKILL_FAST_RES_GENERATE }
                .Select((skill, i) => new CLevelConfig.Skill(skill, 10 + 5 * i)).ToList();

            Waypoints(new[]
            {
                new Vector2(-6, -3), new Vector2(-3, -3), new Vector2(0, -3), new Vector2(3, -3), new Vector2(6, -3),
                new Vector2(-3, 0), new Vector2(-3, 3), new Vector2(3, 0), new Vector2(3, 3), new Vector2(0, 0),
                new Vector2(-6, 0), new Vector2(-6, 3),
            }, (0, 1), (1, 2), (2, 3), (3, 4), (1, 5), (5, 6), (3, 7), (7, 8), (2, 9), (0, 10), (10, 11));
            House(new Vector3(-7, -3.5f), new Vector3(-6, -3), 2);

            var work = (E_PEOPLE_TYPE.E_WORKER, "work");
            var tree = Object<CResource>("tree", new Vector3(-3, -2.3f),
                Stage("chop", Res(), Res((level.Wood, 15)), 1, work),
                Stage("chop", Res(), Res((level.Wood, 15)), 1, work));

            var farm = Object<CBuilding>("farm", new Vector3(0, -2.3f),
                Stage("build", Res((level.Wood, 20)), Res(), 2, (E_PEOPLE_TYPE.E_WORKER, "hammer")),
                Stage("upgrade", Res((level.Wood, 20), (level.Stone, 10)), Res(), 2, (E_PEOPLE_TYPE.E_WORKER, "hammer")));
            farm.ObjectType = E_UPGRADE_TYPE.E_FOOD_UPGRADE;
            farm.upgradeMarkerPrefab = Build.Prefab("upgrade_marker");
            Build.SpriteObj("can_upgrade", farm.upgradeMarkerPrefab.transform, "upgrade_arrow_green");
            Build.SpriteObj("cannot_upgrade", farm.upgradeMarkerPrefab.transform, "upgrade_arrow_grey");
            Build.SpriteObj("zzz", farm.transform, "zzz", new Vector3(0.5f, 1)).gameObject.SetActive(false);
            var stock = Object<CBuildingResource>("farm_res", new Vector3(1.2f, -2.6f), farm.transform,
                Stage("take", Res(), Res((level.Food, 0)), 0.5f, (E_PEOPLE_TYPE.E_WORKER, "search")));
            stock.Resource = level.Food;
            Build.Set(stock, "GenerateTime", 3f);
            stock.UpgradeCount = 2;
            Build.Text("count", stock.transform, "", new Vector2(0, 0.5f));
            foreach (var stage in farm.Stages)
                Build.Wire(stage.interaction.EndInteraction, stock, "UpgradeAndStart");

            var quarry = Object<CRepeatable>("quarry", new Vector3(3, -2.3f),
                Stage("dig", Res(), Res((level.Stone, 10), (level.Gold, 5)), 1, work));
            quarry.repeatTimes = 3;

            var amulet = Build.Sprite("amulet");
            var fishing = Object<CChoiceRestorable>("fishing_spot", new Vector3(6, -2.3f),
                Stage("fish", Res(), Res((level.Food, 15)), 1.5f, (E_PEOPLE_TYPE.E_WORKER, "search")),
                Stage("cast_net", Res((level.Wood, 10)), Res((level.Food, 30)), 2, (E_PEOPLE_TYPE.E_WORKER, "search")));
            fishing.cooldownTime = 5;
            TimeBar(fishing.transform);
            ChoiceMenu(fishing, ("choice_fish", false), ("choice_net", false));

            var stones = Object<CObstacle>("stones", new Vector3(-3, 0.7f),
                Stage("clear", Res(), Res((level.Stone, 5)), 2, work));
            Build.Set(stones, "dangerWeight", 1);

            var berries = Object<CRestorable>("berry_bush", new Vector3(-3, 3.7f),
                Stage("pick", Res(), Res((level.Food, 10)), 1, (E_PEOPLE_TYPE.E_WORKER, "search")));
            berries.cooldownTime = 5;
            TimeBar(berries.transform);

            var bridge = Object<CRepairable>("bridge", new Vector3(3, 0.7f),
                Stage("repair", Res((level.Wood, 30), (level.Stone, 10)), Res(), 3, (E_PEOPLE_TYPE.E_WORKER, "hammer"), (E_PEOPLE_TYPE.E_HERO_BIG, "hammer")));
            Build.Set(bridge, "dangerWeight", 1);
            // The second worker's place: a leaf road off the bridge's point.
            Build.Obj("offset", bridge.transform, new Vector3(0.8f, -0.4f));

            var altar = Object<CChoiceObject>("altar", new Vector3(3, 3.7f),
                Stage("pray", Res((level.Food, 20)), Res((level.Mana, 10)), 1, work),
                Stage("offer", Res((level.Gold, 10)), Res((amulet, 1)), 1, work));
            ChoiceMenu(altar, ("choice_pray", false), ("choice_offer", true));

            var fire = Object<CTriggerInteractable>("signal_fire", new Vector3(0, 0.7f),
                Stage("light", Res(), Res(), 0, work));
            fire.InteractionDisabledTooltip = "signal_fire_lit";

            HelpScroll("help_scroll", new Vector3(-8, 1.5f), "help_scroll_1");
            Build.Obj("BG Camera").AddComponent<Camera>();                             // the cheats' key 0 refreshes it
            Owl("owl", new Vector3(6, 2), "owl_1");

            // The wolves' wood: mushrooms on a road where a wolf patrols, the hero fights it.
            Object<CResource>("mushrooms", new Vector3(-6, 3.7f),
                Stage("pick", Res(), Res((level.Food, 10)), 3, (E_PEOPLE_TYPE.E_WORKER, "search")));
            var wolf = Enemy("wolf", 2);
            Build.Set(wolf, "_speed", 1f);
            EnemyGenerator("wolf_den", wolf, new Vector3(-7, 4.5f), 15, 30, new Vector2(-6, 0), new Vector2(-6, 3));

            // The tutorial: the tree first, then the farm a few seconds in, then the berry bush once it can be reached.
            var tutorial = Tutorial();
            var farmBuilt = Build.Obj("farm_built", tutorial.transform).AddComponent<ManualEventTrigger>();
            Build.Wire(farm.Stages[0].interaction.EndInteraction, farmBuilt, "ActivateTrigger");
            var timeout = Build.Obj("timeout", tutorial.transform).AddComponent<TimeoutEventTrigger>();
            timeout.Timeout = 3;
            Hint(tutorial, "tutorial_hint_1", tree.gameObject, new GameEventTrigger[0], StageTrigger(tree, "chop"));
            Hint(tutorial, "tutorial_hint_2", farm.gameObject, new GameEventTrigger[] { timeout }, farmBuilt);
            Hint(tutorial, "tutorial_hint_3", berries.gameObject, new GameEventTrigger[] { berries.gameObject.AddComponent<ObjectReachableEventTrigger>() }, StageTrigger(berries, "pick"));

            Sub<CSubObjectiveStage>(farm.gameObject, 0).TargetStageName = "upgrade";
            Sub<CSubObjectiveStage>(bridge.gameObject, 0).TargetStageName = "repair";
            food.ResourceSprite = level.Food;
            food.ResourceCount = 60;
            var lit = Sub<CSubObjectiveManual>(fire.gameObject, 2);
            Build.Wire(fire.OnArrival, lit, "CompleteSubObjective");
            Build.Wire(fire.OnArrival, fire, "FinishWorking");
            Build.Wire(fire.OnArrival, fire, "set_InteractionDisabled", true);
        }

        /// <summary>A ResourceList of (sprite, count) pairs.</summary>
        public static ResourceList Res(params (Sprite sprite, int count)[] items)
        {
            var list = new ResourceList();
            foreach (var item in items)
                list[item.sprite] = item.count;
            return list;
        }

        /// <summary>A stage: its price, income, work time and the workers (type, animation) it needs.</summary>
        public static Stage Stage(string name, ResourceList price, ResourceList income, float workTime, params (E_PEOPLE_TYPE type, string animation)[] workers)
        {
            return new Stage
            {
                StageName = name,
                Price = new StagePrice { Resources = price },
                Incom = new StageIncom { Resources = income },
                RequiredWorkers = workers.Select(w => new RequiredWorker { workerType = w.type, Animation = w.animation }).ToList(),
                WorkTime = workTime,
                interaction = new Interaction { StartInteraction = new UnityEventFloat(), EndInteraction = new UnityEvent() },
            };
        }

        /// <summary>
        /// The camera, the level's CLevelConfig and the level canvas with everything CLevelController
        /// and its neighbours look up; the dialog keys and the objectives' text keys go into the config.
        /// </summary>
        public static Level LevelCanvas(string dialogKey, string endDialogKey, int dialogLines, params string[] objectives)
        {
            var level = new Level
            {
                Food = Build.Sprite("food_res"), Wood = Build.Sprite("wood_res"), Stone = Build.Sprite("stone_res"),
                Gold = Build.Sprite("gold_res"), Mana = Build.Sprite("mana_res"),
            };
            var baseResources = new[] { level.Food, level.Wood, level.Stone, level.Gold, level.Mana };
            // The main camera stands between the shown bubble (z -25) and the hidden one (z -100).
            Build.Camera(new Vector3(0, 0, -50));
            Build.EventSystem();

            var config = level.Config = Build.Obj("LevelConfig").AddComponent<CLevelConfig>();
            config.objectives = objectives.Select(key => new CObjective { TextKey = key }).ToList();
            config.dialog_key = dialogKey;
            config.DialogSprites = Enumerable.Range(1, dialogLines).Select(i => Build.Sprite(i % 2 == 1 ? "portrait_elder" : "portrait_hero")).ToArray();

            var canvas = level.Canvas = Build.Canvas("LevelCanvas").transform;
            var controller = canvas.gameObject.AddComponent<CLevelController>();
            controller.BaseResources = baseResources;
            controller.end_level_clip = new AudioClip { name = "end_level" };

            // The level bar: the level's name, then the medal timer (its three bars, bronze first).
            var bar = Build.Image("level_bar", canvas, "level_bar", new Vector2(0, 500));
            Build.Text("name", bar.transform);
            var timing = Build.Rect("timer", bar.transform).gameObject.AddComponent<CLevelTiming>();
            timing.medalImages = new[] { "bronze", "silver", "gold" }.Select((m, i) => Build.Image("medal_" + m, timing.transform, "medal_bar_" + m, new Vector2(-100 + 100 * i, 0))).ToArray();
            timing.medalAnimator = new[] { "bronze", "silver", "gold" }.Select(m =>
            {
                var lost = Build.Obj("medal_" + m + "_lost", timing.transform).AddComponent<Animator>();
                lost.enabled = false;
                return lost;
            }).ToArray();
            timing.freezeImage = Build.Image("freeze", timing.transform, "freeze");
            timing.freezeImage.color = new Color(1, 1, 1, 0);
            timing.snowParticle = Build.Obj("snow", timing.transform).AddComponent<Animator>();
            timing.Timeout = new AudioClip { name = "medal_lost" };

            // The HUD: a counter per base resource, the inventory of other items, the income texts.
            var resources = Build.Rect("resources", canvas, new Vector2(-600, 450), new Vector2(600, 40));
            controller.resource_text = baseResources.Select((sprite, i) =>
            {
                Build.Image(sprite.name, resources, sprite.name, new Vector2(-250 + 120 * i, 0));
                return Build.Text(sprite.name + "_count", resources, "", new Vector2(-200 + 120 * i, 0));
            }).ToList();
            Inventory(canvas);
            controller.incomParent = Build.Rect("income", canvas);
            var income = Build.Prefab("income_text");
            income.AddComponent<CIncomeText>();
            income.AddComponent<Text>();
            Build.Image("icon", income.transform);
            income.SetActive(false);
            controller.IncomeTextPrefrab = income.GetComponent<CIncomeText>();

            controller.DefaultCheckMark = Build.Prefab("check_mark");
            controller.DefaultCheckMark.tag = "task_marker";
            Build.SpriteObj("mark", controller.DefaultCheckMark.transform, "check_mark");
            controller.DefaultInteractionVFX = Build.Prefab("interaction_vfx");
            controller.DefaultInteractionVFX.AddComponent<ParticleSystem>();
            controller.DefaultDangerousObjectArrowPrefab = Build.Prefab("danger_arrow");
            Build.SpriteObj("arrow", controller.DefaultDangerousObjectArrowPrefab.transform, "danger_arrow", new Vector3(0, 1));
            controller.DeathEnemyAnimationPrefab = Build.Prefab("enemy_death");
            controller.DeathEnemyAnimationPrefab.AddComponent<ParticleSystem>();
            var mark = Build.Prefab("objective_marker").AddComponent<CObjectiveMarker>();
            Build.Set(mark, "_renderer", mark.gameObject.AddComponent<SpriteRenderer>());
            Build.Set(mark, "_readySprite", Build.Sprite("objective_ready"));
            Build.Set(mark, "_notReadySprite", Build.Sprite("objective_not_ready"));
            controller.DefaultObjectiveMark = mark;

            Bubble(canvas.gameObject.AddComponent<CBubble>(), canvas);
            Dialog(canvas, endDialogKey, Enumerable.Range(1, dialogLines).Select(i => Build.Sprite(i % 2 == 1 ? "portrait_hero" : "portrait_elder")).ToArray());
            canvas.gameObject.AddComponent<UiTextController>();
            var uiText = Build.Prefab("ui_text").AddComponent<Text>();
            Build.Set(canvas.GetComponent<UiTextController>(), "_textPrefab", uiText);

            // The objectives: a row (a Toggle and its Text) per objective of the config.
            var goals = Build.Rect("objectives", canvas, new Vector2(700, 300), new Vector2(400, 200)).gameObject.AddComponent<CObjectivesController>();
            var row = Build.Prefab("objective").AddComponent<Toggle>();
            Build.Text("Text", row.transform);
            Build.Set(goals, "_objectiveRowPrefab", row);
            Build.Set(goals, "_objectivesParent", Build.Rect("list", goals.transform));

            Skills(canvas);

            // The award popup: under the screen's lower edge (its anchor) until an award slides it up.
            var award = Build.Image("achievement", canvas, "achievement_bg").gameObject.AddComponent<AchievementPanel>();
            award.AwardImage = Build.Image("image", award.transform);
            award.AwardName = Build.Text("name", award.transform);

            var texts = GameController.Instance.GetTextReplaceController();
            Build.Text("goals", StartScreen(canvas).transform, texts.GetTextByKey("Goals") + string.Concat(objectives.Select(o => "\n" + texts.GetTextByKey(o))));

            // The help scroll's panel (its first child holds the Text and the Image).
            var scroll = Build.Rect("scroll_panel", canvas).gameObject;
            var page = Build.Image("scroll", scroll.transform, "scroll_bg");
            Build.Text("Text", page.transform);
            Build.Image("Image", page.transform);
            Build.Button("close", page.transform, controller, "HideScrollPanel", null, "X");
            scroll.SetActive(false);

            // The level's own confirm panel (CLevelController.ShowSimplePanel) and the in-game menu.
            var simple = Build.Image("simple_panel", canvas, "panel_bg").gameObject;
            Build.Text("title", simple.transform);
            Build.Button("yes_button", simple.transform, null, null, null, "Yes");
            Build.Wire(Build.Button("no_button", simple.transform, simple, "SetActive", false, "No").onClick, controller, "SetButtonsInteractible", true);
            simple.SetActive(false);
            InGameMenu(canvas);
            canvas.gameObject.AddComponent<CLevelCheats>().cheatsResources = baseResources;

            ResultPanel(canvas, controller, "MoveToScene", "continue_button", "MoveToScene", "Restart");
            return level;
        }

        /// <summary>The start panel: the level's name (title) and Play (close), which closes it; shown by the level's Start.</summary>
        public static StartPanel StartScreen(Transform canvas)
        {
            var start = Build.Image("start_panel", canvas, "start_panel").gameObject.AddComponent<StartPanel>();
            Build.Set(start, "_title", Build.Text("title", start.transform, "", new Vector2(0, 200)));
            Build.Button("close", start.transform, start, "ClosePanel", null, "Play");
            start.gameObject.SetActive(false);
            return start;
        }

        /// <summary>The result panel (CLevelResult): the level's name, the time or score, three medals, continue and replay calling target.</summary>
        public static CLevelResult ResultPanel(Transform canvas, Object target, string continueMethod, object continueArg, string replayMethod, object replayArg)
        {
            var result = Build.Image("level_result", canvas, "result_bg").gameObject.AddComponent<CLevelResult>();
            result.title = Build.Text("title", result.transform, "", new Vector2(0, 200));
            result.time_text = Build.Text("time", result.transform, "", new Vector2(0, 100));
            var medals = Build.Rect("medals", result.transform);
            for (var i = 1; i <= 3; i++)
                Build.Image("medal_" + i, medals, "medal", new Vector2(-100 + 100 * (i - 1), 0));
            Build.Button("continue_button", result.transform, target, continueMethod, continueArg, "Continue");
            Build.Button("replay_button", result.transform, target, replayMethod, replayArg, "Replay");
            result.gameObject.SetActive(false);
            return result;
        }

        // The in-game menu (a root Panel that Escape or the HUD's menu button opens): its buttons, the
        // confirm panel and the walkthrough page, child panels that Escape closes.
        private static void InGameMenu(Transform canvas)
        {
            var menu = Build.Image("in_game_menu", canvas, "panel_bg").gameObject;
            var inGameMenu = menu.AddComponent<InGameMenu>();
            var panel = menu.AddComponent<Panel>();
            var buttons = panel.ButtonHolder = Build.Rect("buttons", menu.transform).gameObject;
            Panel Child(string name)
            {
                var child = Build.Image(name, menu.transform, "panel_bg").gameObject;
                var childPanel = child.AddComponent<Panel>();
                Build.Set(childPanel, "Parent", panel);
                Build.Button("close", child.transform, childPanel, "Close", null, "X");
                child.SetActive(false);
                return childPanel;
            }
            var simple = Child("simple_panel");
            Build.Text("title", simple.transform);
            Build.Button("yes_button", simple.transform, null, null, null, "Yes");
            var walkthrough = Child("walkthrough");
            walkthrough.gameObject.AddComponent<InGameMenuWalkthrough>();
            var guide = Build.Rect("guide", walkthrough.transform).gameObject.AddComponent<GuideDisplayPanel>();
            guide.WalkthroughImage = Build.Image("screenshot", guide.transform);
            guide.WalkthroughText = Build.Text("text", guide.transform);
            Build.Rect("scrollbar", guide.transform).gameObject.AddComponent<Scrollbar>();

            Build.Button("resume", buttons.transform, menu, "SetActive", false, "Resume");
            Build.Button("walkthrough", buttons.transform, walkthrough, "Open", null, "Walkthrough");
            Build.Button("restart", buttons.transform, inGameMenu, "ShowSimplePanel", "Restart", "Restart");
            Build.Button("map", buttons.transform, inGameMenu, "ShowSimplePanel", "MapScene", "Map");
            Build.Button("main_menu", buttons.transform, inGameMenu, "ShowSimplePanel", "MainMenuScene", "Main menu");
            menu.SetActive(false);

            var open = Build.Button("menu_button", canvas, panel, "Open", null, "Menu");
            open.gameObject.AddComponent<InGameMenuButton>().InGameMenuPanel = panel;
        }

        /// <summary>The tutorial's canvas: CTutorialControl, whose child hints show one at a time.</summary>
        public static CTutorialControl Tutorial()
        {
            return Build.Canvas("TutorialCanvas").gameObject.AddComponent<CTutorialControl>();
        }

        /// <summary>
        /// A hint of the tutorial: its text (the key's), an arrow at pointAt, a button that turns
        /// hints off, shown once its show triggers fired, hidden once its hide triggers did.
        /// </summary>
        public static CTutorialHint Hint(CTutorialControl tutorial, string key, GameObject pointAt, GameEventTrigger[] show, params GameEventTrigger[] hide)
        {
            var hint = Build.Image(key, tutorial.transform, "hint_bg").gameObject.AddComponent<CTutorialHint>();
            Build.Text("text", hint.transform, GameController.Instance.GetTextReplaceController().GetTextByKey(key));
            Build.Button("hints_off", hint.transform, tutorial, "OffTutorial", null, "Turn hints off");
            hint.TriggersToShow = show.ToList();
            hint.TriggersToHide = hide.ToList();
            hint.ObjectsToPoint = new List<GameObject> { pointAt };
            var arrow = Build.Prefab("tutorial_arrow");
            Build.SpriteObj("arrow", arrow.transform, "tutorial_arrow");
            hint.TutorialArrowPrefab = arrow.AddComponent<CTutorialArrow>();
            return hint;
        }

        /// <summary>A trigger on an object, set off when its stage named stage completes.</summary>
        public static ObjectStageEventTrigger StageTrigger(CInteractableObject obj, string stage)
        {
            var trigger = obj.gameObject.AddComponent<ObjectStageEventTrigger>();
            trigger.TargetStage = stage;
            return trigger;
        }

        /// <summary>An enemy generator at pos sending enemy along its route (world points) after firstDelay, then each cooldown.</summary>
        public static CEnemyGenerator EnemyGenerator(string name, CEnemy enemy, Vector3 pos, float firstDelay, float cooldown, params Vector2[] route)
        {
            var go = Build.Obj(name);
            go.transform.position = pos;
            go.AddComponent<Graph>().points = route.Select(p => new GraphVertice { point = (Vector3)p - pos }).ToList();
            var generator = go.AddComponent<CEnemyGenerator>();
            generator.enemyPrefrab = enemy;
            generator.FirstDelay = firstDelay;
            Build.Set(generator, "cooldownTime", cooldown);
            TimeBar(go.transform);
            return generator;
        }

        // The inventory strip: four slots (a background with its Tooltip, the icon, the count, a flash),
        // then the background and positions objects CUIinventory leaves out.
        private static void Inventory(Transform canvas)
        {
            var inventory = Build.Rect("inventory", canvas, new Vector2(0, -480), new Vector2(600, 80)).gameObject.AddComponent<CUIinventory>();
            var panel = inventory.inventory_panel = Build.Rect("inventory_panel", inventory.transform).gameObject;
            for (var i = 1; i <= 4; i++)
            {
                var slot = Build.Image("slot_" + i, panel.transform, "inventory_slot", new Vector2(-150 + 100 * (i - 1), 0));
                Build.Image("icon", slot.transform);
                Build.Text("count", slot.transform);
                Build.Obj("flash", slot.transform).AddComponent<ParticleSystem>();
                var tooltip = slot.gameObject.AddComponent<Tooltip>();
                var tip = Build.Image("tooltip", slot.transform, "tooltip_bg", new Vector2(0, 60));
                Build.Set(tooltip, "_panel", tip.gameObject);
                Build.Set(tooltip, "_title", Build.Text("title", tip.transform));
                tip.gameObject.SetActive(false);
            }
            Build.Image("background", panel.transform, "inventory_bg");
            Build.Rect("positions", panel.transform);
        }

        // The bubble: its title, the rows of resources (a label, then an image and a count per
        // slot), the worker pictures and the time bar; it starts hidden behind the camera.
        private static void Bubble(CBubble bubble, Transform canvas)
        {
            var panel = Build.Image("bubble", canvas, "bubble", default);
            bubble.bubble = panel.gameObject;
            panel.rectTransform.anchoredPosition3D = new Vector3(0, 0, -100);
            panel.rectTransform.sizeDelta = new Vector2(400, 300);
            bubble.Title = Build.Text("title", panel.transform);
            GameObject Row(string name, string label, int slots, Color color)
            {
                var row = Build.Rect(name, panel.transform).gameObject;
                Build.Text("label", row.transform, label);
                for (var i = 1; i <= slots; i++)
                {
                    Build.Image("res_" + i, row.transform);
                    Build.Text("count_" + i, row.transform).color = color;
                }
                return row;
            }
            bubble.NeedRow = Row("need", "Need:", 4, Color.red);
            bubble.IncomeRow = Row("income", "Income:", 4, Color.white);
            bubble.NowRow = Row("now", "Now:", 1, Color.white);
            bubble.AfterRow = Row("after", "After upgrade:", 1, Color.white);
            bubble.LackRow = Row("lack", "Lacking:", 4, Color.red);
            bubble.LeftRow = Row("left", "Left:", 4, Color.white);
            bubble.Pictures = Build.Rect("workers", panel.transform).gameObject;
            for (var i = 1; i <= 3; i++)
                Build.Image("worker_" + i, bubble.Pictures.transform);
            bubble.TimebarRow = Build.Rect("timebar", panel.transform).gameObject;
            TimeBar(bubble.TimebarRow.transform);
            bubble.PeopleTypeToSprite = System.Enum.GetNames(typeof(E_PEOPLE_TYPE)).Select(n => Build.Sprite("portrait_" + n.Substring(2).ToLowerInvariant())).ToArray();
            bubble.BubleStartSound = new AudioClip { name = "bubble_start" };
            bubble.BubleClickSound = new AudioClip { name = "bubble_click" };
            bubble.BubleBadClickSound = new AudioClip { name = "bubble_bad_click" };
            bubble.BubleNeedResourcesSound = new AudioClip { name = "bubble_need_resources" };
        }

        /// <summary>A CTimeBar under parent: its background Image and the fill Image it drives.</summary>
        public static CTimeBar TimeBar(Transform parent)
        {
            var bar = Build.Image("time_bar", parent, "time_bar_bg", new Vector2(0, 1));
            Build.Image("fill", bar.transform, "time_bar_fill");
            return bar.gameObject.AddComponent<CTimeBar>();
        }

        /// <summary>
        /// The dialog panel (CDialog: two sides, each a portrait and a Text, and a button to the next
        /// line) and InGameDialog, which shows the lines of key with these portraits when started.
        /// </summary>
        public static void Dialog(Transform canvas, string key, params Sprite[] portraits)
        {
            var dialog = canvas.gameObject.AddComponent<CDialog>();
            dialog.WriteClip = new AudioClip { name = "dialog_write" };
            var panel = dialog.DialogPanel = Build.Image("dialog", canvas, "dialog_bg", new Vector2(0, -300)).gameObject;
            foreach (var side in new[] { "left_panel", "right_panel" })
            {
                var half = Build.Rect(side, panel.transform);
                Build.Image("pers", half);
                Build.Text("Text", half);
            }
            Build.Button("next", panel.transform, dialog, "Next", null, "Next");
            panel.SetActive(false);
            var inGame = canvas.gameObject.AddComponent<InGameDialog>();
            inGame.DialogKey = key;
            inGame.DialogSprites = portraits;
        }

        // The skill bar: CSkillController with its Bar and Slider, and the button prefab it clones
        // (an Image and a Button, its active overlay first with the effect under it).
        private static void Skills(Transform canvas)
        {
            var skills = Build.Rect("skills", canvas, new Vector2(0, 420), new Vector2(400, 60)).gameObject.AddComponent<CSkillController>();
            var bar = Build.Image("Bar", skills.transform, "skill_bar");
            bar.rectTransform.sizeDelta = new Vector2(400, 20);
            Build.Image("Slider", bar.transform, "skill_bar_fill");
            var button = Build.Prefab("skill_button", true);
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            Build.Obj("fx", Build.Image("active", button.transform).transform).SetActive(false);
            skills.skillButtonPrefrab = button.AddComponent<CSkillButton>();
            var names = System.Enum.GetNames(typeof(E_SKILL_TYPE)).Take((int)E_SKILL_TYPE.E_LAST).Select(n => n.Substring(2).ToLowerInvariant()).ToList();
            skills.activeSkillSprites = names.Select(n => Build.Sprite(n + "_active")).ToList();
            skills.inactiveSkillSprites = names.Select(n => Build.Sprite(n + "_inactive")).ToList();
            skills.SkillActiveTime = new List<float> { 10, 0, 10, 0, 10, 15, 0 };
        }

        /// <summary>The roads: a Graph of points and edges, and CWaypoints with its step prefab.</summary>
        public static CWaypoints Waypoints(Vector2[] points, params (int start, int end)[] edges)
        {
            var go = Build.Obj("Waypoints");
            var graph = go.AddComponent<Graph>();
            graph.points = points.Select(p => new GraphVertice { point = p }).ToList();
            graph.edges = edges.Select(e => new Edge { start = e.start, end = e.end }).ToList();
            var waypoints = go.AddComponent<CWaypoints>();
            waypoints.stepPrefab = Build.Prefab("step");
            Build.SpriteObj("footprint", waypoints.stepPrefab.transform, "step");
            return waypoints;
        }

        /// <summary>
        /// The house (CUnitController) with its door (waypoint), its worker icons (workers/1..5) and
        /// the worker prefab it clones, and the hero who lives there.
        /// </summary>
        public static CUnitController House(Vector3 pos, Vector3 door, int workers)
        {
            var house = Build.SpriteObj("house", null, "house", pos).gameObject;
            Build.Obj("waypoint", house.transform).transform.position = door;
            var icons = Build.Obj("workers", house.transform, new Vector3(0, 1.5f));
            var busy = Build.Sprite("worker_icon_busy");
            var free = Build.Sprite("worker_icon_free");
            for (var i = 1; i <= 5; i++)
            {
                var icon = Build.SpriteObj(i.ToString(), icons.transform, "worker_icon_busy", new Vector3(-1 + 0.5f * (i - 1), 0)).gameObject.AddComponent<CImageHolder>();
                icon.Sprites = new List<Sprite> { busy, free };
            }
            house.AddComponent<AudioSource>();
            var unit = house.AddComponent<CUnitController>();
            unit.putRes = new AudioClip { name = "put_resources" };
            unit.initialWorkersNumber = workers;
            var worker = Build.Prefab("worker");
            Character(worker, "worker");
            Build.Set(unit, "WorkerPrefrab", worker.AddComponent<CWorker>());
            var hero = Build.Obj("hero", house.transform);
            hero.transform.position = door;
            Character(hero, "hero_big");
            var c = hero.AddComponent<CHero>();
            c.hero_type = E_PEOPLE_TYPE.E_HERO_BIG;
            c.isInactive = false;
            return unit;
        }

        /// <summary>A walking character's parts: its image (a SpriteRenderer with an Animator that has the work states) and its effects.</summary>
        public static void Character(GameObject go, string sprite)
        {
            var image = Build.SpriteObj("image", go.transform, sprite);
            var animator = image.gameObject.AddComponent<Animator>();
            foreach (var state in new[] { "Idle", "work", "search", "hammer", "dance", "attack" })
                animator.AddState(state);
            foreach (var effect in new[] { "scary_particle", "fast_particle", "slow_particle" })
            {
                var fx = Build.Obj(effect, go.transform);
                fx.AddComponent<ParticleSystem>();
                fx.AddComponent<SpriteRenderer>();
                fx.SetActive(false);
            }
        }

        /// <summary>
        /// An enemy prefab: CEnemy with its image and radar_zone (a 3D collider whose bounds scare the
        /// workers in it), and CEnemyInteractable, which a hero fights for fightTime once clicked.
        /// </summary>
        public static CEnemy Enemy(string name, float fightTime)
        {
            var go = Build.Prefab(name);
            var animator = HitImage(go.transform, name).GetComponent<Animator>();
            animator.AddState("Idle");
            animator.AddState("attack");
            Build.Obj("radar_zone", go.transform).AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
            go.AddComponent<BoxCollider2D>();
            var enemy = go.AddComponent<CEnemy>();
            var fight = go.AddComponent<CEnemyInteractable>();
            Build.Set(fight, "nameTitle", name);
            Build.Set(fight, "stages", new List<Stage> { Stage("fight", Res(), Res(), fightTime, (E_PEOPLE_TYPE.E_HERO_BIG, "attack")) });
            go.AddComponent<CClickInteraction>();
            return enemy;
        }

        /// <summary>A level object at pos: its image (HitImage on a hit_material), a collider, CClickInteraction and T with its stages.</summary>
        public static T Object<T>(string name, Vector3 pos, params Stage[] stages) where T : CInteractableObject
        {
            return Object<T>(name, pos, null, stages);
        }

        public static T Object<T>(string name, Vector3 pos, Transform parent, params Stage[] stages) where T : CInteractableObject
        {
            var go = Build.Obj(name, parent);
            go.transform.position = pos;
            HitImage(go.transform, name);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
            var obj = go.AddComponent<T>();
            Build.Set(obj, "nameTitle", name);
            Build.Set(obj, "stages", stages.ToList());
            Build.Set(obj, "dangerWeight", 0);
            // A choice object is clicked through its menu (CChoiceInteraction) instead.
            if (!(obj is CChoiceObject))
                go.AddComponent<CClickInteraction>();
            return obj;
        }

        /// <summary>The "image" child a HitImage tints: a SpriteRenderer on a gray hit_material, with an Animator for its cooldown.</summary>
        public static HitImage HitImage(Transform parent, string sprite)
        {
            var image = Build.SpriteObj("image", parent, sprite);
            var material = new Material { name = "hit_material" };
            material.SetColor(Shader.PropertyToID("_TintColor"), Color.gray);
            image.material = material;
            image.gameObject.AddComponent<Animator>().AddState("Cooldown");
            return image.gameObject.AddComponent<HitImage>();
        }

        /// <summary>CChoiceInteraction on a choice object: its menu prefab (buttons, with res/incom and res/need) and button prefab.</summary>
        public static CChoiceInteraction ChoiceMenu(CChoiceObject obj, params (string sprite, bool oneTime)[] choices)
        {
            var menu = Build.Prefab("choice_menu");
            // The menu is drawn at a fiftieth of the scale its buttons are laid out in.
            var buttons = Build.Obj("buttons", menu.transform, new Vector3(0, 1.5f));
            buttons.transform.localScale = Vector3.one * 0.02f;
            buttons.AddComponent<CircleCollider2D>().radius = 50;
            var res = Build.Obj("res", buttons.transform, new Vector3(0, 75));
            foreach (var part in new[] { "incom", "need" })
            {
                var slots = Build.Obj(part, res.transform);
                for (var i = 1; i <= 3; i++)
                {
                    Build.Image("res_" + i, slots.transform);
                    Build.Text("count_" + i, slots.transform);
                }
            }
            res.SetActive(false);
            buttons.SetActive(false);
            var button = Build.Prefab("choice_button", true);
            button.AddComponent<Image>().sprite = Build.Sprite("choice_button");
            button.AddComponent<Button>();
            Build.Image("icon", button.transform);
            Build.Image("lock", button.transform, "lock").gameObject.SetActive(false);

            var interaction = obj.gameObject.AddComponent<CChoiceInteraction>();
            Build.Set(interaction, "ChoiceInterfacePrefab", menu);
            interaction.ChoiceInterfaceButtonPrefab = button.GetComponent<Button>();
            Build.Set(interaction, "ButtonsParams", choices.Select(c => new ButtonParams { sprite = Build.Sprite(c.sprite), oneTimeAction = c.oneTime }).ToList());
            return interaction;
        }

        /// <summary>A help scroll (CHelpScroll with its click) showing helpSprite's text on the scroll panel.</summary>
        public static CHelpScroll HelpScroll(string name, Vector3 pos, string helpSprite)
        {
            var go = Build.Obj(name);
            go.transform.position = pos;
            HitImage(go.transform, "help_scroll");
            go.AddComponent<BoxCollider2D>();
            var scroll = go.AddComponent<CHelpScroll>();
            scroll.helpSprite = Build.Sprite(helpSprite);
            Build.Set(scroll, "nameTitle", name);
            go.AddComponent<CClickInteraction>();
            return scroll;
        }

        /// <summary>An owl to collect (collector's edition): its picture, a collider and CollectableOwl.</summary>
        public static CollectableOwl Owl(string name, Vector3 pos, string sprite)
        {
            var owl = Build.SpriteObj(name, null, sprite, pos).gameObject;
            owl.AddComponent<BoxCollider2D>();
            var collectable = owl.AddComponent<CollectableOwl>();
            collectable.OwlSpriteToCollect = Build.Sprite(sprite);
            return collectable;
        }

        /// <summary>A sub-objective of the objective at index on go.</summary>
        public static T Sub<T>(GameObject go, int index) where T : CSubObjective
        {
            var sub = go.AddComponent<T>();
            sub.ObjectiveIndex = index;
            return sub;
        }
    }
}
