using System;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
    /// <summary>
    /// Starts the host as `dotnet run --project play` does, on a fresh engine and a fresh temporary
    /// persistentDataPath, at a chosen first scene; then runs its commands. Dispose resets the engine.
    /// </summary>
    public sealed class PlayHarness : IDisposable
    {
        public readonly string DataDir;
        private readonly bool _ownsData;

        public PlayHarness(string scene = "LogoScene", string dataDir = null, int seed = 1)
        {
            _ownsData = dataDir == null;
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            // A static a new process starts afresh: the income texts' queue time (Time.time starts at 0 again).
            typeof(game.CIncomeText).GetField("_lastTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0f);
            Host.Start(new[] { "--data", DataDir, "--seed", seed.ToString() }, scene);
        }

        /// <summary>The program started again on the same data (the engine reset, as when it exits).</summary>
        public PlayHarness Restart(string scene = "LogoScene")
        {
            return new PlayHarness(scene, DataDir);
        }

        /// <summary>Runs command lines and returns what they printed.</summary>
        public string Do(params string[] lines)
        {
            return string.Concat(lines.Select(Host.Do));
        }

        public string Scene => SceneManager.GetActiveScene().name;

        public GameObject Find(string path) => Host.Find(path);

        public T Get<T>(string path) where T : Component
        {
            var go = Find(path);
            Xunit.Assert.True(go != null, "no object " + path);
            return go.GetComponent<T>();
        }

        /// <summary>Waits up to seconds (game frames) until the active scene is name.</summary>
        public bool WaitScene(string name, float seconds = 10) => Until(() => Scene == name, seconds);

        /// <summary>Runs frames for up to seconds until done holds.</summary>
        public bool Until(Func<bool> done, float seconds = 10)
        {
            for (var t = 0f; t < seconds && !done(); t += EngineHost.FrameStep)
                EngineHost.Frame();
            return done();
        }

        public void Dispose()
        {
            EngineHost.Reset();
            if (_ownsData && Directory.Exists(DataDir))
                Directory.Delete(DataDir, true);
        }
    }
}
