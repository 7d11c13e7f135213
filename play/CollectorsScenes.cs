using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The collector's content (CollectorsContent, from the main menu's Extras): a PanelCeController
    /// with a button per panel (music, owls, characters, guide, awards; all but awards collector-only)
    /// and a back button; and the model viewer (ModelViewer) for Helper3D.
    /// </summary>
    public static class CollectorsScenes
    {
        /// <summary>The soundtrack: each clip's name is its title key and its mp3 in StreamingAssets/Music; length in seconds.</summary>
        private static readonly (string name, float length)[] Tracks =
        {
            ("village_theme", 5),
            ("grunland_theme", 5),
            ("mystical_theme", 5),
        };

        /// <summary>The owls' collected sprites (a level's CollectableOwl keys the profile by this name); NAME_empty until then.</summary>
        private static readonly string[] Owls = { "owl_1", "owl_2", "owl_3" };

        /// <summary>Characters shown: picture character_N, texts character_N_name and character_N_desc.</summary>
        private const int Characters = 3;

        /// <summary>Levels with a walkthrough in Resources/Walkthroughs/LevelN.</summary>
        private const int Walkthroughs = 2;

        /// <summary>The awards panel shows first; the others start hidden, each opened by its button.</summary>
        public static void BuildCollectorsContent()
        {
            Build.Camera();
            Build.EventSystem();
            var canvas = Build.Canvas("CollectorsCanvas").transform;
            Build.Image("Background", canvas, "ce_bg");
            var controller = canvas.gameObject.AddComponent<PanelCeController>();
            var message = MessagePanel(canvas);
            var awards = AwardsPanel(canvas);
            var panels = new[] { MusicPanel(canvas, message), OwlsPanel(canvas), CharactersPanel(canvas), GuidePanel(canvas), awards };
            var buttons = Build.Rect("Buttons", canvas, new Vector2(-800, 0), new Vector2(200, 700));
            var y = 300f;
            foreach (var panel in panels)
            {
                panel.SetActive(false);
                var name = panel.name.Replace("Panel", "");
                var button = Build.Button(name, buttons, controller, "set_ActiveOnscreenPanel", panel, name);
                button.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, y -= 80);
                if (panel != awards)
                    button.gameObject.AddComponent<DisableIfNotCE>();
            }
            controller.InitialActivePanel = awards;
            Build.Button("BackButton", buttons, controller, "ToMainMenu", null, "Back").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -320);
        }

        private static GameObject Panel(string name, Transform canvas)
        {
            return Build.Rect(name, canvas, new Vector2(200, 0), new Vector2(1400, 900)).gameObject;
        }

        /// <summary>The "saved to folder" message (its Text is SimpleMessagePanel), closed by its Ok button.</summary>
        private static MessagePanel MessagePanel(Transform canvas)
        {
            var go = Build.Image("MessagePanel", canvas, "message_bg").gameObject;
            var message = go.AddComponent<MessagePanel>();
            message.SimpleMessagePanel = Build.Text("SimpleMessagePanel", go.transform).gameObject;
            Build.Button("Ok", go.transform, message, "HideSimpleMessagePanel", null, "Ok");
            go.SetActive(false);
            return message;
        }

        /// <summary>MusicListCe with its AudioSource; a track prefab with a title Text, a play Toggle and a save Button.</summary>
        private static GameObject MusicPanel(Transform canvas, MessagePanel message)
        {
            var panel = Panel("MusicPanel", canvas);
            panel.AddComponent<AudioSource>();
            var list = panel.AddComponent<MusicListCe>();
            var track = Build.Prefab("Track");
            Build.Text("Title", track.transform);
            Build.Toggle("Play", track.transform);
            Build.Button("Save", track.transform);
            list.MusicTrackPrefab = track;
            list.MessagePanel = message;
            list.MusicTracks = Tracks.Select(t => new MusicTrackItem
            {
                name = t.name,
                MusicTrack = new AudioClip { name = t.name, length = t.length },
                TitleKey = t.name,
                Filename = t.name,
            }).ToList();
            return panel;
        }

        private static GameObject OwlsPanel(Transform canvas)
        {
            var panel = Panel("OwlsPanel", canvas);
            var owls = panel.AddComponent<OwlCollectionPanel>();
            var item = Build.Prefab("Owl");
            item.AddComponent<Image>();
            owls.OwlItemPrefab = item;
            owls.Owls = Owls.Select(o => new OwlItem { name = o, CollectedSprite = Build.Sprite(o), NotCollectedSprite = Build.Sprite(o + "_empty") }).ToList();
            return panel;
        }

        private static GameObject CharactersPanel(Transform canvas)
        {
            var panel = Panel("CharactersPanel", canvas);
            var characters = panel.AddComponent<CharactersPanel>();
            characters.CharacterImage = Build.Image("Picture", panel.transform, null, new Vector2(0, 150));
            characters.CharacterDescription = Build.Text("Description", panel.transform, "", new Vector2(0, -250));
            characters.NavigationCounter = Build.Text("Counter", panel.transform, "", new Vector2(0, -350));
            Build.Button("Previous", panel.transform, characters, "PreviousCharacter", null, "<").GetComponent<RectTransform>().anchoredPosition = new Vector2(-150, -350);
            Build.Button("Next", panel.transform, characters, "NextCharacter", null, ">").GetComponent<RectTransform>().anchoredPosition = new Vector2(150, -350);
            characters.CharactersData = new List<CharacterItem>();
            for (var i = 1; i <= Characters; i++)
                characters.CharactersData.Add(new CharacterItem { CharacterImage = Build.Sprite("character_" + i), NameKey = "character_" + i + "_name", DescriptionKey = "character_" + i + "_desc" });
            return panel;
        }

        /// <summary>GuideDisplayPanel (screenshot, text, scrollbar) and an exclusive ToggleSpriteSwap GuideButton per walkthrough.</summary>
        private static GameObject GuidePanel(Transform canvas)
        {
            var panel = Panel("GuidePanel", canvas);
            var display = panel.AddComponent<GuideDisplayPanel>();
            display.WalkthroughImage = Build.Image("Screenshot", panel.transform, null, new Vector2(-300, 100));
            var scroll = Build.Rect("Scroll", panel.transform, new Vector2(300, 0), new Vector2(600, 800));
            display.WalkthroughText = Build.Text("Text", scroll);
            Build.Rect("Scrollbar", scroll, new Vector2(310, 0), new Vector2(20, 800)).gameObject.AddComponent<Scrollbar>();
            var levels = Build.Rect("Levels", panel.transform, new Vector2(0, 420), new Vector2(1400, 50));
            var group = levels.gameObject.AddComponent<ToggleGroup>();
            for (var i = 1; i <= Walkthroughs; i++)
            {
                var toggle = Build.Toggle<ToggleSpriteSwap>("Level" + i, levels);
                toggle.group = group;
                toggle.StateOnSprite = Build.Sprite("toggle_on");
                toggle.GetComponent<RectTransform>().anchoredPosition = new Vector2(-600 + 120 * i, 0);
                Build.Text("Text", toggle.transform);
                toggle.gameObject.AddComponent<GuideButton>().WalkthroughData = Resources.Load<WalkthroughItem>("Walkthroughs/Level" + i);
            }
            return panel;
        }

        /// <summary>AwardsPanel with an Award prefab: Image, name, text and result children; pointer enter and exit tint it.</summary>
        private static GameObject AwardsPanel(Transform canvas)
        {
            var panel = Panel("AwardsPanel", canvas);
            var prefab = Build.Prefab("Award");
            var award = prefab.AddComponent<Award>();
            Build.Image("Image", prefab.transform);
            foreach (var child in new[] { "name", "text", "result" })
                Build.Text(child, prefab.transform);
            Build.OnPointer(prefab, EventTriggerType.PointerEnter, award, "MouseOver");
            Build.OnPointer(prefab, EventTriggerType.PointerExit, award, "MouseExit");
            panel.AddComponent<AwardsPanel>().AwardPanelPrefab = award;
            return panel;
        }

        /// <summary>
        /// Helper3D on the canvas with the models' Dropdown and the UsingTextures text; the "3D" root
        /// holds the models, the first shown. Each model part's material has a texture named as the
        /// file (NAME.png or .jpg in assets/textures/) that replaces it.
        /// </summary>
        public static void BuildModelViewer()
        {
            Build.Camera(new Vector3(0, 1, -5));
            Build.EventSystem();
            var root = Build.Obj("3D").transform;
            Model(root, "Viking", true, "viking_body", "weapons");
            Model(root, "Dwarf", false, "dwarf_body", "weapons");
            Model(root, "Troll", false, "troll_body");
            var canvas = Build.Canvas("ModelViewerCanvas").transform;
            canvas.gameObject.AddComponent<Helper3D>();
            Build.Image("Models", canvas, "dropdown", new Vector2(-700, 450)).gameObject.AddComponent<Dropdown>();
            Build.Text("UsingTextures", canvas, "", new Vector2(-700, 300));
        }

        private static void Model(Transform root, string name, bool shown, params string[] textures)
        {
            var model = Build.Obj(name, root);
            foreach (var texture in textures)
            {
                var part = Build.Obj(texture, model.transform).AddComponent<SkinnedMeshRenderer>();
                part.material = new Material { name = texture, mainTexture = new Texture2D(4, 4) { name = texture } };
            }
            model.SetActive(shown);
        }
    }
}
