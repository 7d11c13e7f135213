/*
 * Builds the second level scene in code. It takes the canvas, config, roads, house and object
 * factories from LevelScenes, then places each puzzle object and ties its stage events to other
 * components through Build.Wire, so the behaviour runs through UnityEvents at play time. The
 * config's start and end events are created first, because the frost, tutorial arrow, raven, sled,
 * aurora, fishing and finale wiring hangs off them. Chain builds the timed call sequences that
 * several parts reuse. The objective indexes given to Sub refer to the three goal keys passed to
 * LevelCanvas.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using static Play.LevelScenes;

namespace Play
{
    /// <summary>
    /// Level 2, built from Level 1's parts and wired through UnityEvents as a designer would: the
    /// magic altar that makes the hero gold and calls a magic worker, tasks for the gold hero and for
    /// Heimdall, ice that the frost lays on the woodpile and the fishing hole, the ice dome, the
    /// Nanuk quest (trumpet, force place, Nanuk), two crystals, a trader, a brazier whose flare
    /// breaks the ice, a snowdrift that slows workers and the troll cave that sends trolls; and the
    /// scenery: movers, effects, shapes cut to their colliders, birds, the 3D background.
    /// </summary>
    public static class Level2Scene
    {
        /// <summary>
        /// Level 2: goals are to break the ice dome, tame Nanuk and destroy the troll cave; at the
        /// end the heroes walk to the finish point and dance.
        /// </summary>
        public static void BuildLevel2()
        {
            // Three dialog lines and three goal keys. The keys become config.objectives 0 to 2 in
            // this order, and the Sub calls below index them: 0 for the dome, 1 for the trumpet
            // and Nanuk, 2 for the troll cave.
            var level = LevelCanvas("level_2_dialog_", "level_2_end_dialog_", 3, "level_2_goal_1", "level_2_goal_2", "level_2_goal_3");
            var config = level.Config;
            // The starting stock is 30 food, 30 wood, 20 stone, 20 gold and 20 mana, which covers
            // one altar bless (10 mana) and one summon (10 gold) from the start.
            config.start_resorce = Res((level.Food, 30), (level.Wood, 30), (level.Stone, 20), (level.Gold, 20), (level.Mana, 20));
            config.timing = new LevelTimingData { goldTime = 300, silverTime = 120, bronzeTime = 120 };
            config.music = LEVEL_MUSIC_TYPE.MYSTICAL_THEME;
            config.ambient = LEVEL_AMBIENT_TYPE.WIND;
            // Both events must exist before the wiring below targets them, since the frost, arrow,
            // fishing, scenery and finale hang off one of them.
            config.StartLevelEvent = new UnityEvent();
            config.EndLevelEvent = new UnityEvent();

            // Fifteen road points and fourteen edges, given as index pairs into the array. For
            // example, (6, 12) joins (-3, 3) to (0, 3), and (5, 13), (13, 14) run the west road up
            // to (-6, 3), where the troll route starts.
            Waypoints(new[]
            {
                new Vector2(-6, -3), new Vector2(-3, -3), new Vector2(0, -3), new Vector2(3, -3), new Vector2(6, -3),
                new Vector2(-3, 0), new Vector2(-3, 3), new Vector2(0, 0), new Vector2(3, 0), new Vector2(6, 0),
                new Vector2(3, 3), new Vector2(6, 3), new Vector2(0, 3), new Vector2(-6, 0), new Vector2(-6, 3),
            }, (0, 1), (1, 2), (2, 3), (3, 4), (1, 5), (5, 6), (6, 12), (2, 7), (3, 8), (4, 9), (8, 10), (10, 11), (5, 13), (13, 14));
            // The house is at (-7, -3.5) with its door on road point 0 at (-6, -3) and two
            // workers. The hero is the child named hero that House creates, so Find needs that
            // exact name.
            var unit = House(new Vector3(-7, -3.5f), new Vector3(-6, -3), 2);
            var hero = unit.transform.Find("hero").GetComponent<CHero>();
            hero.invisible_wait_state = false;
            hero.UpgradedSprite = Build.Sprite("hero_big_gold");
            // An inactive upgrade_animation sits under the hero's image child, which Character
            // created.
            Build.Obj("upgrade_animation", hero.transform.Find("image")).SetActive(false);
            var awards = Build.Obj("awards").AddComponent<AwardsInterface>();
            // The same AwardsInterface also receives the dome, Nanuk, crystal and trader awards
            // below.
            Build.Wire(hero.OnHeroUpgrade, awards, "ReceiveVelundAward");

            // The magic altar: the hero vanishes into its light and comes back gold; or a magic worker.
            var work = (E_PEOPLE_TYPE.E_WORKER, "work");
            // Stage 0 (bless) costs 10 mana and needs the plain big hero for 2 of work; stage 1
            // (summon) costs 10 gold and one worker. The Wire calls below use these stage indexes.
            var altar = Object<CChoiceObject>("MagickAltar", new Vector3(-3, -2.3f),
                Stage("bless", Res((level.Mana, 10)), Res(), 2, (E_PEOPLE_TYPE.E_HERO_BIG, "work")),
                Stage("summon", Res((level.Gold, 10)), Res(), 1, work));
            // The menu buttons follow the stages in order, and both are one-time.
            ChoiceMenu(altar, ("choice_bless", true), ("choice_summon", true));
            // AddComponent adds a new TeleportFeatures on each call, so away and back are two
            // components on the altar that differ only in the people type they list.
            var away = Teleport(altar.gameObject, E_PEOPLE_TYPE.E_HERO_BIG);
            var back = Teleport(altar.gameObject, E_PEOPLE_TYPE.E_HERO_BIG_GOLD);
            // The hero is sent away when bless starts. At its end the altar upgrades him, and the
            // teleport listing the gold type brings him back.
            Build.Wire(altar.Stages[0].interaction.StartInteraction, away, "TeleportAwayNow");
            Build.Wire(altar.Stages[0].interaction.EndInteraction, altar, "UpgradeEvarand");
            Build.Wire(altar.Stages[0].interaction.EndInteraction, back, "TeleportInGame");
            Build.Wire(altar.Stages[1].interaction.EndInteraction, altar, "AddMagicWorker");

            // Only the gold hero breaks the rune stone, which raises the wood income.
            var rune = Object<CObstacle>("rune_stone", new Vector3(0, -2.3f),
                Stage("break", Res(), Res((level.Stone, 10)), 2, (E_PEOPLE_TYPE.E_HERO_BIG_GOLD, "hammer")));
            // This is the rune stone's reward besides its 10 stone: when the stage ends, the
            // changer adds 5 to wood's bonus income and 50 to its bonus percent.
            var profit = rune.gameObject.AddComponent<ResourseProfitChanger>();
            profit.Resourse = level.Wood;
            Build.Wire(rune.Stages[0].interaction.EndInteraction, profit, "AddBonusIncomeResource", 5);
            Build.Wire(rune.Stages[0].interaction.EndInteraction, profit, "AddBonusIncomePercent", 50);
            var heimdall = (E_PEOPLE_TYPE.E_HAIMDALL, "work");
            // Bifrost and the Heimdall altar take only an E_HAIMDALL worker; both are free and
            // take 1 of work.
            Object<CObstacle>("bifrost", new Vector3(-6, 0.7f), Stage("cross", Res(), Res(), 1, heimdall));
            Object<CChoiceObject>("HeimdallAltar", new Vector3(6, 3.7f), Stage("call", Res(), Res(), 1, heimdall));

            // Ice: the frost freezes the woodpile, then the fishing hole, every half minute.
            var ice = Build.Prefab("ice");
            ice.AddComponent<SpriteRenderer>().sprite = Build.Sprite("ice");
            ice.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.6f);
            var iceBlock = ice.AddComponent<Ice>();
            var particles = Build.Prefab("ice_particles");
            particles.AddComponent<ParticleSystem>();
            Build.Set(iceBlock, "iceParticles", particles);
            Build.Set(iceBlock, "iceBreakSound", new AudioClip { name = "ice_break" });
            // Each chop gives 10 wood, with repeatTimes set to 20.
            var woodpile = Object<CRepeatable>("woodpile", new Vector3(-3, 0.7f), Stage("chop", Res(), Res((level.Wood, 10)), 1, work));
            woodpile.repeatTimes = 20;
            var fishHole = Object<CResource>("fish_hole", new Vector3(0, 0.7f),
                Stage("fish", Res(), Res((level.Food, 15)), 1, (E_PEOPLE_TYPE.E_WORKER, "search")));
            // Finishing the fish stage shuts the hole until the 10 cooldown passes, and the
            // level's end shuts every managed object.
            var fishing = Build.Obj("ice_fishing").AddComponent<CooldownObjectsController>();
            fishing.ManagedObjects = new List<CInteractableObject> { fishHole };
            fishing.Cooldown = 10;
            Build.Wire(fishHole.Stages[0].interaction.EndInteraction, fishing, "ShutdownObjectUntilCooldown", fishHole);
            Build.Wire(config.EndLevelEvent, fishing, "ShutdownAll");
            // A looping 30 chain freezes the woodpile and then the fishing hole, each with the
            // shared ice and time share 1. Each object gets its own CFreezeableObject, and the
            // dome later unfreezes only the woodpile's.
            var frost = Chain("frost", 30, true,
                (woodpile.gameObject.AddComponent<CFreezeableObject>(), "Freeze", ice, 1),
                (fishHole.gameObject.AddComponent<CFreezeableObject>(), "Freeze", ice, 1));
            // Level start calls StartInteraction with 30.
            Build.Wire(config.StartLevelEvent, frost, "StartInteraction", 30f);

            // The brazier: once lit, its flare ring grows and breaks the ice it reaches.
            var brazier = Object<CTriggerInteractable>("brazier", new Vector3(6, 0.7f), Stage("light", Res(), Res(), 0, work));
            brazier.InteractionDisabledTooltip = "brazier_lit";
            // The flare ring is a trigger circle on a child of the brazier and stays inactive
            // until the brazier is reached.
            var flare = Build.Obj("flare_ring", brazier.transform);
            flare.AddComponent<CircleCollider2D>().isTrigger = true;
            flare.AddComponent<ParticleSystem>();
            flare.AddComponent<FlareRing>();
            flare.SetActive(false);
            var torch = brazier.gameObject.AddComponent<CTorch>();
            Darkness("darkness_1", brazier.transform, new Vector3(-1, 1.3f), 0.5f);
            Darkness("darkness_2", brazier.transform, new Vector3(1.8f, 2.2f), 0.5f);
            // On arrival, in this order: light the torch, show the flare, end the worker's job,
            // and set InteractionDisabled through its setter's name, so the brazier is lit only
            // once.
            Build.Wire(brazier.OnArrival, torch, "LightUp");
            Build.Wire(brazier.OnArrival, flare, "SetActive", true);
            Build.Wire(brazier.OnArrival, brazier, "FinishWorking");
            Build.Wire(brazier.OnArrival, brazier, "set_InteractionDisabled", true);

            // The ice dome: clicks crack it through its states; broken, it counts for the first goal and
            // thaws the woodpile.
            var dome = Build.Obj("ice_dome", null, new Vector3(1.2f, 1.6f));
            dome.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
            // There are five crack sprites, state_0 to state_4, and only state_0 shows at the
            // start.
            for (var i = 0; i < 5; i++)
                Build.SpriteObj("state_" + i, dome.transform, "ice_dome_" + i).gameObject.SetActive(i == 0);
            // The dome's time bar runs in manual mode.
            TimeBar(dome.transform).ManualMode = true;
            var domeBehavior = dome.AddComponent<PowerDomeBehavior>();
            domeBehavior.ClicksToBreak = 8;
            domeBehavior.ClickSound = new AudioClip { name = "dome_click" };
            domeBehavior.BreakSound = new AudioClip { name = "dome_crack" };
            // On break, four things happen: the manual sub-objective of goal 0 completes, the
            // igloo award is given, the hero walks to the dome and faces it, and the woodpile
            // thaws. The fishing hole stays in the frost cycle.
            Build.Wire(domeBehavior.OnDomeBreak, Sub<CSubObjectiveManual>(dome, 0), "CompleteSubObjective");
            Build.Wire(domeBehavior.OnDomeBreak, awards, "ReceiveIglooAward");
            Build.Wire(domeBehavior.OnDomeBreak, hero, "MoveToAndRotateFace", dome);
            Build.Wire(domeBehavior.OnDomeBreak, woodpile.GetComponent<CFreezeableObject>(), "Unfreeze");
            // The shards are a root object at the dome's position, inactive until the break, with
            // a 1.5 shatter state and a 0.5 auto-destroy delay.
            var shards = Build.SpriteObj("dome_shards", null, "dome_shards", dome.transform.position).gameObject;
            shards.AddComponent<Animator>().AddState("shatter", 1.5f);
            shards.AddComponent<AnimationAutoDestroy>().delay = 0.5f;
            shards.SetActive(false);
            Build.Wire(domeBehavior.OnDomeBreak, shards, "SetActive", true);
            // An active object named Main Camera must exist at this point, because GameObject.Find
            // returns null otherwise.
            var shake = GameObject.Find("Main Camera").AddComponent<CameraShakeBehavior>();
            shake.Magnitude = 0.2f;
            // A one-shot 1 chain: its first call starts the shaking, and its second, with share 0,
            // stops it.
            Build.Wire(domeBehavior.OnDomeBreak, Chain("quake", 1, false, (shake, "StartShaking", null, 1), (shake, "StopShaking", null, 0)), "StartInteraction");
            // The tutorial arrow points at the dome until it breaks (under a fiftieth scale, as on a canvas).
            var arrow = Build.Obj("tutorial_arrow", Build.Obj("hints").transform);
            // Scaling the hints root to 0.02 makes 50 layout units equal one world unit.
            arrow.transform.parent.localScale = Vector3.one * 0.02f;
            Build.SpriteObj("arrow", arrow.transform, "tutorial_arrow");
            // The arrow is built inactive. Level start shows it and initializes it with the dome
            // as target, and the break hides it again.
            Build.Wire(config.StartLevelEvent, arrow, "SetActive", true);
            Build.Wire(config.StartLevelEvent, arrow.AddComponent<CTutorialArrow>(), "Initialize", dome);
            Build.Wire(domeBehavior.OnDomeBreak, arrow, "SetActive", false);
            arrow.SetActive(false);

            // The Nanuk quest: the trumpet lifts the force place's dome for a while; the hero fights
            // Nanuk there for his fang, with which Nanuk is tamed.
            var fang = Build.Sprite("nanuk_fang");
            var trumpet = Object<CRepairable>("trumpet", new Vector3(3, -2.3f), Stage("blow", Res(), Res(), 1, work));
            var forcePlace = Object<CRepairable>("force_place", new Vector3(6, -2.3f),
                Stage("fight", Res(), Res((fang, 1)), 5, (E_PEOPLE_TYPE.E_HERO_BIG, "attack")));
            // This tooltip shows while the force place cannot be used.
            forcePlace.InteractionDisabledTooltip = "force_place_closed";
            Build.Obj("nanuk_position", forcePlace.transform, new Vector3(0.5f, -0.7f));
            // Nanuk stands at (3, 3), which is road point 10, and only the plain big hero tames
            // him.
            var nanukObject = Object<CObstacle>("nanuk", new Vector3(3, 3),
                Stage("tame", Res((fang, 1)), Res(), 2, (E_PEOPLE_TYPE.E_HERO_BIG, "work")));
            // A dangerWeight of 1 overrides the 0 that Object sets on every object.
            Build.Set(nanukObject, "dangerWeight", 1);
            var nanukAnimator = nanukObject.GetComponentInChildren<Animator>();
            // Idle picks its next animation with the weights 1, 2, 1. Attack randomizes its start
            // and swaps in the nanuk_rage avatar.
            nanukAnimator.AddState("Idle", 1, new RandomNextAnimation { probabilities = new List<float> { 1, 2, 1 } });
            nanukAnimator.AddState("attack", 1, new StartRandomSetting(), new ChangeAvatar { avatar_death = new Avatar { name = "nanuk_rage" } });
            var nanuk = nanukObject.gameObject.AddComponent<Nanuk>();
            nanuk.hero_type = E_PEOPLE_TYPE.E_NANUK;
            nanuk.invisible_wait_state = false;
            // The quest holds the trumpet, the force place, a dome sprite drawn 0.2 in front of
            // it, Nanuk, and a time bar under the force place. A repeat blow costs 20 food, with a
            // timeout of 30.
            var quest = Build.Obj("nanuk_quest").AddComponent<NanukFightQuest>();
            quest.Trumpet = trumpet;
            quest.ForcePlace = forcePlace;
            quest.PowerDome = Build.SpriteObj("force_dome", forcePlace.transform, "force_dome", new Vector3(0, 0, -0.2f)).gameObject;
            quest.Nanuk = nanuk;
            quest.NanukTimeBar = TimeBar(forcePlace.transform);
            quest.TrumpetRepeatPrice = Res((level.Food, 20));
            quest.TrumpetTimeout = 30;
            // The trumpet's end and the force place's start drive the quest. The trumpet also
            // fades the fog beside the force place over 2, and taming completes the quest and
            // grants the Nanuk award.
            Build.Wire(trumpet.Stages[0].interaction.EndInteraction, quest, "OnTrumpetUsed");
            var fog = Build.SpriteObj("fog", null, "fog", new Vector3(6, -1.2f)).gameObject.AddComponent<FadeOutBehavior>();
            fog.FadeOutTime = 2;
            Build.Wire(trumpet.Stages[0].interaction.EndInteraction, fog, "FadeOut");
            Build.Wire(forcePlace.Stages[0].interaction.StartInteraction, quest, "OnForceplaceUsed");
            Build.Wire(nanukObject.Stages[0].interaction.EndInteraction, quest, "CompleteQuest");
            Build.Wire(nanukObject.Stages[0].interaction.EndInteraction, awards, "ReceiveNanukAward");
            // Both the blow stage and the tame stage count toward goal index 1.
            Sub<CSubObjectiveStage>(trumpet.gameObject, 1).TargetStageName = "blow";
            Sub<CSubObjectiveStage>(nanukObject.gameObject, 1).TargetStageName = "tame";

            // Two crystals: both turned left light the bridge, only the first one its glow.
            var crystalA = CrystalObject("crystal_a", new Vector3(-3, 3.7f));
            var crystalB = CrystalObject("crystal_b", new Vector3(0, 3.7f));
            var bridge = Build.SpriteObj("light_bridge", null, "light_bridge", new Vector3(-1.4f, 3.4f)).gameObject;
            var glow = Build.SpriteObj("crystal_glow", null, "crystal_glow", new Vector3(-3, 4.6f)).gameObject;
            bridge.SetActive(false);
            glow.SetActive(false);
            var crystals = Build.Obj("crystals").AddComponent<CrystalsStateMachine>();
            crystals.ManagedObjects = new List<GameObject> { bridge, glow };
            // State 0 needs both crystals LEFT and shows the bridge. State 1 needs only crystal A
            // LEFT and shows the glow. State 2 has no conditions and shows nothing.
            crystals.States = new List<CrystalStateMachineState>
            {
                CrystalsState(new[] { bridge }, (crystalA, Crystal.CrystalStates.LEFT), (crystalB, Crystal.CrystalStates.LEFT)),
                CrystalsState(new[] { glow }, (crystalA, Crystal.CrystalStates.LEFT)),
                CrystalsState(new GameObject[0]),
            };
            // Reaching state 0 gives the star award and sends the hero to the bridge.
            Build.Wire(crystals.States[0].OnStateActivated, awards, "ReceiveStarAward");
            Build.Wire(crystals.States[0].OnStateActivated, hero, "MoveTo", bridge);
            // The dial over the first crystal turns with it, between its two buttons.
            var dialBase = crystalA.transform.parent;
            Build.Obj("Button<", dialBase, new Vector3(-0.8f, 1.2f));
            Build.Obj("Button|", dialBase, new Vector3(0.8f, 1.2f));
            var dial = Build.SpriteObj("dial", dialBase, "crystal_dial", new Vector3(0, 1.2f)).gameObject;
            Build.Obj("left", dial.transform);
            Build.Obj("right", dial.transform);
            var dialAnimator = dial.AddComponent<MiddleImageAnimator>();
            Build.Set(dialAnimator, "RotationSpeed", 2f);
            // Turning left (stage 0) sets the dial's first state to 0; turning right (stage 1)
            // sets it to 2.
            Build.Wire(dialBase.GetComponent<CChoiceObject>().Stages[0].interaction.EndInteraction, dialAnimator, "SetFirstState", 0);
            Build.Wire(dialBase.GetComponent<CChoiceObject>().Stages[1].interaction.EndInteraction, dialAnimator, "SetFirstState", 2);

            // The trader: each exchange counts toward the trade award.
            var trader = Object<CChoiceObject>("trader", new Vector3(3, 0.7f),
                Stage("trade_wood", Res((level.Wood, 20)), Res((level.Gold, 10)), 1, work),
                Stage("trade_food", Res((level.Food, 20)), Res((level.Mana, 10)), 1, work));
            ChoiceMenu(trader, ("choice_trade_wood", false), ("choice_trade_food", false));
            // Every finished exchange, of either kind, adds one trader collectable.
            foreach (var stage in trader.Stages)
                Build.Wire(stage.interaction.EndInteraction, awards, "AddTraderExchangeCollectable");

            // The snowdrift on the road to the first crystal slows the workers who cross it.
            var drift = Build.SpriteObj("snowdrift", null, "snowdrift", new Vector3(-3, 1.8f)).gameObject;
            drift.AddComponent<BoxCollider2D>();
            drift.AddComponent<SlowSource>();

            // The troll cave sends a troll along its route (a hero fights it) until the hero wrecks it.
            var troll = Enemy("troll", 2);
            troll.transform.position = new Vector3(-6, 3.7f);
            var cave = Object<CEnemyBuilding>("troll_cave", new Vector3(-6, 3.7f),
                Stage("destroy", Res(), Res(), 3, (E_PEOPLE_TYPE.E_HERO_BIG, "attack")));
            cave.enemyPrefrab = troll;
            // The points read as offsets from the cave, as EnemyGenerator's route does: (-6, 3.7)
            // + (0, -0.7) = (-6, 3), which is road point 14, then (-6, 0), which is road point 13.
            cave.GetComponent<Graph>().points = new[] { new Vector3(0, -0.7f), new Vector3(0, -3.7f) }
                .Select(p => new GraphVertice { point = p }).ToList();
            // Destroying the cave counts toward goal index 2.
            Sub<CSubObjectiveStage>(cave.gameObject, 2).TargetStageName = "destroy";

            // A countdown on the canvas, for the scripts to start.
            Build.Text("Text", Build.Rect("countdown", level.Canvas, new Vector2(700, 420)).gameObject.AddComponent<CountDownTimer>().transform);

            Scenery(level);

            // The end: the heroes walk to the finish point, then dance.
            var finish = Build.Obj("finish_point", null, new Vector3(-1.2f, -3.8f));
            var finale = Chain("finale", 6, false, (unit, "SendBrothersToFinishPoint", finish, 1), (unit, "BrothersEndLevelDance", null, 0));
            Build.Wire(config.EndLevelEvent, finale, "StartInteraction");
        }

        // The scenery: the raven flies round its perches calling, the sled rides once and the vane
        // turns after it; the totem, the aurora, the ice wall, the birds, the 3D background with its
        // water, and the view the arrows scroll, opened by its toggle.
        private static void Scenery(Level level)
        {
            // The raven and sled chains and the aurora start from this level-start event.
            var start = level.Config.StartLevelEvent;
            var raven = Build.SpriteObj("raven", null, "raven", new Vector3(-8, 4.6f)).gameObject;
            var flying = raven.AddComponent<Moover>();
            flying.speed = 4;
            var caw = raven.AddComponent<AnimationAudioHelper>();
            caw.AudioClips = new List<AudioClip> { new AudioClip { name = "raven_caw" } };
            // Four perches, and perch_0 equals the raven's start, so each loop ends where it
            // began.
            var perches = Marks("perch_", new Vector3(-8, 4.6f), new Vector3(-2, 4.2f), new Vector3(4, 4.6f), new Vector3(8, 4));
            // A looping 20 chain: fly to perch 1, caw with share 0, then use the rotation and Z
            // variants to reach perches 2 and 3 and return to perch 0. It is started with 20.
            Build.Wire(start, Chain("raven_flight", 20, true, (flying, "FlyTo", perches[1], 1), (caw, "StartSound", 0, 0),
                (flying, "RotationFlyToZ", perches[2], 1), (flying, "FlyToZ", perches[3], 1), (flying, "RotationFlyTo", perches[0], 1)), "StartInteraction", 20f);

            // The sled starts at (-8, -4.6), the same spot as stop_0.
            var sled = Build.SpriteObj("sled", null, "sled", new Vector3(-8, -4.6f)).gameObject;
            var sliding = sled.AddComponent<Moover>();
            sliding.speed = 2;
            var jumping = sled.AddComponent<TransformMoover>();
            jumping.Speed = 2;
            sled.AddComponent<MoveCurves>();
            // The vane is at (8, -4.6), and its Moover turns at speed 90.
            var vane = Build.SpriteObj("weather_vane", null, "weather_vane", new Vector3(8, -4.6f)).gameObject.AddComponent<Moover>();
            vane.speed = 90;
            var stops = Marks("stop_", new Vector3(-8, -4.6f), new Vector3(-3, -4.6f), new Vector3(1, -4.2f), new Vector3(5, -4.6f));
            // A one-shot 16 chain: slide to stop 1 while the vane turns toward it (share 0), go on
            // to stop 2, jump to stop 3, then move back to stop 0.
            Build.Wire(start, Chain("sled_ride", 16, false, (sliding, "MoveTo", stops[1], 1), (vane, "RotationTo", stops[1], 0),
                (sliding, "MoveToZ", stops[2], 1), (jumping, "JumpTo", stops[3], 1), (jumping, "MoveTo", stops[0], 1)), "StartInteraction", 16f);

            var totem = Build.Obj("totem", null, new Vector3(-7.5f, 1.8f));
            var totemImage = HitImage(totem.transform, "totem");
            // Pointer enter highlights the totem in white and makes it jump; pointer exit restores
            // its normal color.
            Build.OnPointer(totem, EventTriggerType.PointerEnter, totemImage, "Highlight", Color.white);
            Build.OnPointer(totem, EventTriggerType.PointerEnter, totemImage, "JumpEffect");
            Build.OnPointer(totem, EventTriggerType.PointerExit, totemImage, "SetNormalColor");

            var aurora = Build.SpriteObj("aurora", null, "aurora_1", new Vector3(0, 5)).gameObject.AddComponent<CImageHolder>();
            // Range(1, 4) yields 1 to 4, so the holder cycles aurora_1 to aurora_4, and level
            // start calls AutoUpdate with 6.
            aurora.Sprites = Enumerable.Range(1, 4).Select(i => Build.Sprite("aurora_" + i)).ToList();
            Build.Wire(start, aurora, "AutoUpdate", 6f);

            var wall = Build.SpriteObj("ice_wall", null, "ice_wall", new Vector3(-7.5f, -1.2f));
            // Wall gets the renderer and a polygon collider cut to Shape at scale 1.
            var wallShape = wall.gameObject.AddComponent<Wall>();
            wallShape.spriteRenderer = wall;
            wallShape.polygonCollider = wall.gameObject.AddComponent<PolygonCollider2D>();
            wallShape.polygonCollider.points = Shape(1);

            Build.Set(Build.SpriteObj("bird", Build.Obj("birds").transform, "bird").gameObject.AddComponent<BaseBird>(), "_speed", 2f);
            Build.SpriteObj("eagle", null, "eagle").gameObject.AddComponent<CBird_3D>().speed = 3;
            // The background sits at z 20, and its BG Camera sits 30 units back in local space.
            var background = Build.Obj("bg", null, new Vector3(0, 0, 20));
            background.AddComponent<BG>();
            var bg3d = Build.Obj("bg_3d", background.transform);
            Build.Obj("BG Camera", bg3d.transform, new Vector3(0, 0, -30)).AddComponent<Camera>();
            var water = Build.Obj("water", bg3d.transform, new Vector3(0, -4.5f));
            water.AddComponent<Renderer>();
            // Four 4x4 textures, water_1 to water_4, serve as the water frames. The whole 3D
            // background is left inactive.
            water.AddComponent<BGWaterAnimator>().AnimationTextures = Enumerable.Range(1, 4).Select(i => new Texture2D(4, 4) { name = "water_" + i }).ToArray();
            bg3d.SetActive(false);

            var view = Build.Image("view", level.Canvas, "view_frame").gameObject;
            view.AddComponent<ScrollRect>();
            Build.Image("panorama", view.transform, "panorama");
            var move = view.AddComponent<MoveImage>();
            // Each arrow moves the panorama while the pointer is over it: enter calls that side's
            // method, and exit calls StopMove.
            foreach (var (side, method) in new[] { ("left", "LeftMove"), ("right", "RightMove"), ("up", "UpMove"), ("down", "DownMove") })
            {
                var arrow = Build.Image(side, view.transform, "arrow_" + side).gameObject;
                Build.OnPointer(arrow, EventTriggerType.PointerEnter, move, method);
                Build.OnPointer(arrow, EventTriggerType.PointerExit, move, "StopMove");
            }
            view.SetActive(false);
            var toggle = Build.Toggle<ToggleSpriteSwap>("view_toggle", level.Canvas);
            toggle.StateOnSprite = Build.Sprite("toggle_on");
            // The toggle's value change is wired to the view's SetActive with no fixed argument.
            Build.Wire(toggle.onValueChanged, view, "SetActive");
        }

        private static Transform[] Marks(string name, params Vector3[] positions)
        {
            // Creates one root object per position, named with its index. For example,
            // Marks("stop_", a, b) gives stop_0 at a and stop_1 at b, so entry i of the array is
            // mark i.
            return positions.Select((p, i) => Build.Obj(name + i, null, p).transform).ToArray();
        }

        /// <summary>A concave hexagon (two notches), scaled: the shape the darkness and the ice wall are cut to.</summary>
        public static Vector2[] Shape(float scale)
        {
            // Every point is multiplied by scale. At 0.5, as the darkness uses, (-2, -1.2) becomes
            // (-1, -0.6). The notches are the inward points (0, -0.4) and (0, 0.6).
            return new[] { new Vector2(-2, -1.2f), new Vector2(0, -0.4f), new Vector2(2, -1.2f), new Vector2(1.6f, 1), new Vector2(0, 0.6f), new Vector2(-1.4f, 1.1f) }
                .Select(p => p * scale).ToArray();
        }

        // A patch of darkness the torch drives away, its sprite cut to its polygon collider.
        private static void Darkness(string name, Transform parent, Vector3 pos, float scale)
        {
            var image = Build.Obj(name, parent, pos).AddComponent<SpriteRenderer>();
            // The sprite is a new 512x288 texture with a centred pivot, and its renderer starts
            // disabled.
            image.sprite = Sprite.Create(new Texture2D(512, 288), new UnityEngine.Rect(0, 0, 512, 288), new Vector2(0.5f, 0.5f));
            image.sprite.name = "darkness";
            image.enabled = false;
            var darkness = image.gameObject.AddComponent<Darkness>();
            darkness.spriteRenderer = image;
            // Darkness gets the same renderer and a collider cut to Shape(scale).
            darkness.polygonCollider = image.gameObject.AddComponent<PolygonCollider2D>();
            darkness.polygonCollider.points = Shape(scale);
        }

        /// <summary>A ChainOfInteraction: one event a call (target.method(arg)), each with its share of fullTime.</summary>
        public static ChainOfInteraction Chain(string name, float fullTime, bool loop, params (Object target, string method, object arg, float time)[] calls)
        {
            // Every call makes a new root object named name.
            var chain = Build.Obj(name).AddComponent<ChainOfInteraction>();
            chain.FullTime = fullTime;
            chain.IsLoop = loop;
            // Each call gets one UnityEvent wired with that call's arg, null when there is none,
            // as for StopShaking. Interactions and Times are parallel arrays in the calls' order.
            chain.Interactions = calls.Select(c =>
            {
                var call = new UnityEvent();
                Build.Wire(call, c.target, c.method, c.arg);
                return call;
            }).ToArray();
            chain.Times = calls.Select(c => c.time).ToArray();
            return chain;
        }

        private static TeleportFeatures Teleport(GameObject go, E_PEOPLE_TYPE hero)
        {
            var teleport = go.AddComponent<TeleportFeatures>();
            teleport.PeoplesType = new List<E_PEOPLE_TYPE> { hero };
            return teleport;
        }

        // A crystal a worker turns left or right (a choice object; the Crystal is on its image).
        private static Crystal CrystalObject(string name, Vector3 pos)
        {
            // Two 0.5 stages for one worker: turn_left is stage 0 and turn_right is stage 1. The
            // buttons are not one-time, so a crystal can be turned again.
            var obj = Object<CChoiceObject>(name, pos,
                Stage("turn_left", Res(), Res(), 0.5f, (E_PEOPLE_TYPE.E_WORKER, "work")),
                Stage("turn_right", Res(), Res(), 0.5f, (E_PEOPLE_TYPE.E_WORKER, "work")));
            ChoiceMenu(obj, ("choice_left", false), ("choice_right", false));
            // The image is the child that HitImage made. The sprites go right, middle, left, at
            // indexes 0 to 2.
            var crystal = obj.transform.Find("image").gameObject.AddComponent<Crystal>();
            crystal.Sprites = new[] { "right", "middle", "left" }.Select(s => Build.Sprite("crystal_" + s)).ToList();
            Build.Wire(obj.Stages[0].interaction.EndInteraction, crystal, "TurnLeft");
            Build.Wire(obj.Stages[1].interaction.EndInteraction, crystal, "TurnRight");
            return crystal;
        }

        private static CrystalStateMachineState CrystalsState(GameObject[] shown, params (Crystal crystal, Crystal.CrystalStates state)[] conditions)
        {
            // With no conditions, the CrystalStates list is empty, as in the third state above.
            return new CrystalStateMachineState
            {
                CrystalStates = conditions.Select(c => new CrystalState { Crystal = c.crystal, State = c.state }).ToList(),
                ActiveGameObjects = shown.ToList(),
            };
        }
    }
}
