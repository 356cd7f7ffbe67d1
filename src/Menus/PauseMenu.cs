/*
 * Prepares the pause menu each time it is enabled. While the Title scene is active, the
 * return-to-title button is dimmed and made unclickable. Every child dialog under dialogTransform
 * is hidden, and the high-score sticker is filled from the journal save. Dialogs open by
 * activation and close through a "Fade Out" animator trigger, and the quit dialog's text key
 * depends on the current scene. Returning to the title first closes the journal, which restores
 * normal time scale.
 */
using UnityEngine;
using TMPro;
using MideLix.CosplayCafe.Singletons;
using UnityEngine.Networking;
using MideLix.Localization;
using UnityEngine.SceneManagement;
using MideLix.CosplayCafe.Data;

namespace MideLix.CosplayCafe.Menus
{
    public class PauseMenu : MonoBehaviour
    {
        // Variables
        [Header("References")]
        [SerializeField] private GameObject titleButton;
        [SerializeField] private LocalizedText quitText;
        [SerializeField] private GameObject quitButton;
        [SerializeField] private Transform dialogTransform;
        [SerializeField] private GameObject highscoreSticker;
        [SerializeField] private TextMeshProUGUI moneyEarnedHighscoreValue;
        [SerializeField] private TextMeshProUGUI moneyFinalHighscoreValue;

        // Functions
        private void OnEnable()
        {
            CanvasGroup titleCanvasGroup = titleButton.GetComponent<CanvasGroup>();

            // Alpha 0.5 with interactable and blocksRaycasts off greys the button out and stops
            // clicks; any other scene restores full opacity and input.
            if(SceneManager.GetActiveScene().name == "Title")
            {
                titleCanvasGroup.alpha = 0.5f;
                titleCanvasGroup.interactable = false;
                titleCanvasGroup.blocksRaycasts = false;
            }
            else
            {
                titleCanvasGroup.alpha = 1f;
                titleCanvasGroup.interactable = true;
                titleCanvasGroup.blocksRaycasts = true;
            }

            // Every dialog starts hidden each time the pause menu reappears, whatever state it was
            // left in.
            foreach(Transform dialog in dialogTransform)
            {
                dialog.gameObject.SetActive(false);
            }

            // The sticker is shown only when the journal save exists and holds both high-score
            // keys; either gap hides it and skips the rest.
            if(SaveDataManager.SaveExists("CaffiesJournal.dat") == false)
            {
                highscoreSticker.SetActive(false);
                return;
            }

            GameData journalData = SaveDataManager.LoadData("CaffiesJournal.dat");
            if(journalData.Contains("highscore_money_earned") == false || journalData.Contains("highscore_money_final") == false)
            {
                highscoreSticker.SetActive(false);
                return;
            }

            highscoreSticker.SetActive(true);
            int highscoreMoneyEarned = journalData.ReturnValue<int>("highscore_money_earned");
            int highscoreMoneyFinal = journalData.ReturnValue<int>("highscore_money_final");

            // Values are shown as the integer followed by a dollar sign, so 1200 becomes "1200$".
            moneyEarnedHighscoreValue.text = highscoreMoneyEarned + "$";
            moneyFinalHighscoreValue.text = highscoreMoneyFinal + "$";
        }

        public void OpenDialog(GameObject dialog)
        {
            dialog.SetActive(true);
        }

        public void RefreshQuitDialog()
        {
            if(SceneManager.GetActiveScene().name == "Title")
            {
                // The Title scene gets the menu wording of the quit dialog, and every other scene
                // gets the in-game wording.
                quitText.key = "ui_quitgame_dialog_menu";
                quitText.UpdateLocalization();
            }
            else
            {
                quitText.key = "ui_quitgame_dialog_game";
                quitText.UpdateLocalization();
            }
        }

        public void CloseDialog(GameObject dialog)
        {
            dialog.GetComponent<Animator>().SetTrigger("Fade Out");
        }

        public void ReturnToTitle()
        {
            // CloseJournal resets Time.timeScale to 1 and clears journalOpen before the scene
            // change.
            FindObjectOfType<JournalMenu>().CloseJournal();

            GameManager.Instance.BackToTitle();
        }

        public void QuitGame()
        {
            Application.Quit();
        }
    }
}
