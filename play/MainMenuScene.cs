/*
 * Builds the main menu scene in code: a camera, an event system, and a canvas with a background, a
 * logo, a profile-name line and a main panel of stacked buttons. Each main button's click calls a
 * method on the CMainMenuScene component by name. The difficulty and credits panels are created
 * inactive. Each gets a Panel whose Parent is the main panel, and the Difficulty and Credits
 * buttons are wired to open them.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The main menu: a button for each of CMainMenuScene's methods, the welcome line, the logo,
    /// and the difficulty and credits panels (each a Panel under MainPanel, closed by Escape or Close).
    /// </summary>
    public static class MainMenuScene
    {
        public static void BuildMainMenu()
        {
            Build.Camera();
            Build.EventSystem();
            var canvas = Build.Canvas("MainMenuCanvas").transform;
            Build.Image("Background", canvas, "main_menu_bg");
            Build.Image("Logo", canvas, "logo", new Vector2(0, 350)).gameObject.AddComponent<CLogoChange>();
            Build.Text("ProfileName", canvas, "", new Vector2(0, 250)).gameObject.AddComponent<ProfileNameButton>();

            var menu = canvas.gameObject.AddComponent<CMainMenuScene>();
            var main = Build.Rect("MainPanel", canvas, default, new Vector2(400, 600)).gameObject.AddComponent<Panel>();
            // Item subtracts 60 before placing each button, so the first sits at 90 and the
            // eighth, Quit, at -330.
            var y = 150;
            Button Item(string name, Object target, string method, string label)
            {
                var b = Build.Button(name, main.transform, target, method, null, label);
                b.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, y -= 60);
                return b;
            }
            Item("Continue", menu, "MoveToMapScene", "Continue");
            Item("NewGame", menu, "MoveToMapSceneStandart", "New game");
            Item("BonusChapter", menu, "MoveToMapSceneCE", "Bonus chapter").gameObject.AddComponent<DisableIfNotCE>();
            Item("Cartoons", menu, "MoveToAllCartoonScene", "Cartoons");
            Item("Extras", menu, "MoveToCollectorContentScene", "Extras").gameObject.AddComponent<DisableIfNotCE>();
            // Difficulty and Credits get no target or method here; their clicks are wired to the
            // panels' Open further down.
            var difficulty = Item("Difficulty", null, null, "Difficulty");
            var credits = Item("Credits", null, null, "Credits");
            Item("Quit", menu, "QuitGame", "Quit");

            // The difficulty panel: three toggles kept in the profile, Ok saves the choice.
            var modeObj = Build.Rect("GameModePanel", canvas, default, new Vector2(600, 400)).gameObject;
            var modePanel = ChildPanel(modeObj, main);
            var mode = modeObj.AddComponent<GameModePanel>();
            // The ToggleGroup must be added before the toggles, because ModeToggle fetches it from
            // the parent with GetComponent.
            modeObj.AddComponent<ToggleGroup>();
            mode.EasyToggle = ModeToggle("Easy", modeObj.transform, 100);
            mode.NormalToggle = ModeToggle("Normal", modeObj.transform, 0);
            mode.HardToggle = ModeToggle("Hard", modeObj.transform, -100);
            var ok = Build.Button("Ok", modeObj.transform, mode, "SelectDifficulty", null, "Ok");
            // Ok carries two listeners, so one click both saves the choice through
            // SelectDifficulty and closes the panel.
            Build.Wire(ok.onClick, modePanel, "Close");
            Build.Button("Close", modeObj.transform, modePanel, "Close", null, "X");
            Build.Wire(difficulty.onClick, modePanel, "Open");

            // The credits panel: a header and a body line, cloned for each authors line, scrolling up.
            var creditsObj = Build.Rect("CreditsPanel", canvas, default, new Vector2(800, 900)).gameObject;
            var creditsPanel = ChildPanel(creditsObj, main);
            // Header and body texts sit under this Lines rect, which has the same size as the
            // credits panel.
            var lines = Build.Rect("Lines", creditsObj.transform, default, new Vector2(800, 900));
            var scroll = creditsObj.AddComponent<CreditsPanel>();
            scroll.HeaderText = Build.Text("Header", lines, "", new Vector2(0, 0));
            scroll.HeaderText.rectTransform.sizeDelta = new Vector2(800, 50);
            scroll.BodyText = Build.Text("Body", lines, "");
            scroll.BodyText.rectTransform.sizeDelta = new Vector2(800, 40);
            // These spacings are read by CreditsPanel when it lays out the cloned header and body
            // lines.
            scroll.HeaderSpacing = 30;
            scroll.BodySpacing = 10;
            Build.Button("Close", creditsObj.transform, creditsPanel, "Close", null, "X");
            Build.Wire(credits.onClick, creditsPanel, "Open");
        }

        /// <summary>
        /// Turns a panel object into a hidden Panel that belongs to the given parent panel.
        /// </summary>
        private static Panel ChildPanel(GameObject go, Panel parent)
        {
            // The object is deactivated before the Panel is added, so the panel starts closed
            // until its Open is called.
            go.SetActive(false);
            var panel = go.AddComponent<Panel>();
            // Parent is assigned through Build.Set by name, not directly on the component.
            Build.Set(panel, "Parent", parent);
            return panel;
        }

        /// <summary>
        /// Builds one difficulty toggle at height y, joined to its parent's ToggleGroup and
        /// labelled with its name.
        /// </summary>
        private static Toggle ModeToggle(string name, Transform parent, float y)
        {
            var t = Build.Toggle<ToggleSpriteSwap>(name, parent);
            // The parent must already have a ToggleGroup, or the toggle is left without a group.
            t.group = parent.GetComponent<ToggleGroup>();
            t.StateOnSprite = Build.Sprite("toggle_on");
            t.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, y);
            Build.Text("Label", t.transform, name);
            return t;
        }
    }
}
