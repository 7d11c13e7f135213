using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// A fresh engine on a persistentDataPath folder: a new temporary one, or the given one to play
    /// a restart of the game on the same saved data.
    /// </summary>
    public static class Engine
    {
        public static string Fresh(string dataDir = null)
        {
            EngineHost.Reset();
            dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "g1-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = dataDir;
            return dataDir;
        }

        /// <summary>The shipped strings file's (key, text) pairs in file order.</summary>
        public static (string Key, string Text)[] Strings()
        {
            var file = Path.Combine(Application.streamingAssetsPath, "strings_en.xml");
            return XDocument.Load(file).Root.Elements("string")
                .Select(e => ((string) e.Attribute("key"), e.Value)).ToArray();
        }

        public static string Text(string key) => Strings().First(s => s.Key == key).Text;
    }
}
