/*
 * Drives the startup path through the scenes that play/ builds, using PlayHarness: logo splash,
 * loading screen, main menu buttons, difficulty panel, credits, fullscreen choice and the scene
 * chosen after a level. Each test opens its own harness with a using declaration, so the engine is
 * reset and the temporary data directory removed when the test ends. Timings are given in game
 * seconds that the harness advances frame by frame.
 */
using System.IO;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The start's jobs, driven through the scenes play/ builds, and the rules they rest on.</summary>
    public class StartTests
    {
        /// <summary>
        /// The logo list the splash reads; one test moves it aside to run without logos.
        /// </summary>
        private static string LogosXml => Path.Combine(Application.streamingAssetsPath, "Logos", "Logos.xml");

        [Fact]
        public void SplashFadesEachLogoThenSkippableOneEndsOnAKeyThenLoadingThenMenu()
        {
            using var h = new PlayHarness();
            var logo = h.Get<Image>("LogoCanvas/Logo");
            h.Do("wait 1");                                 // Start adds 0.5 s before the first fade-in (1 s)
            // At 1 s the first fade is halfway through: 0.5 s delay plus 0.5 s of a 1 s fade, so
            // alpha is near 0.5.
            Assert.InRange(logo.color.a, 0.3f, 0.7f);
            Assert.NotNull(logo.sprite);
            h.Do("wait 1.5", "key Space");                  // the first logo is not skippable
            Assert.Equal("LogoScene", h.Scene);
            Assert.True(logo.color.a >= 1);
            h.Do("wait 2.2");                               // 2 s shown + 2 x 1 s fades (+0.5 s); now the second logo
            Assert.Equal("LogoScene", h.Scene);
            h.Do("key Space");                              // skippable
            // A 0.1 s limit means the scene change must follow the key within a few frames.
            Assert.True(h.WaitScene("LoadingScene", 0.1f));
            Assert.True(h.WaitScene("MainMenuScene"));
        }

        [Fact]
        public void WithoutLogosItGoesStraightOnOnceTheResolutionCheckIsDone()
        {
            var aside = LogosXml + ".aside";
            // The file is moved back in the finally block, so later tests still find it even if an
            // assertion fails.
            File.Move(LogosXml, aside);
            try
            {
                using var h = new PlayHarness();
                var resolution = GameController.Instance.GetScreenResolutionController();
                resolution.StopAllCoroutines();                             // as if the check were still running
                resolution.IsCheckWindowHeightCoroutineFinished = false;
                h.Do("wait 1");
                Assert.Equal("LogoScene", h.Scene);
                // Once the flag is set, the next frames must leave LogoScene without any logo.
                resolution.IsCheckWindowHeightCoroutineFinished = true;
                Assert.True(h.WaitScene("LoadingScene", 0.1f));
                Assert.True(h.WaitScene("MainMenuScene"));
            }
            finally
            {
                File.Move(aside, LogosXml);
            }
        }

        [Fact]
        public void LoadingFillsTheBarShowsAHintAndOpensAMenuWhenLoaded()
        {
            using var h = new PlayHarness("MainMenuScene");
            GameController.Instance.GetSceneManager().MoveToScene("AllCartoon", false);
            h.Do("wait 0.1");
            Assert.Equal("LoadingScene", h.Scene);
            var bar = h.Get<Image>("ProgressBar");
            // After 0.1 s the bar must be partly filled, neither empty nor full.
            Assert.InRange(bar.fillAmount, 0.01f, 0.99f);
            Assert.NotEqual("", h.Get<Text>("Hint").text);
            Assert.DoesNotContain("loading_hint_", h.Get<Text>("Hint").text);  // the strings file has the hints
            Assert.True(h.WaitScene("AllCartoon", 3));
        }

        [Fact]
        public void LoadingALevelWaitsForAKey()
        {
            using var h = new PlayHarness("MainMenuScene");
            // Registers a scene under a level name; MoveToScene takes the level number, 99, from
            // that name.
            EngineHost.RegisterScene("Level_99", () => new GameObject("LevelRoot"));
            GameController.Instance.GetSceneManager().MoveToScene("Level_99", false);
            Assert.Equal(99, GameController.Instance.CurrentLevelNumber);
            // After 5 s the bar is full and the loading scene stays, waiting for a key, until
            // Return is pressed.
            h.Do("wait 5");
            Assert.Equal("LoadingScene", h.Scene);
            Assert.Equal(1, h.Get<Image>("ProgressBar").fillAmount);
            Assert.Contains("PressKey", h.Do("show ProgressBar"));
            h.Do("key Return");
            Assert.True(h.WaitScene("Level_99", 0.1f));
        }

        [Theory]
        [InlineData("Continue", "MapScene")]
        [InlineData("NewGame", "MapScene")]
        [InlineData("Cartoons", "AllCartoon")]
        public void EachMenuButtonReachesItsScene(string button, string scene)
        {
            using var h = new PlayHarness("MainMenuScene");
            // NewGame must reset the level to 1, while Continue and Cartoons keep the 5 set here.
            GameController.Instance.CurrentLevelNumber = 5;
            // A successful click prints nothing; hidden buttons print "not active" instead.
            Assert.Equal("", h.Do("click " + button));
            Assert.Equal("LoadingScene", h.Scene);
            Assert.True(h.WaitScene(scene));
            Assert.Equal(button == "NewGame" ? 1 : 5, GameController.Instance.CurrentLevelNumber);
        }

        [Fact]
        public void CollectorButtonsAreHiddenInTheStandardEditionAndQuitEndsTheHost()
        {
            using var h = new PlayHarness("MainMenuScene");
            Assert.Contains("not active", h.Do("click BonusChapter"));
            Assert.Contains("not active", h.Do("click Extras"));
            h.Do("click Quit");
            Assert.True(Play.Host.Done);
        }

        [Fact]
        public void WelcomeLineNamesTheProfile()
        {
            using var h = new PlayHarness("MainMenuScene");
            h.Do("wait 0.1");
            var name = GameController.Instance.GetProfileManager().CurrentProfileName;
            Assert.False(string.IsNullOrEmpty(name));
            Assert.Contains(name, h.Get<Text>("ProfileName").text);
            var old = h.Get<Text>("ProfileName");
            // Reloads the menu. After the profile event the old Text must stay empty while the new
            // menu's Text shows the name.
            h.Do("scene MainMenuScene", "wait 0.1");
            old.text = "";
            GameController.Instance.GetProfileManager().OnUserProfileChanged.Invoke();
            Assert.Equal("", old.text);                     // the menu left behind no longer follows the profile
            Assert.Contains(name, h.Get<Text>("ProfileName").text);
        }

        [Fact]
        public void ChosenDifficultyIsKeptAcrossARestart()
        {
            using var h = new PlayHarness("MainMenuScene");
            h.Do("click Difficulty");
            // While the difficulty panel is open, Continue is not interactable.
            Assert.Contains("Continue image=button (not interactable)", h.Do("show MainPanel"));
            Assert.True(h.Get<Toggle>("Normal").isOn);
            h.Do("click Easy", "click Hard", "click Hard"); // one choice at a time: Easy goes off, Hard stays on
            Assert.Equal((false, true), (h.Get<Toggle>("Easy").isOn, h.Get<Toggle>("Hard").isOn));
            h.Do("click Ok");
            Assert.False(h.Find("GameModePanel").activeSelf);
            // The restarted harness shares DataDir but does not own it. Both are disposed at the
            // end, "again" first, and only h deletes the directory.
            using var again = h.Restart("MainMenuScene");
            Assert.Equal(DIFFICULTY_NAMES.HARD, GameController.Instance.GetProfileManager().CurrentProfileDifficulty);
            again.Do("click Difficulty");
            Assert.True(again.Get<Toggle>("Hard").isOn);
            Assert.False(again.Get<Toggle>("Normal").isOn);
            again.Do("key Escape");                         // the panel closes and the menu comes back
            Assert.DoesNotContain("not interactable", again.Do("show MainPanel"));
        }

        [Fact]
        public void CreditsListTheAuthorsLinesAndScroll()
        {
            using var h = new PlayHarness("MainMenuScene");
            h.Do("click Credits", "wait 0.1");
            var authors = GameController.Instance.GetTextReplaceController().GetStringsContains("authors");
            Assert.True(authors.Length >= 2);
            var lines = h.Find("CreditsPanel/Lines").transform;
            Assert.Equal(authors, lines.Cast<Transform>().Select(t => t.GetComponent<Text>().text));   // in file order
            var y = ((RectTransform)lines).anchoredPosition.y;
            h.Do("wait 1");
            // The 90–110 range allows for frame-step rounding around a scroll of 100 units a
            // second.
            Assert.InRange(((RectTransform)lines).anchoredPosition.y - y, 90f, 110f);  // 100 units a second
        }

        [Fact]
        public void FullscreenChoiceIsKeptInTheProfileAndRestored()
        {
            using var h = new PlayHarness("MainMenuScene");
            h.Do("wait 0.5");
            Assert.True(Screen.fullScreen);
            h.Do("key LeftAlt+Return", "wait 0.1");         // the player's own fullscreen switch
            Assert.False(Screen.fullScreen);
            // The choice is stored as "0" under FullScreenKey; the "1" is only the default when
            // the key is absent.
            Assert.Equal("0", GameController.Instance.GetProfileManager().GetString(CScreenResolutionController.FullScreenKey, "1"));
            using var again = h.Restart("MainMenuScene");
            again.Do("wait 0.5");
            Assert.False(Screen.fullScreen);
            Assert.Equal(1440, Screen.width);                // the largest 16:9 window on a 1920x1080 display
        }

        [Fact]
        public void AfterALevelComesItsCartoonOnceThenTheLastMap()
        {
            using var h = new PlayHarness("MainMenuScene");
            var sm = GameController.Instance.GetSceneManager();
            // With no last map, the next scene falls back to "MapScene".
            sm.LastMapScene = null;
            Assert.Equal("MapScene", sm.GetAfterLevelScene());
            sm.AfterLevelCartoonScene = "Cartoon_3";
            sm.LastMapScene = "MapSceneCE";
            Assert.Equal("Cartoon_3", sm.GetAfterLevelScene());
            // The cartoon is returned once, and the next call gives the last map.
            Assert.Equal("MapSceneCE", sm.GetAfterLevelScene());
        }
    }
}
