/*
 * Keeps one persistent object that holds the global journal data (unlocked CGs, terms and
 * profiles, and high scores) and drives scene changes, screen fades and pop-up notifications.
 * StartGame loads the journal file and turns its stored key lists into object lists by matching
 * them against the reference data. The Unlock methods add to those in-memory lists and queue a
 * notification. SaveGlobalData turns the lists back into key lists and writes the file. Fades,
 * scene loads and notifications run as coroutines on this object, so it has to stay alive across
 * scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Menus;
using MideLix.Localization;
using MideLix.Shipyard.Helpers;

namespace MideLix.CosplayCafe.Singletons
{
    /// <summary>
    /// Other code reaches the single copy through Instance, and most of the journal state lives in
    /// the public lists below.
    /// </summary>
    public class GlobalManager : SingletonBehaviour<GlobalManager>
    {
        [Header("Game State")]
        public bool isEndless;
        /// <summary>
        /// Set by other code. SequenceManager stops taking dialogue input while this is true.
        /// </summary>
        [ReadOnly]
        public bool journalOpen;
        [ReadOnly]
        public bool isNewGame;

        [Header("Data Reference")]
        public Reference reference;

        [Header("Global Unlocked Data")]
        public GameData globalData;
        /// <summary>
        /// These lists are the working copy of the unlocked content. They reach disk only when
        /// SaveGlobalData runs.
        /// </summary>
        public List<CG> unlockedCG;
        public List<Term> unlockedTerms;
        public List<Profile> unlockedProfiles;

        [Header("Support References")]
        [SerializeField]
        public GameObject notificationWindow;
        /// <summary>
        /// An FMOD event path played for each notification. When it is empty, notifications are
        /// silent.
        /// </summary>
        [EventRef]
        public string notificationSoundEvent;
        [HideInInspector]
        public SettingsManager Settings;
        [HideInInspector]
        public CustomCursor Cursor;

        private Canvas saveIndicator;

        private Canvas fadeCanvas;

        // - General Functions
        private void Awake()
        {
            // Only the registered instance is kept across scene loads, and any later copy destroys
            // its own GameObject.
            if (Instance == this)
            {
                DontDestroyOnLoad(this);
            }
            else
            {
                Destroy(gameObject);
            }

            // The first child must hold the fade canvas, and a child named "Save Indicator" must
            // exist, or these lookups throw.
            fadeCanvas = transform.GetChild(0).GetComponent<Canvas>();
            saveIndicator = transform.Find("Save Indicator").GetComponent<Canvas>();
            Settings = FindObjectOfType<SettingsManager>();
            Cursor = FindObjectOfType<CustomCursor>();

            // This runs before any save is read, so files copied from the old data folder are
            // there when StartGame loads the journal.
            SaveDataManager.TransferLegacyData();
        }

        public void StartGame()
        {
            // If no journal file exists yet, this gets fresh data that holds only the game
            // version, so none of the unlock keys below are found.
            globalData = SaveDataManager.LoadOrCreateData("CaffiesJournal.dat");

            // Each list is cleared and rebuilt from the file. Stored keys with no match in the
            // reference data are skipped.
            unlockedCG.Clear();
            if (globalData.Contains("cg_unlocked"))
            {
                foreach (string cgKey in globalData.ReturnValue<List<string>>("cg_unlocked"))
                {
                    CG loadedCG = reference.CG.Find(x => x.CGKey == cgKey);

                    if (loadedCG != null)
                    {
                        unlockedCG.Add(loadedCG);
                    }
                }
            }

            unlockedTerms.Clear();
            if (globalData.Contains("terms_unlocked"))
            {
                foreach (string unlockedTerm in globalData.ReturnValue<List<string>>("terms_unlocked"))
                {
                    Term term = reference.terms.Find(x => x.key == unlockedTerm);

                    if (term != null)
                    {
                        unlockedTerms.Add(term);
                    }
                }
            }

            unlockedProfiles.Clear();
            if (globalData.Contains("profiles_unlocked"))
            {
                // A profile key is checked against every character's main profile and every extra
                // profile, so a match can come from either place.
                foreach (string profileKey in globalData.ReturnValue<List<string>>("profiles_unlocked"))
                {
                    foreach (Character character in reference.characters)
                    {
                        if (character.mainProfile != null && character.mainProfile.key == profileKey)
                        {
                            unlockedProfiles.Add(character.mainProfile);
                        }

                        if (character.profiles.Count > 0)
                        {
                            foreach (Profile profile in character.profiles)
                            {
                                if (profile.key == profileKey)
                                {
                                    unlockedProfiles.Add(profile);
                                }
                            }
                        }
                    }
                }
            }

            // The journal canvas is turned on only after the lists are filled, so it opens with
            // the loaded data.
            transform.Find("Journal Canvas").gameObject.SetActive(true);
        }

        public void ChangeScene(string targetScene)
        {
            StartCoroutine(ChangeSceneIE(targetScene));
        }

        /// <summary>
        /// Input is turned off for the whole transition. The realtime waits keep going even when
        /// ResetGame has set timeScale to 0, and timeScale returns to 1 only once the new scene has
        /// loaded.
        /// </summary>
        private IEnumerator ChangeSceneIE(string targetScene)
        {
            GamePlayer.ToggleEventSystem(false);
            yield return new WaitForSecondsRealtime(0.75f);

            // Each frame, the loop checks whether the asynchronous load has finished before the
            // closing delay starts.
            AsyncOperation loadScene = SceneManager.LoadSceneAsync(targetScene);
            while (!loadScene.isDone)
                yield return null;

            yield return new WaitForSecondsRealtime(0.75f);

            Time.timeScale = 1f;
            GamePlayer.ToggleEventSystem(true);
        }

        /// <summary>
        /// sortOrder places the fade canvas above or below other canvases. ResetGame passes 2.
        /// </summary>
        public void ProcessFade(bool fadeIn, int sortOrder)
        {
            fadeCanvas.sortingOrder = sortOrder;

            Animator transitionAnimator = fadeCanvas.GetComponentInChildren<Animator>();
            // Both fade parameters are cleared before one trigger is set, so a fade set earlier
            // does not also play.
            transitionAnimator.SetBool("Fade In", false);
            transitionAnimator.SetBool("Fade Out", false);

            if (fadeIn)
            {
                transitionAnimator.SetTrigger("Fade In");
            }
            else
            {
                transitionAnimator.SetTrigger("Fade Out");
            }
        }

        // - CG Functions
        public void UnlockCG(CG CG)
        {
            // The notification and the add happen only on the first unlock, so repeated calls do
            // nothing.
            if (!unlockedCG.Contains(CG))
            {
                Notification notification = new Notification
                {
                    titleKey = "ui_notification_cg",
                    bodyKey = CG.CGKey
                };

                ShowNotification(notification);
                unlockedCG.Add(CG);
            }
        }

        public bool ContainsCG(CG CG)
        {
            return unlockedCG.Contains(CG);
        }

        // - Term Functions
        public void UnlockTerm(Term term)
        {
            if (!unlockedTerms.Contains(term))
            {
                Notification notification = new Notification
                {
                    titleKey = "ui_notification_term",
                    bodyKey = term.key
                };

                ShowNotification(notification);
                unlockedTerms.Add(term);
            }
        }

        public bool ContainsTerm(Term term)
        {
            return unlockedTerms.Contains(term);
        }

        // - Profile Functions
        public void UnlockProfile(Profile profile)
        {
            if (!unlockedProfiles.Contains(profile))
            {
                // The notification text uses notificationKey, while saving uses the profile's key.
                Notification notification = new Notification
                {
                    titleKey = "ui_notification_profile",
                    bodyKey = profile.notificationKey
                };

                ShowNotification(notification);
                unlockedProfiles.Add(profile);
            }
        }

        public bool ContainsProfile(Profile profile)
        {
            return unlockedProfiles.Contains(profile);
        }

        // - Notification Functions
        public void ShowNotification(Notification notification)
        {
            StartCoroutine(ShowNotificationIE(notification));
        }

        /// <summary>
        /// A notification waits until the window is closed. Each waiting coroutine checks again
        /// every frame, so once one opens the window the others go on waiting.
        /// </summary>
        private IEnumerator ShowNotificationIE(Notification notification)
        {
            while (notificationWindow.activeInHierarchy)
                yield return null;

            if (notificationSoundEvent != string.Empty)
            {
                RuntimeManager.PlayOneShot(notificationSoundEvent);
            }

            // The window's first child must be the title text and its second child the body text.
            LocalizedText title = notificationWindow.transform.GetChild(0).GetComponent<LocalizedText>();
            title.key = notification.titleKey;
            title.UpdateLocalization();

            LocalizedText body = notificationWindow.transform.GetChild(1).GetComponent<LocalizedText>();
            body.key = notification.bodyKey;
            body.UpdateLocalization();

            notificationWindow.SetActive(true);
        }

        // - Highscores
        public void CheckForHighscore()
        {
            // Both values are read from the current run's game variables and cast to int.
            int finalMoney = (int)GameManager.Instance.GetVariableValue(GameManager.Instance.moneyVariable);
            int moneyEarned = (int)GameManager.Instance.GetVariableValue(GameManager.Instance.totalMoneyEarned);

            // When a key is missing, the result counts as a new record. A stored 500 against a
            // final 620 notifies and stores 620, while a tie changes nothing.
            if (globalData.Contains("highscore_money_final"))
            {
                if (globalData.ReturnValue<int>("highscore_money_final") < finalMoney)
                {
                    Notification notification = new Notification
                    {
                        titleKey = "ui_notification_highscore",
                        bodyKey = "ui_notification_highscore_moneyfinal"
                    };

                    ShowNotification(notification);

                    globalData.SetValue("highscore_money_final", finalMoney);
                }
            }
            else
            {
                Notification notification = new Notification
                {
                    titleKey = "ui_notification_highscore",
                    bodyKey = "ui_notification_highscore_moneyfinal"
                };

                ShowNotification(notification);

                globalData.SetValue("highscore_money_final", finalMoney);
            }

            if (globalData.Contains("highscore_money_earned"))
            {
                if (globalData.ReturnValue<int>("highscore_money_earned") < moneyEarned)
                {
                    Notification notification = new Notification
                    {
                        titleKey = "ui_notification_highscore",
                        bodyKey = "ui_notification_highscore_moneyearned"
                    };

                    ShowNotification(notification);

                    globalData.SetValue("highscore_money_earned", moneyEarned);
                }
            }
            else
            {
                Notification notification = new Notification
                {
                    titleKey = "ui_notification_highscore",
                    bodyKey = "ui_notification_highscore_moneyearned"
                };

                ShowNotification(notification);

                globalData.SetValue("highscore_money_earned", moneyEarned);
            }

            ShowSaveIndicator();

            // Each call writes the journal file, even when neither score changed.
            SaveGlobalData();
        }

        public void SaveGlobalData()
        {
            // This flag marks the file as global data. The loader reads it when deciding whether
            // to stamp a save as imported.
            globalData.SetValue("is_globaldata", true);

            // An empty list writes nothing for its key, so a value already in globalData stays as
            // it is.
            if (unlockedCG.Count > 0)
            {
                List<string> cgKeys = new List<string>();
                foreach (CG cg in unlockedCG)
                {
                    cgKeys.Add(cg.CGKey);
                }
                globalData.SetValue("cg_unlocked", cgKeys);
            }

            if (unlockedTerms.Count > 0)
            {
                List<string> termKeys = new List<string>();
                foreach (Term term in unlockedTerms)
                {
                    termKeys.Add(term.key);
                }
                globalData.SetValue("terms_unlocked", termKeys);
            }

            if (unlockedProfiles.Count > 0)
            {
                List<string> profileKeys = new List<string>();
                foreach (Profile profile in unlockedProfiles)
                {
                    profileKeys.Add(profile.key);
                }
                globalData.SetValue("profiles_unlocked", profileKeys);
            }

            SaveDataManager.SaveData(globalData, "CaffiesJournal.dat");
        }

        // - Support Functions
        public void ShowSaveIndicator()
        {
            saveIndicator.gameObject.SetActive(true);
        }

        public void OpenURL(string url)
        {
            Application.OpenURL(url);
        }

        // - Reset Game
        public void ResetGame()
        {
            // The sequence music and management music are each stopped only if that object is in
            // the current scene. The bus stop below then fades out anything still playing on
            // Music.
            SequenceManager sequenceManager = FindObjectOfType<SequenceManager>();

            if (sequenceManager != null)
            {
                sequenceManager.EndSequenceMusicPrematurely();
            }

            Management.ManagementPhase managementPhase = FindObjectOfType<Management.ManagementPhase>();

            if (managementPhase != null)
            {
                managementPhase.FadeOutManagementMusicPrematurely();
            }

            RuntimeManager.GetBus("bus:/Music").stopAllEvents(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

            // Time is frozen during the reset. The ChangeScene coroutine puts timeScale back to 1
            // after the Disclaimer scene loads.
            Time.timeScale = 0;

            // This expects a JournalMenu in the scene and throws if there is none.
            FindObjectOfType<JournalMenu>().CloseJournal();

            GameObject globalJournalCanvas = transform.Find("Journal Canvas").gameObject;
            globalJournalCanvas.transform.GetChild(1).gameObject.SetActive(false);
            globalJournalCanvas.SetActive(false);

            // The fade out begins at once, while ChangeScene waits 0.75 real seconds before
            // loading the scene.
            ProcessFade(false, 2);
            ChangeScene("Disclaimer");
        }
    }
}
