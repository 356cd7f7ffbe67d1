using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace MideLix.Localization
{
    /// <summary>
    /// Loads the texts of a language from StreamingAssets/Localization/&lt;name&gt;.json and gives them by key.
    /// </summary>
    public class LocalizationManager : MonoBehaviour
    {
        public static LocalizationManager Instance { get; private set; }

        /// <summary>Raised when a language has been loaded.</summary>
        public static event Action OnUpdatedLocalization;

        /// <summary>The loaded file's name, without extension.</summary>
        public string loadedLocalization;

        private LocalizationData data;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                return;
            }

            Instance = this;
            LoadTextLocalized(UnityEngine.PlayerPrefs.GetString("Language", "en"));

            if (data == null)
            {
                LoadTextLocalized("en");
            }
        }

        public void LoadTextLocalized(string name)
        {
            string path = Path.Combine(Application.streamingAssetsPath, "Localization", name + ".json");

            if (!File.Exists(path))
            {
                Debug.LogError("Localization file not found: " + path);
                return;
            }

            data = JsonConvert.DeserializeObject<LocalizationData>(File.ReadAllText(path));
            loadedLocalization = name;

            OnUpdatedLocalization?.Invoke();
        }

        /// <summary>The text of the key in the loaded language, or the key itself when it has none.</summary>
        public string GetLocalizedText(string key)
        {
            if (data != null && data.texts != null && key != null && data.texts.TryGetValue(key, out string text))
            {
                return text;
            }

            return key;
        }
    }
}
