using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// The player's profile, kept in a JSON file under persistentDataPath and read back at start.
    /// Every change is written at once, since several callers never call SaveProfile.
    /// </summary>
    public class CProfileManager
    {
        private class Profile
        {
            public DIFFICULTY_NAMES Difficulty { get; set; }
            public Dictionary<string, int> Properties { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        /// <summary>
        /// The whole file: the current profile's name, every profile by name, and the common
        /// properties they all share.
        /// </summary>
        private class ProfileFile
        {
            public string CurrentProfile { get; set; } = DefaultProfileName;
            public Dictionary<string, Profile> Profiles { get; set; } = new Dictionary<string, Profile>();
            public Dictionary<string, int> Common { get; set; } = new Dictionary<string, int>();
        }

        private const string DefaultProfileName = "Player";
        private const string FileName = "profile.json";
        private const string MedalKey = "level_medal_";
        private const string ShowHintKey = "isShowHint";

        private readonly string _filePath;
        private ProfileFile _data;

        public UnityEvent OnUserProfileChanged = new UnityEvent();
        public UnityEvent OnUserDifficultyChanged = new UnityEvent();

        public CProfileManager()
        {
            _filePath = Path.Combine(Application.persistentDataPath, FileName);
            _data = ReadProfile() ?? new ProfileFile();
        }

        public string CurrentProfileName
        {
            get { return _data.CurrentProfile; }
        }

        public DIFFICULTY_NAMES CurrentProfileDifficulty
        {
            get { return CurrentProfile.Difficulty; }
            set
            {
                if (CurrentProfile.Difficulty == value)
                {
                    return;
                }
                CurrentProfile.Difficulty = value;
                SaveProfile();
                OnUserDifficultyChanged.Invoke();
            }
        }

        private Profile CurrentProfile
        {
            get
            {
                Profile profile;
                if (!_data.Profiles.TryGetValue(_data.CurrentProfile, out profile))
                {
                    profile = new Profile();
                    _data.Profiles[_data.CurrentProfile] = profile;
                }
                return profile;
            }
        }

        public int GetProperty(string key)
        {
            return ReadInt(CurrentProfile.Properties, key);
        }

        public void SetProperty(string key, int value)
        {
            CurrentProfile.Properties[key] = value;
            SaveProfile();
        }

        /// <summary>
        /// Common properties are shared by every profile, e.g. collected owls and the hints switch.
        /// </summary>
        public int GetCommonProperty(string key)
        {
            return ReadInt(_data.Common, key);
        }

        public void SetCommonProperty(string key, int value)
        {
            _data.Common[key] = value;
            SaveProfile();
        }

        public string GetString(string key, string def)
        {
            string value;
            return CurrentProfile.Strings.TryGetValue(key, out value) ? value : def;
        }

        public void SetString(string key, string value)
        {
            CurrentProfile.Strings[key] = value;
            SaveProfile();
        }

        /// <summary>
        /// Medals won on a level, 0 when it was never completed.
        /// </summary>
        public int GetLevelMedal(int level)
        {
            return GetProperty(MedalKey + level);
        }

        public void SetLevelMedal(int level, int medal)
        {
            SetProperty(MedalKey + level, medal);
        }

        /// <summary>
        /// True until the common property isShowHint is set to 0.
        /// </summary>
        public bool IsHintsEnabled()
        {
            return !_data.Common.ContainsKey(ShowHintKey) || _data.Common[ShowHintKey] != 0;
        }

        /// <summary>
        /// Clears the current profile's progress (properties and medals); its name, difficulty,
        /// strings and the common properties stay.
        /// </summary>
        public void DeleteAllProperties()
        {
            CurrentProfile.Properties.Clear();
            SaveProfile();
        }

        public void SaveProfile()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.WriteAllText(_filePath, JsonSerializer.Serialize(_data, new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>
        /// The saved file, or null when there is none yet or it cannot be read.
        /// </summary>
        private ProfileFile ReadProfile()
        {
            if (!File.Exists(_filePath))
            {
                return null;
            }
            try
            {
                return JsonSerializer.Deserialize<ProfileFile>(File.ReadAllText(_filePath));
            }
            catch (JsonException e)
            {
                Debug.LogError("Profile file " + _filePath + " is broken, a new profile is started: " + e.Message);
                return null;
            }
        }

        private static int ReadInt(Dictionary<string, int> dict, string key)
        {
            int value;
            return dict.TryGetValue(key, out value) ? value : 0;
        }
    }
}
