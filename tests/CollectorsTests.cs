/*
 * Drives the extras scene (CollectorsContent) and the model viewer through PlayHarness. It checks
 * panel switching and the music panel's play, chaining and save to the audio folder. It checks the
 * owls, the characters, the level walkthroughs and the award tiles with their colours and
 * progress. Most tests enter through the Extras helper, which sets the edition on the shared
 * config before the menu is loaded again. The model viewer test runs in a temporary working folder
 * so that it can drop newer texture files under assets/textures.
 */
using System;
using System.IO;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The collector's content and the model viewer, driven through the scenes play/ builds, and the rules they rest on.</summary>
    public class CollectorsTests
    {
        private static CAwardsController Awards => GameController.Instance.GetAwardsController();

        /// <summary>The extras as a player of this edition opens them: from the main menu's Extras in collector mode.</summary>
        private static PlayHarness Extras(bool collector = true)
        {
            var h = new PlayHarness("MainMenuScene");
            MapTests.Config._buildsType = collector ? BUILDS_TYPE.COLLECTORS_EDITION : BUILDS_TYPE.STANDARD;
            h.Do(collector ? "scene MainMenuScene" : "scene CollectorsContent", collector ? "click Extras" : "");
            Assert.True(h.WaitScene("CollectorsContent"));
            return h;
        }

        /// <summary>The active children of parent.</summary>
        private static string[] Shown(PlayHarness h, string parent)
        {
            var transform = h.Find(parent).transform;
            // Unity leaves inactive objects out of GetComponentsInChildren by default. The parent
            // check keeps direct children only and drops the parent itself.
            return transform.GetComponentsInChildren<Transform>().Where(t => t.parent == transform).Select(t => t.name).ToArray();
        }

        private static string Playing(PlayHarness h)
        {
            var source = h.Get<AudioSource>("MusicPanel");
            // Null means the music panel plays nothing.
            return source.isPlaying ? source.clip.name : null;
        }

        /// <summary>
        /// The game's own music plays on the AudioSource of the controller's object.
        /// </summary>
        private static bool GameMusic => GameController.Instance.GetComponent<AudioSource>().isPlaying;

        [Fact]
        public void PanelsShowOneAtATimeTheCollectorsOnesOnlyInThatEditionAndBackGoesToTheMenu()
        {
            using (var h = Extras())
            {
                // At the start only the awards panel is shown among the panels.
                Assert.Equal(new[] { "Background", "AwardsPanel", "Buttons" }, Shown(h, "CollectorsCanvas"));
                h.Do("click Guide");
                Assert.Equal(new[] { "Background", "GuidePanel", "Buttons" }, Shown(h, "CollectorsCanvas"));
                h.Do("click BackButton");
                Assert.True(h.WaitScene("MainMenuScene"));
            }
            using (var h = Extras(false))
                Assert.Equal(new[] { "Awards", "BackButton" }, Shown(h, "Buttons"));
        }

        [Fact]
        public void ATrackPlaysInsteadOfTheGameMusicOneAtATimeAndIsSavedToTheAudioFolder()
        {
            using var h = Extras();
            GameController.Instance.GetSoundManager().StartMusicClip(LEVEL_MUSIC_TYPE.MAIN_THEME);
            // "Track(Clone)[n]" is the n-th clone counted from 1, as the FindIndex(...) + 1 paths
            // below also assume.
            h.Do("click Music", "click Track(Clone)[1]/Play");
            Assert.Equal(("village_theme", false), (Playing(h), GameMusic));
            h.Do("click Track(Clone)[2]/Play");
            // Starting a second track stops the first and turns off its toggle.
            Assert.Equal(("grunland_theme", false), (Playing(h), h.Get<Toggle>("Track(Clone)[1]/Play").isOn));
            h.Do("click Track(Clone)[2]/Play");
            // Clicking the playing track again stops it, and the game music resumes.
            Assert.Equal((null, true), (Playing(h), GameMusic));
            // Clicking Owls leaves the music panel while track 3 plays, and the game music comes
            // back.
            h.Do("click Track(Clone)[3]/Play", "click Owls");       // leaving the panel
            Assert.True(GameMusic);

            h.Do("click Music", "click Track(Clone)[2]/Save");
            var folder = GameController.Instance.AudioSavePath;
            // The saved copy must match the streaming asset byte for byte. The folder is joined by
            // plain concatenation, so AudioSavePath is expected to end with a separator.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "Music", "grunland_theme.mp3")), File.ReadAllBytes(folder + "grunland_theme.mp3"));
            Assert.Equal(Engine.Text("file_saved_to_folder").Replace("{0}", folder), h.Get<Text>("SimpleMessagePanel").text);
        }

        [Theory]
        [InlineData(1, "grunland_theme")]
        [InlineData(3, "village_theme")]
        public void RuleATrackThatEndsStartsTheNextAfterTheLastTheFirst(int track, string next)
        {
            using var h = Extras();
            h.Do("click Music", "click Track(Clone)[" + track + "]/Play", "wait 5.1");
            Assert.Equal(next, Playing(h));
            Assert.False(h.Get<Toggle>("Track(Clone)[" + track + "]/Play").isOn);
        }

        [Fact]
        public void OwlsCollectedInALevelShowTheirPictureTheOthersTheNotCollectedOne()
        {
            using var h = Extras();
            GameController.Instance.GetProfileManager().SetCommonProperty("owl_2", 1);    // as a level's CollectableOwl does
            h.Do("click Owls");
            var owls = h.Find("OwlsPanel").GetComponentsInChildren<Image>().Select(i => i.sprite.name);
            // Only owl 2 was set, so owls 1 and 3 show their empty pictures.
            Assert.Equal(new[] { "owl_1_empty", "owl_2", "owl_3_empty" }, owls);
        }

        [Fact]
        public void RuleCharactersStepWithinTheirEnds()
        {
            using var h = Extras();
            // Previous on the first character stays at 1/3. Three clicks on Next from 1 reach 3
            // and stop there at 3/3.
            h.Do("click Characters", "click Previous");
            Assert.Equal(("1/3", "character_1"), (h.Get<Text>("Counter").text, h.Get<Image>("Picture").sprite.name));
            Assert.Equal(Engine.Text("character_1_name") + " - " + Engine.Text("character_1_desc"), h.Get<Text>("Description").text);
            h.Do("click Next", "click Next", "click Next");
            Assert.Equal(("3/3", "character_3"), (h.Get<Text>("Counter").text, h.Get<Image>("Picture").sprite.name));
        }

        [Fact]
        public void TheGuideStartsAtLevel1AndEachButtonShowsItsWalkthroughFromTheTop()
        {
            using var h = Extras();
            // The short wait lets the guide panel set up its first level before the checks.
            h.Do("click Guide", "wait 0.1");
            Assert.True(h.Get<Toggle>("Level1").isOn);
            Assert.StartsWith("Level 1", h.Get<Text>("Scroll/Text").text);
            // The scrollbar is moved off the top so that the later value of 1 shows the new
            // walkthrough reset the scroll.
            h.Get<Scrollbar>("Scrollbar").value = 0;
            h.Do("click Level2", "click Level2");                                         // the one on stays on
            Assert.Equal((false, true, "toggle_on"), (h.Get<Toggle>("Level1").isOn, h.Get<Toggle>("Level2").isOn, h.Get<Image>("Level2").sprite.name));
            Assert.Equal(Resources.Load<WalkthroughItem>("Walkthroughs/Level2").GetWalkthroughText(), h.Get<Text>("Scroll/Text").text);
            Assert.Equal(("walkthrough_2", 1f), (h.Get<Image>("Screenshot").sprite.name, h.Get<Scrollbar>("Scrollbar").value));
        }

        [Fact]
        public void RuleAWalkthroughListsGoalsWithTheirNumbersTheCommentAndStepsFrom1()
        {
            Engine.Fresh();
            var n = Environment.NewLine;
            // The walkthrough reads as follows: the title and a blank line, then the Goals heading
            // and each goal after " - ". The second goal is the food goal with {0} set to 60. A
            // blank line and the comment follow, then five steps numbered from 1 as "i) ".
            var expected = "Level 1" + n + n + Engine.Text("Goals") + n
                + " - " + Engine.Text("level_1_goal_1") + n + " - " + Engine.Text("goal_food").Replace("{0}", "60") + n + " - " + Engine.Text("level_1_goal_3") + n + n
                + Engine.Text("walkthrough_comment_1") + n
                + string.Concat(Enumerable.Range(1, 5).Select(i => i + ") " + Engine.Text("walkthrough_step_1_" + i) + n));
            Assert.Equal(expected, Resources.Load<WalkthroughItem>("Walkthroughs/Level1").GetWalkthroughText());
        }

        [Fact]
        public void AwardsListEveryAwardCompletedOnesInFullColourRefreshedWhenShownAgain()
        {
            using var h = Extras();
            var tiles = h.Find("AwardsPanel").GetComponentsInChildren<Award>();
            // One tile per award, in the controller's order, each named by its NameKey text.
            Assert.Equal(Awards.Awards.Select(a => Engine.Text(a.NameKey)), tiles.Select(t => t.transform.Find("name").GetComponent<Text>().text));
            Assert.Equal(Engine.Text("ach_boost_desc"), h.Get<Text>("Award(Clone)[1]/text").text);
            var igloo = "Award(Clone)[" + (Awards.Awards.FindIndex(a => a.Type == AwardType.IGLOO) + 1) + "]";
            var image = h.Get<Image>(igloo + "/Image");
            var grey = image.color;
            // Igloo is not yet complete, so its picture is tinted rather than white.
            Assert.NotEqual(Color.white, grey);
            h.Do("hover " + igloo);
            // Hovering makes the picture nearly transparent, and leaving restores the same tint.
            Assert.True(image.color.a < 0.2f);
            h.Do("unhover " + igloo);
            Assert.Equal(grey, image.color);

            Awards.ReceiveAward(AwardType.IGLOO);
            // Switching to another panel and back rebuilds the tiles, so the newly received award
            // shows in full colour.
            h.Do("click Music", "click Awards", "hover " + igloo);
            Assert.Equal(Color.white, image.color);
        }

        [Fact]
        public void AwardsShownAgainAfterADifficultyChangeFollowTheProfile()
        {
            using var h = Extras();
            GameController.Instance.GetProfileManager().CurrentProfileDifficulty = DIFFICULTY_NAMES.HARD;   // the awards are reloaded
            Awards.ReceiveAward(AwardType.IGLOO);
            h.Do("click Music", "click Awards");
            Assert.Equal(Color.white, h.Get<Image>("Award(Clone)[" + (Awards.Awards.FindIndex(a => a.Type == AwardType.IGLOO) + 1) + "]/Image").color);
        }

        [Theory]
        [InlineData(AwardType.GHOST_1, "")]
        [InlineData(AwardType.GHOST_30, "1/30")]
        public void RuleAnAwardShowsItsProgressOnlyWhenItNeedsMoreThanOneItem(AwardType type, string progress)
        {
            using var h = Extras();
            Awards.AddAwardCollectableProgress(AwardCollectableType.SCARED_BY_ENEMY);
            h.Do("click Music", "click Awards");
            var result = h.Get<Text>("Award(Clone)[" + (Awards.Awards.FindIndex(a => a.Type == type) + 1) + "]/result").text;
            // GHOST_1 needs one item and shows no progress. GHOST_30 shows 1/30 in the "Collected"
            // text after the single step.
            Assert.Equal(progress == "" ? "" : Engine.Text("Collected").Replace("{0}", progress), result);
        }

        [Fact]
        public void TheModelViewerShowsOneModelTurnsItAndReloadsItsNewerTextureFiles()
        {
            var cwd = Directory.GetCurrentDirectory();
            // The viewer looks for assets/textures under the working folder, so the test runs in a
            // temporary one. The finally block restores the old folder and deletes the temporary
            // one.
            var dir = Directory.CreateTempSubdirectory("viewer-").FullName;
            Directory.SetCurrentDirectory(dir);
            try
            {
                using var h = new PlayHarness("ModelViewer");
                int Width(string part) => h.Find("3D/" + part).GetComponent<Renderer>().material.mainTexture.width;
                Assert.Equal(new[] { "Viking" }, Shown(h, "3D"));
                // Each texture the shown model uses is listed on its own line.
                Assert.Equal("viking_body\nweapons\n", h.Get<Text>("UsingTextures").text);
                h.Do("key LeftArrow");
                // One frame of LeftArrow turns the model by between 0.5 and 1 degree.
                Assert.InRange(h.Find("3D/Viking").transform.localRotation.eulerAngles.y, 0.5f, 1f);
                h.Do("click Models", "click Item 1: Dwarf");
                Assert.Equal(new[] { "Dwarf" }, Shown(h, "3D"));
                Assert.Equal("dwarf_body\n", h.Get<Text>("UsingTextures").text);

                Directory.CreateDirectory("assets/textures");
                var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
                foreach (var name in new[] { "dwarf_body", "viking_body" })
                {
                    File.WriteAllBytes("assets/textures/" + name + ".png", png);
                    // Each file's time is set a second ahead so it counts as newer than the
                    // texture already loaded.
                    File.SetLastWriteTime("assets/textures/" + name + ".png", DateTime.Now.AddSeconds(1));
                }
                h.Do("focus");
                // On focus the shown Dwarf picks up its new file, while the hidden Viking still
                // has its old width of 4.
                Assert.Equal((1, 4), (Width("Dwarf/dwarf_body"), Width("Viking/viking_body")));
                h.Do("click Models", "click Item 0: Viking");
                // Showing Viking again loads its newer file too.
                Assert.Equal(1, Width("Viking/viking_body"));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(dir, true);
            }
        }
    }
}
