using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The host's part of Unity: starts the engine with the scenes, then runs one command a line
    /// (wait, click, rclick, hover, unhover, key, show, scene, quit) and returns what it printed.
    /// </summary>
    public static class Host
    {
        private static StringWriter _out;
        private static bool _quit;

        /// <summary>True after quit or Application.Quit.</summary>
        public static bool Done => _quit || EngineHost.QuitRequested;

        /// <summary>Resets the engine, applies --seed N and --data DIR, loads firstScene; returns the commands file named, if any.</summary>
        public static string Start(string[] args, string firstScene = "LogoScene")
        {
            string file = null, data = null;
            int? seed = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seed" && i + 1 < args.Length)
                    seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else
                    file = args[i];
            }
            EngineHost.Reset();
            _quit = false;
            if (data != null)
                Application.persistentDataPath = Path.GetFullPath(data);
            if (seed.HasValue)
                UnityEngine.Random.InitState(seed.Value);
            EngineHost.BeforeUpdate = null;
            Scenes.RegisterAll();
            SceneManager.LoadScene(firstScene);
            EngineHost.Frame();
            return file;
        }

        /// <summary>Runs one command line and returns what it printed.</summary>
        public static string Do(string line)
        {
            _out = new StringWriter();
            var hash = line.IndexOf('#');
            line = (hash >= 0 ? line.Substring(0, hash) : line).Trim();
            if (line.Length == 0)
                return "";
            var space = line.IndexOf(' ');
            var cmd = space < 0 ? line : line.Substring(0, space);
            var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                Run(cmd, arg);
            }
            catch (Exception e)
            {
                Error(e.GetType().Name + ": " + e.Message);
            }
            return _out.ToString();
        }

        private static void Run(string cmd, string arg)
        {
            switch (cmd)
            {
                case "wait":
                    EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    return;
                case "key":
                    Key(arg);
                    return;
                case "show":
                    Show(arg);
                    return;
                case "scene":
                    SceneManager.LoadScene(arg);
                    EngineHost.Frame();
                    return;
                case "quit":
                    _quit = true;
                    return;
                case "focus":
                    // The window loses the focus and gets it back.
                    EngineHost.SendFocus(false);
                    EngineHost.SendFocus(true);
                    EngineHost.Frame();
                    return;
                case "click":
                case "rclick":
                case "hover":
                case "unhover":
                    var go = Find(arg);
                    if (go == null)
                        Error("no object " + arg);
                    else if (!go.activeInHierarchy)
                        Error(arg + " is not active");
                    else
                        Pointer(cmd, go);
                    return;
                default:
                    Error("unknown command " + cmd);
                    return;
            }
        }

        private static void Error(string text)
        {
            _out.WriteLine("error: " + text);
        }

        private static void Pointer(string cmd, GameObject go)
        {
            var data = new PointerEventData(EventSystem.current);
            if (cmd == "click")
            {
                // The left button goes down one frame and comes up the next, where the release clicks
                // the nearest object up the hierarchy that takes clicks, as the event system does; a
                // last frame then shows what the click did (a scene it loads, for one).
                EventSystem.current.SetSelectedGameObject(go);
                var target = go;
                while (target.transform.parent != null && target.GetComponent<Selectable>() == null && Own<IPointerClickHandler>(target).Length == 0)
                    target = target.transform.parent.gameObject;
                var selectable = target.GetComponent<Selectable>();
                var handlers = Own<IPointerClickHandler>(target);
                var ui = handlers.Length > 0 || selectable is Button || selectable is Toggle;
                if (!ui)
                    go = Hit(go);
                Input.SetMouseButton(0, true);
                FrameWith(() => { if (!ui && go) go.SendMessage("OnMouseDown"); });
                Input.SetMouseButton(0, false);
                FrameWith(() =>
                {
                    if (!ui)
                    {
                        if (go)
                            go.SendMessage("OnMouseUp");
                    }
                    else if (selectable != null && !selectable.interactable && handlers.Length == 0)
                        _out.WriteLine(target.name + " is not interactable");
                    else if (selectable is Button button && button.interactable)
                        button.onClick.Invoke();
                    else if (selectable is Toggle toggle && toggle.interactable)
                        toggle.isOn = !toggle.isOn;
                    foreach (var h in handlers)
                        h.OnPointerClick(data);
                });
            }
            else if (cmd == "rclick")
            {
                // The button goes down one frame and comes up the next, while the pointer is over go.
                Input.SetMouseButton(1, true);
                EngineHost.Frame();
                Input.SetMouseButton(1, false);
                FrameWith(() => { if (go) go.SendMessage("OnMouseOver"); });
            }
            else if (cmd == "hover")
            {
                var enter = Own<IPointerEnterHandler>(go);
                foreach (var h in enter)
                    h.OnPointerEnter(data);
                if (enter.Length == 0)
                    go.SendMessage("OnMouseEnter");
            }
            else
            {
                var exit = Own<IPointerExitHandler>(go);
                foreach (var h in exit)
                    h.OnPointerExit(data);
                if (exit.Length == 0)
                    go.SendMessage("OnMouseExit");
            }
            EngineHost.Frame();
        }

        // The pointer over a collider's object hits the nearest collider there, as the engine's raycast does (ice over an object).
        private static GameObject Hit(GameObject go)
        {
            var p = go.transform.position;
            if (go.GetComponent<Collider2D>() == null)
                return go;
            var front = UnityEngine.Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.enabled && c.transform.position.z < p.z - 0.01f && c.bounds.min.x <= p.x && p.x <= c.bounds.max.x && c.bounds.min.y <= p.y && p.y <= c.bounds.max.y)
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
            return front != null ? front.gameObject : go;
        }

        // One frame in which before runs where the engine sends mouse events: after input, before Update.
        private static void FrameWith(Action before)
        {
            EngineHost.BeforeUpdate = before;
            try
            {
                EngineHost.Frame();
            }
            finally
            {
                EngineHost.BeforeUpdate = null;
            }
        }

        /// <summary>Presses keys (NAME or NAME+NAME) for a frame and releases them the next; Alt+Return toggles fullscreen as the player does.</summary>
        private static void Key(string arg)
        {
            var keys = arg.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim(), true)).ToList();
            foreach (var k in keys)
                Input.SetKey(k, true);
            if (keys.Contains(KeyCode.Return) && (keys.Contains(KeyCode.LeftAlt) || keys.Contains(KeyCode.RightAlt)))
                Screen.fullScreen = !Screen.fullScreen;
            EngineHost.Frame();
            foreach (var k in keys)
                Input.SetKey(k, false);
            EngineHost.Frame();
        }

        // The components of type T on go itself.
        private static T[] Own<T>(GameObject go) => go.GetComponentsInChildren<T>(true).Where(c => ((Component)(object)c).gameObject == go).ToArray();

        /// <summary>The roots of the active scene, then those kept across scenes.</summary>
        private static IEnumerable<GameObject> Roots()
        {
            return SceneManager.GetActiveScene().GetRootGameObjects().Concat(EngineHost.DontDestroyOnLoadRoots);
        }

        /// <summary>
        /// A path from a root, or from an object of that name anywhere; active objects first.
        /// NAME[n] starts at the n-th object of that name (from 1, in hierarchy order), e.g. a prefab's clones.
        /// </summary>
        public static GameObject Find(string path)
        {
            var parts = path.Split(new[] { '/' }, 2);
            var (name, n) = Nth(parts[0]);
            var skip = name == parts[0] ? 0 : n;
            GameObject inactive = null;
            foreach (var root in Roots())
            {
                foreach (var t in root.GetComponentsInChildren<Transform>(true))
                {
                    if (t.name != name || --skip > 0)
                        continue;
                    var found = parts.Length == 1 ? t : Descend(t, parts[1]);
                    if (skip == 0)
                        return found != null ? found.gameObject : null;
                    if (found == null)
                        continue;
                    if (found.gameObject.activeInHierarchy)
                        return found.gameObject;
                    inactive = inactive ?? found.gameObject;
                }
            }
            return inactive;
        }

        // "name[n]" as the name and n; a plain name is the first (1).
        private static (string name, int n) Nth(string part)
        {
            var m = Regex.Match(part, @"^(.+)\[(\d+)\]$");
            return m.Success ? (m.Groups[1].Value, int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)) : (part, 1);
        }

        // Transform.Find's path walk, where "name[N]" is the N-th of several children of that name.
        private static Transform Descend(Transform t, string path)
        {
            foreach (var part in path.Split('/'))
            {
                var (name, n) = Nth(part);
                t = t.Cast<Transform>().Where(c => c.name == name).Skip(n - 1).FirstOrDefault();
                if (t == null)
                    return null;
            }
            return t;
        }

        private static void Show(string arg)
        {
            _out.WriteLine("scene " + SceneManager.GetActiveScene().name);
            IEnumerable<GameObject> tops = SceneManager.GetActiveScene().GetRootGameObjects();
            if (arg.Length > 0)
            {
                var go = Find(arg);
                if (go == null)
                {
                    Error("no object " + arg);
                    return;
                }
                tops = new[] { go };
            }
            foreach (var top in tops)
                foreach (var t in top.GetComponentsInChildren<Transform>())
                    _out.WriteLine(Describe(t.gameObject));
        }

        // A sprite loaded from a file has no name: its size stands in.
        private static string SpriteName(Sprite sprite) => sprite == null ? "none"
            : sprite.name.Length > 0 ? sprite.name : "(" + F(sprite.rect.width) + "x" + F(sprite.rect.height) + ")";

        private static string F(float f) => (f + 0f).ToString("0.##", CultureInfo.InvariantCulture);

        private static string Triple(float x, float y, float z) => "(" + F(x) + ", " + F(y) + ", " + F(z) + ")";

        // A colour's part of a line: its red, green and blue unless white, its alpha below 1.
        private static string Colour(Color c) =>
            (c.r < 1 || c.g < 1 || c.b < 1 ? " color=" + Triple(c.r, c.g, c.b) : "") + (c.a < 1 ? " alpha=" + F(c.a) : "");

        /// <summary>An object's path, its position when not under a Canvas, and what it shows.</summary>
        public static string Describe(GameObject go)
        {
            var path = go.name;
            for (var p = go.transform.parent; p != null; p = p.parent)
                path = p.name + "/" + path;
            var s = new System.Text.StringBuilder(path);
            var canvas = false;
            for (var p = go.transform; p != null && !canvas; p = p.parent)
                canvas = p.GetComponent<Canvas>() != null;
            if (!canvas)
            {
                var pos = go.transform.position;
                s.Append(" " + Triple(pos.x, pos.y, pos.z));
                var angles = go.transform.rotation.eulerAngles;
                if (angles != Vector3.zero)
                    s.Append(" rotation=" + Triple(angles.x, angles.y, angles.z));
                var scale = go.transform.localScale;
                if (scale != Vector3.one)
                    s.Append(" scale=" + Triple(scale.x, scale.y, scale.z));
            }
            var camera = Camera.main;
            if (camera != null && go.transform.position.z < camera.transform.position.z)
                s.Append(" (behind the camera)");
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled)
                s.Append(" text=\"" + text.text.Replace("\n", "\\n") + "\"");
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled)
            {
                s.Append(" image=" + SpriteName(image.sprite));
                if (image.fillAmount < 1)
                    s.Append(" fill=" + F(image.fillAmount));
            }
            var graphic = go.GetComponent<Graphic>();
            if (graphic != null && graphic.enabled)
                s.Append(Colour(graphic.color));
            var sr = go.GetComponent<SpriteRenderer>();
            if (sr != null && sr.enabled)
                s.Append(" sprite=" + SpriteName(sr.sprite) + Colour(sr.color));
            if (sr != null && sr.enabled && sr.sprite != null && sr.sprite.triangles.Length > 0)
                s.Append(" triangles=" + sr.sprite.triangles.Length / 3);
            // The tint a level object's hit material shows (HitImage highlights through it).
            if (sr != null && sr.enabled && sr.material.name.Contains("hit_material"))
            {
                var tint = sr.material.GetColor(Shader.PropertyToID("_TintColor"));
                s.Append(" tint=" + Triple(tint.r, tint.g, tint.b));
            }
            var renderer = go.GetComponent<Renderer>();
            var texture = renderer != null && !(renderer is SpriteRenderer) && renderer.enabled ? renderer.material.mainTexture : null;
            if (texture != null)
                s.Append(" texture=" + texture.name + " (" + texture.width + "x" + texture.height + ")");
            foreach (var source in Own<AudioSource>(go))
                if (source.isPlaying)
                    s.Append(" playing=" + source.clip.name);
            // An enabled Animator, the state it played and the values the scripts set by name; a ScrollRect's velocity.
            var animator = go.GetComponent<Animator>();
            if (animator != null && animator.enabled)
                s.Append(" animating");
            if (animator != null && animator.PlayedState != null)
                s.Append(" state=" + animator.PlayedState);
            if (animator != null)
                foreach (var p in animator.NamedParameters)
                    s.Append(" " + p.Key + "=" + (p.Value is float f ? F(f) : p.Value.ToString().ToLowerInvariant()));
            if (animator != null && animator.avatar != null)
                s.Append(" avatar=" + animator.avatar.name);
            var scroll = go.GetComponent<ScrollRect>();
            if (scroll != null && scroll.velocity != Vector2.zero)
                s.Append(" velocity=(" + F(scroll.velocity.x) + ", " + F(scroll.velocity.y) + ")");
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null)
                s.Append(" isOn=" + (toggle.isOn ? "true" : "false"));
            var selectable = go.GetComponent<Selectable>();
            if (selectable != null && !selectable.interactable)
                s.Append(" (not interactable)");
            return s.ToString();
        }
    }
}
