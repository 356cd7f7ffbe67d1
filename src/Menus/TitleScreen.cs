/*
 * Sets up the title screen and hands off to the game scene. Start resets GlobalManager's mode
 * flags and the time scale, then starts the title music. When none of the three save files exist,
 * it marks a first start-up. Otherwise it fills the arcade and endless save boxes and the
 * high-score sticker from them. Either way it fades in after a quarter second. The load methods
 * set isEndless and isNewGame before LoadGameScene stops the music and changes to the "Game"
 * scene.
 */
using System;
using System.Collections;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;
using MideLix.Localization;
using TMPro;

namespace MideLix.CosplayCafe.Menus
{
    public class TitleScreen : MonoBehaviour
    {
        [Header("Music")]
        [EventRef] public string titleMusicEvent;
        private EventInstance titleMusicInstance;

        [Header("Canvas Elements")]
        [SerializeField] private GameObject saveDialog;
        [SerializeField] private GameObject espressoSave;
        [SerializeField] private GameObject espressoExplanation;
        [SerializeField] private GameObject endlessSave;
        [SerializeField] private GameObject endlessExplanation;
        [SerializeField] private GameObject highscoreSticker;
        [SerializeField] private TextMeshProUGUI moneyEarnedHighscoreValue;
        [SerializeField] private TextMeshProUGUI moneyFinalHighscoreValue;

        [Header("Reference Variables")]
        [SerializeField] private Variable dayVariable;
        [SerializeField] private Variable moneyVariable;

        // Local Variables
        private bool firstStartUp;

        // Functions
        private IEnumerator Start()
        {
            GlobalManager.Instance.StartGame();
            GlobalManager.Instance.isEndless = false;
            // Both flags start false on each visit to the title, so only the load methods below
            // change them.
            GlobalManager.Instance.isNewGame = false;

            // Resets time to normal speed, which the journal sets to 0 while open.
            Time.timeScale = 1f;

            if(this.titleMusicEvent != string.Empty)
            {
                this.titleMusicInstance = RuntimeManager.CreateInstance(this.titleMusicEvent);
                this.titleMusicInstance.start();
            }

            // With no save files at all, the save boxes and sticker are skipped and firstStartUp
            // makes the play button start a new arcade game directly.
            if(TitleScreen.CheckNoSaveData())
            {
                this.firstStartUp = true;
                yield return new WaitForSeconds(0.25f);
                GlobalManager.Instance.ProcessFade(true, 5);
                yield break;
            }

            // Each mode's box shows its save details when the file exists; otherwise the box is
            // hidden and its explanation shown instead.
            if(SaveDataManager.SaveExists("HotCoffee.dat"))
            {
                GameData gameData = SaveDataManager.LoadData("HotCoffee.dat");
                SaveBoxInformation(gameData, this.espressoSave.transform);
                this.espressoSave.SetActive(true);
            }
            else
            {
                this.espressoSave.SetActive(false);
                this.espressoExplanation.SetActive(true);
            }

            if(SaveDataManager.SaveExists("BigChug.dat"))
            {
                GameData gameData = SaveDataManager.LoadData("BigChug.dat");
                SaveBoxInformation(gameData, this.endlessSave.transform);
                this.endlessSave.SetActive(true);
            }
            else
            {
                this.endlessSave.SetActive(false);
                this.endlessExplanation.SetActive(true);
            }

            // The sticker needs both high-score keys; if the journal file is absent, the sticker's
            // active state is left untouched.
            if(SaveDataManager.SaveExists("CaffiesJournal.dat"))
            {
                GameData journalData = SaveDataManager.LoadData("CaffiesJournal.dat");
                if(journalData.Contains("highscore_money_earned") && journalData.Contains("highscore_money_final"))
                {
                    highscoreSticker.SetActive(true);

                    int highscoreMoneyEarned = journalData.ReturnValue<int>("highscore_money_earned");
                    int highscoreMoneyFinal = journalData.ReturnValue<int>("highscore_money_final");

                    moneyEarnedHighscoreValue.text = highscoreMoneyEarned + "$";
                    moneyFinalHighscoreValue.text = highscoreMoneyFinal + "$";
                }
                else
                {
                    highscoreSticker.SetActive(false);
                }
            }

            yield return new WaitForSeconds(0.25f);
            GlobalManager.Instance.ProcessFade(true, 5);                    
        }

        private void SaveBoxInformation(GameData gameData, Transform infoBox)
        {
            // Day and money are read as floats under the keys of the assigned Variable assets.
            float day = gameData.ReturnValue<float>(this.dayVariable.key);
            float money = gameData.ReturnValue<float>(this.moneyVariable.key);

            // The shown day is one above the stored value, so a stored 4 is displayed as " 5".
            day += 1;

            // Catch Components
            Transform leftPage = infoBox.GetChild(1);

            leftPage.Find("Day").GetComponent<LocalizedText>().posteriorContent = " " + day;
            leftPage.Find("Money").GetComponent<LocalizedText>().posteriorContent = " " + money + "$";
        }

        /// <summary>
        /// Returns true only when none of the journal, arcade and endless save files exist.
        /// </summary>
        private static bool CheckNoSaveData()
        {
            if(SaveDataManager.SaveExists("CaffiesJournal.dat")) return false;
            if(SaveDataManager.SaveExists("HotCoffee.dat")) return false;
            if(SaveDataManager.SaveExists("BigChug.dat")) return false;

            return true;
        }

        public void OpenSavesDialog()
        {
            // On a first start-up no dialog is shown and a new arcade game starts.
            if (this.firstStartUp == false)
            {
                this.saveDialog.SetActive(true);
                return;
            }
            
            CreateNewArcadeSave();
        }

        // Loading Saves
        public void LoadArcadeSave()
        {
            GlobalManager.Instance.isEndless = false;
            LoadGameScene();
        }

        public void LoadEndlessSave()
        {
            GlobalManager.Instance.isEndless = true;
            LoadGameScene();
        }

        public void CreateNewArcadeSave()
        {
            GlobalManager.Instance.isEndless = false;
            GlobalManager.Instance.isNewGame = true;
            LoadGameScene();
        }

        public void CloseSavesDialog()
        {
            // Closing relies on the dialog's "Fade Out" animator trigger rather than deactivating
            // it.
            this.saveDialog.GetComponent<Animator>().SetTrigger("Fade Out");
        }

        public void LoadGameScene()
        {
            // Music is stopped only when an event was assigned, matching the check in Start;
            // ALLOWFADEOUT lets it fade out rather than cut.
            if (this.titleMusicEvent != string.Empty)
            {
                this.titleMusicInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }

            GlobalManager.Instance.ProcessFade(false, 5);
            GlobalManager.Instance.ChangeScene("Game");
        }

        public void OpenDialog(GameObject dialog)
        {
            dialog.SetActive(true);
        }

        public void CloseDialog(GameObject dialog)
        {
            dialog.GetComponent<Animator>().SetTrigger("Fade Out");
        }

        public void QuitGame()
        {
            Application.Quit();
        }

        // Open URL
        public void OpenURL(string url)
        {
            // Opening the link is handed to GlobalManager.
            GlobalManager.Instance.OpenURL(url);
        }
    }
}
