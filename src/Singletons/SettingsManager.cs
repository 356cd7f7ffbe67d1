/*
 * Stores player options in PlayerPrefs and mirrors them into the settings menu and runtime
 * systems. On Start, defaults are written once if the "HasSettings" flag is missing. LoadSettings
 * then reads the stored values into the public fields, fills the resolution and language
 * dropdowns, and sets each toggle and slider. It applies them by calling the same setter methods
 * the menu controls use, so screen mode, FMOD bus volumes and text speed are set the same way at
 * load as on a player change. SetResolution and SetLanguage index into the resolutions and
 * languages lists built during loading, so loading must run first.
 */
using FMOD.Studio;
using FMODUnity;
using Newtonsoft.Json;
using SFB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MideLix.CosplayCafe.Menus;
using MideLix.Localization;

namespace MideLix.CosplayCafe.Singletons
{
    public class SettingsManager : MonoBehaviour
    {
        [Header("Settings References")]
        public bool screenshakingAllowed;
        public bool showCG;
        public bool speedUpSales;

        /// <summary>
        /// Text speed multiplier written by ConvertTextSpeed: 2 for slow, 1 for default, 0.5 for
        /// fast, 0 for instantaneous.
        /// </summary>
        public float textSpeed = 1f;

        [Header("Reference")]
        [SerializeField] private Transform settingsContent;
        [SerializeField] private ButtonSet checkmarkOffSet;
        [SerializeField] private ButtonSet checkmarkOnSet;
        [SerializeField] private Toggle isFullscreen;

        [Header("Platform Specific")]
        [SerializeField] private GameObject[] hideWebGL;
        [SerializeField] private GameObject[] hideAndroid;

        // Resolution Management
        private List<Resolution> resolutions;
        // Language List
        private List<string> languages;

        private void Start()
        {
            // The flag is missing only before CreateSettings has run, so defaults are written once
            // and LoadSettings below reads either those defaults or the player's saved choices.
            if (!MideLix.Helpers.PlayerPrefs.GetBool("HasSettings"))
            {
                CreateSettings();
            }

            LoadSettings();
        }

        private void LoadSettings()
        {
            // Set settings
            screenshakingAllowed = MideLix.Helpers.PlayerPrefs.GetBool("Screenshake", true);
            // `this` is required because the local Toggle named showCG further down hides this
            // field.
            this.showCG = MideLix.Helpers.PlayerPrefs.GetBool("ShowCG", true);
            speedUpSales = MideLix.Helpers.PlayerPrefs.GetBool("SpeedUpSales", false);

            // Update settings menu
            Resolution[] resolutions = Screen.resolutions;

            // Add resolutions to dropdown
            Dropdown resolutionsDropdown = settingsContent.Find("Resolution").GetComponentInChildren<Dropdown>();
            resolutionsDropdown.ClearOptions();

            List<string> options = new List<string>();
            int currentResolution = 0;

            this.resolutions = new List<Resolution>();

            foreach (Resolution element in resolutions)
            {
                // Screen ratio
                if (Mathf.Round(((float)element.width / element.height) * 10.0f) /10.0f == 1.8f)
                {
                    this.resolutions.Add(element);
                }
            }

            for (int i = 0; i < this.resolutions.Count; i++)
            {
                options.Add(this.resolutions[i].width + "x" + this.resolutions[i].height);
                // Selects the option matching the current screen size. If none matches, the
                // dropdown falls back to index 0; if several entries share the size, the last one
                // wins.
                if (this.resolutions[i].width == Screen.width)
                {
                    if (this.resolutions[i].height == Screen.height)
                    {
                        currentResolution = i;
                    }
                }
            }

            // Options are added in the same order as this.resolutions, so a dropdown index maps
            // straight to a list index in SetResolution.
            resolutionsDropdown.AddOptions(options);
            resolutionsDropdown.value = currentResolution;
            resolutionsDropdown.RefreshShownValue();

            // Fullscreen Management
            Toggle fullscreen = settingsContent.Find("Fullscreen").GetComponent<Toggle>();
            fullscreen.isOn = Screen.fullScreen;
            // Setting isOn alone does not swap the checkmark sprites; UpdateToggle makes them
            // match the loaded state.
            UpdateToggle(fullscreen);

            // Screenshake Management
            Toggle showCG = settingsContent.Find("Show CG").GetComponent<Toggle>();
            showCG.isOn = this.showCG;
            UpdateToggle(showCG);

            Toggle screenshake = settingsContent.Find("Screenshaking").GetComponent<Toggle>();
            screenshake.isOn = screenshakingAllowed;
            UpdateToggle(screenshake);

            // Volume Management
            Slider volumeSlider = settingsContent.Find("Music Volume").GetComponentInChildren<Slider>();
            volumeSlider.value = PlayerPrefs.GetFloat("MusicVolume", 1);
            // Calling the setter pushes the stored volume to the FMOD bus and writes the label.
            // For example, 0.75 shows as "75". It also writes the same value back to PlayerPrefs.
            SetMusicVolume(volumeSlider);

            volumeSlider = settingsContent.Find("SFX Volume").GetComponentInChildren<Slider>();
            volumeSlider.value = PlayerPrefs.GetFloat("SFXVolume", 1);
            SetSFXVolume(volumeSlider);

            volumeSlider = settingsContent.Find("Voice Volume").GetComponentInChildren<Slider>();
            volumeSlider.value = PlayerPrefs.GetFloat("VoiceVolume", 1);
            SetVoiceVolume(volumeSlider);

            // Textbox Speed Management
            Slider textSpeedSlider = settingsContent.Find("Text Speed").GetComponentInChildren<Slider>();
            // The slider holds a step from 1 to 4; the default step 2 maps to a textSpeed of 1 in
            // ConvertTextSpeed.
            textSpeedSlider.value = PlayerPrefs.GetInt("TextSpeed", 2);
            ConvertTextSpeed((int)textSpeedSlider.value, textSpeedSlider);

            Toggle autospeed = settingsContent.Find("Autospeed").GetComponent<Toggle>();
            autospeed.isOn = speedUpSales;
            UpdateToggle(autospeed);

            //Language Loading Management
            StartCoroutine(RenderLanguageDropdown());
        }

        public IEnumerator RenderLanguageDropdown()
        {
            // Each .json file in the Localization folder under StreamingAssets is treated as one
            // language.
            string[] localizationFiles = System.IO.Directory.GetFiles(Application.streamingAssetsPath + System.IO.Path.DirectorySeparatorChar + "Localization", "*.json");
            Dropdown languagesDropdown = settingsContent.Find("Active Language").GetComponentInChildren<Dropdown>();
            languagesDropdown.ClearOptions();
            int thisLanguage = 0;

            if (localizationFiles.Length > 0)
            {
                languages = new List<string>();
                List<string> usableLanguages = new List<string>();

                foreach (string element in localizationFiles)
                {
                    languages.Add(element);
                }

                for (int i = 0; i < languages.Count; i++)
                {
                    string dataAsJson = string.Empty;

                    // Paths containing "://" are URLs, which must be fetched with WWW and awaited.
                    // Plain file paths are read synchronously, then the coroutine yields one frame
                    // per file.
                    if (languages[i].Contains("://"))
                    {
                        using (WWW webRequest = new WWW(languages[i]))
                        {
                            yield return webRequest;
                            dataAsJson = webRequest.text;
                        }
                    }
                    else
                    {
                        dataAsJson = System.IO.File.ReadAllText(languages[i]);
                        yield return null;
                    }
                    if (dataAsJson != null)
                    {
                        var loadedData = JsonConvert.DeserializeObject<LocalizationData>(dataAsJson);
                        // The stored entry becomes the bare file name, which is the key
                        // SetLanguage passes to LoadTextLocalized and the value compared with
                        // loadedLocalization. The dropdown instead shows the localizationName read
                        // from inside the file.
                        languages[i] = System.IO.Path.GetFileNameWithoutExtension(languages[i]);
                        usableLanguages.Add(loadedData.localizationName);

                        // Remembers the index of the loaded language so the dropdown opens on it;
                        // it stays at 0 if nothing matches.
                        if (languages[i] == LocalizationManager.Instance.loadedLocalization)
                        {
                            thisLanguage = i;
                        }
                    }
                }

                languagesDropdown.AddOptions(usableLanguages);
                languagesDropdown.value = thisLanguage;
                languagesDropdown.RefreshShownValue();
            }
            else
            {
                // With no localization files the dropdown is left empty and locked, so SetLanguage
                // cannot be triggered from it.
                languagesDropdown.interactable = false;
            }
        }

        public void CreateSettings()
        {
            // Volume Management
            PlayerPrefs.SetFloat("MusicVolume", 1);
            PlayerPrefs.SetFloat("SFXVolume", 1);
            PlayerPrefs.SetFloat("VoiceVolume", 1);

            // Boolean Management
            MideLix.Helpers.PlayerPrefs.SetBool("Screenshake", true);
            MideLix.Helpers.PlayerPrefs.SetBool("ShowCG", true);
            MideLix.Helpers.PlayerPrefs.SetBool("SpeedUpSales", false);

            // Textbox Speed Management

            PlayerPrefs.SetFloat("TextSpeed", 2);

            // Set Has Settings
            MideLix.Helpers.PlayerPrefs.SetBool("HasSettings", true);   

            // Save Preferences
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Sets in-game resolution
        /// </summary>
        public void SetResolution(Dropdown resolution)
        {
            // The dropdown value indexes the filtered resolution list built in LoadSettings. The
            // current fullscreen state is kept.
            Resolution newResolution = resolutions[resolution.value];
            Screen.SetResolution(newResolution.width, newResolution.height, Screen.fullScreen);
        }

        /// <summary>
        /// Sets fullscreen
        /// </summary>
        public void SetFullscreen(Toggle toggle)
        {
            Screen.fullScreen = toggle.isOn;
            UpdateToggle(toggle);
        }

        /// <summary>
        /// Sets screen shaking for events
        /// </summary>
        public void SetScreenShake(Toggle toggle)
        {
            MideLix.Helpers.PlayerPrefs.SetBool("Screenshake", toggle.isOn);
            screenshakingAllowed = toggle.isOn;
            UpdateToggle(toggle);
        }

        /// <summary>
        /// Sets the Show CGs
        /// </summary>
        public void SetShowCG(Toggle toggle)
        {
            MideLix.Helpers.PlayerPrefs.SetBool("ShowCG", toggle.isOn);
            this.showCG = toggle.isOn;
            UpdateToggle(toggle);
        }

        /// <summary>
        /// Sets music volume
        /// </summary>
        public void SetMusicVolume(Slider slider)
        {
            PlayerPrefs.SetFloat("MusicVolume", slider.value);

            RuntimeManager.GetBus("bus:/Music").setVolume(slider.value);
            // The sibling "Value" label shows the 0–1 slider value as a whole percentage.
            slider.transform.Find("Value").GetComponent<TMPro.TextMeshProUGUI>().text = Mathf.RoundToInt(slider.value * 100).ToString();
        }

        /// <summary>
        /// Sets SFX volume
        /// </summary>
        public void SetSFXVolume(Slider slider)
        {
            PlayerPrefs.SetFloat("SFXVolume", slider.value);
            
            RuntimeManager.GetBus("bus:/SFX").setVolume(slider.value);
            slider.transform.Find("Value").GetComponent<TMPro.TextMeshProUGUI>().text = Mathf.RoundToInt(slider.value * 100).ToString();
        }

        /// <summary>
        /// Sets voice volume
        /// </summary>
        public void SetVoiceVolume(Slider slider)
        {
            PlayerPrefs.SetFloat("VoiceVolume", slider.value);
 
            RuntimeManager.GetBus("bus:/SFX Voice").setVolume(slider.value);
            slider.transform.Find("Value").GetComponent<TMPro.TextMeshProUGUI>().text = Mathf.RoundToInt(slider.value * 100).ToString();
        }

        /// <summary>
        /// Sets the speed up sales conversations
        /// </summary>
        public void SetSpeedUpSales(Toggle toggle)
        {
            MideLix.Helpers.PlayerPrefs.SetBool("SpeedUpSales", toggle.isOn);
            this.speedUpSales = toggle.isOn;
            UpdateToggle(toggle);
        }

        /// <summary>
        /// Sets the text speed
        /// </summary>
        public void SetTextSpeed(Slider slider)
        {
            // Only the whole step is stored, matching the GetInt read in LoadSettings.
            PlayerPrefs.SetInt("TextSpeed", (int)slider.value);
            ConvertTextSpeed((int)slider.value, slider);
        }

        /// <summary>
        /// Converts value from slider to textSpeed value
        /// </summary>
        private void ConvertTextSpeed(int value, Slider slider)
        {
            LocalizedText textID = slider.GetComponentInChildren<LocalizedText>();

            // Each step sets both the multiplier and the localization key for the slider's label.
            // A value outside 1–4 changes neither but still refreshes the label.
            switch (value)
            {
                case 1:
                    textSpeed = 2f;
                    textID.key = "ui_settings_textspeed_slow";
                    break;
                case 2:
                    textSpeed = 1f;
                    textID.key = "ui_settings_textspeed_default";
                    break;
                case 3:
                    textID.key = "ui_settings_textspeed_fast";
                    textSpeed = 0.5f;
                    break;
                case 4:
                    textID.key = "ui_settings_textspeed_instaneous";
                    textSpeed = 0f;
                    break;
            }

            textID.UpdateLocalization();
        }

        /// <summary>
        /// Updates the visuals of a toggle to always display a checkmark
        /// </summary>
        /// <param name="toggle">Toggle element</param>
        public void UpdateToggle(Toggle toggle)
        {
            // When on, the resting image uses the on set's unactive sprite and hover/press use its
            // active sprite; when off, the off set is used the same way.
            if (toggle.isOn)
            {
                toggle.GetComponentInChildren<Image>().sprite = checkmarkOnSet.unactive;
                SpriteState state = toggle.spriteState;
                state.highlightedSprite = checkmarkOnSet.active;
                state.pressedSprite = checkmarkOnSet.active;

                // SpriteState is a struct, so the edited copy must be assigned back for the change
                // to take effect.
                toggle.spriteState = state;
            } else
            {
                toggle.GetComponentInChildren<Image>().sprite = checkmarkOffSet.unactive;
                SpriteState state = toggle.spriteState;
                state.highlightedSprite = checkmarkOffSet.active;
                state.pressedSprite = checkmarkOffSet.active;

                toggle.spriteState = state;
            }
        }

        /// <summary>
        /// Sets the language
        /// </summary>
        public void SetLanguage(Dropdown dropdown)
        {
            // The stored value is the file-name key built in RenderLanguageDropdown, not the
            // display name shown in the dropdown.
            string setting = languages[dropdown.value];
            LocalizationManager.Instance.LoadTextLocalized(setting);
            // Saved so the chosen language key persists in PlayerPrefs under "Language".
            PlayerPrefs.SetString("Language", setting);
        }

        /// <summary>
        /// Deletes all save files
        /// </summary>
        public void DeleteSaveFiles()
        {
            string[] elements = new string[]
            {
                "CaffiesJournal.dat",
                "HotCoffee.dat",
                "BigChug.dat"
            };

            // Each save file is deleted together with its ".bak" copy, so no backup is left
            // behind.
            foreach (string element in elements)
            {
                SaveDataManager.DeleteFile(element);
                SaveDataManager.DeleteFile(element + ".bak");
            }

            // The indicator is shown before the game reset, once all deletions have been
            // requested.
            GlobalManager.Instance.ShowSaveIndicator();
            GlobalManager.Instance.ResetGame();
        }

        public void ExportSaveData()
        {
            // Export and import are delegated to the first FileBrowsingStandalone found in the
            // scene.
            FindObjectOfType<FileBrowsingStandalone>().ExportFiles();
        }

        public void ImportSaveData()
        {
            FindObjectOfType<FileBrowsingStandalone>().ImportFiles();
        }
    }
}
