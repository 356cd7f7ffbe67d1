/*
 * Drives the start-up check screen. Start fades in and runs the scene's GameCheck, which reports
 * back through CallbackOnCheck. The callback picks header and body localization keys and hides
 * buttons according to the result and the playtesting flag, then shows the dialog. An OK result
 * outside playtesting skips the dialog and goes straight to ContinueToGame. ContinueToGame changes
 * to the Title scene only once the "SeenAdultWarning" preference is set; otherwise it swaps to the
 * adult warning panel, whose confirmation sets that preference and then changes scene. The export
 * button delegates to the FileBrowsingStandalone found in the scene.
 */
using UnityEngine;
using MideLix.CosplayCafe.Singletons;
using MideLix.Helpers;
using MideLix.Localization;
using MideLix.Shipyard.Security;
using PlayerPrefs = MideLix.Helpers.PlayerPrefs;

namespace MideLix.CosplayCafe.Menus
{
    public class GameCheckMenu : MonoBehaviour
    {
        /// <summary>
        /// Text components whose keys CallbackOnCheck rewrites, the dialog root it activates, and
        /// the animators for the check screen, the dialog and the adult warning.
        /// </summary>
        [Header("Dialogs")]
        [SerializeField] private LocalizedText headerText;
        [SerializeField] private LocalizedText bodyText;
        [SerializeField] private GameObject dialogsGO;
        [SerializeField] private Animator checkAnimator;
        [SerializeField] private Animator dialogAnimator;
        [SerializeField] private Animator adultAnimator;

        /// <summary>
        /// Buttons are only ever deactivated here, so each starts from whatever active state the
        /// scene gives it.
        /// </summary>
        [Header("Buttons")]
        [SerializeField] private GameObject websiteButton;
        [SerializeField] private GameObject continueToGameButton;
        [SerializeField] private GameObject quitButton;
        [SerializeField] private GameObject exportSaveData;
        [SerializeField] private GameObject adultQuitButton;

        private void Start()
        {
            GlobalManager.Instance.ProcessFade(true, 5);
            // The first GameCheck found in the scene runs the check and calls CallbackOnCheck with
            // its result.
            GameObject.FindObjectOfType<GameCheck>().PerformGameCheck(CallbackOnCheck);
        }

        ///<summary>Resulting processes from the result of the game check.</summary>
        public void CallbackOnCheck(CheckResult result, bool isPlaytesting)
        {
            // Export is enabled by default and hidden only for PlaytestingNoEndpoint.
            exportSaveData.SetActive(true);

            switch (result)
            {
                // The two playtesting results share the same text and both hide the continue
                // button; they differ only in whether export stays available.
                case CheckResult.PlaytestingNoEndpoint:
                    headerText.key = "ui_check_playtestingdisabled";
                    bodyText.key = "ui_check_playtestingdisabled_info";
                    continueToGameButton.SetActive(false);
                    exportSaveData.SetActive(false);
                    break;
                case CheckResult.PlaytestingDisabled:
                    headerText.key = "ui_check_playtestingdisabled";
                    bodyText.key = "ui_check_playtestingdisabled_info";
                    continueToGameButton.SetActive(false);
                    break;
                case CheckResult.SiteLocked:
                    headerText.key = "ui_check_unauthorizedsite";
                    bodyText.key = "ui_check_unauthorizedsite_info";
                    quitButton.SetActive(false);
                    continueToGameButton.SetActive(false);
                    break;
                // Unlike SiteLocked, this variant keeps the continue button and hides quit
                // instead.
                case CheckResult.SiteLockedNoEndpoint:
                    headerText.key = "ui_check_unauthorizedsite";
                    bodyText.key = "ui_check_unauthorizedsitenoendpoint_info";
                    quitButton.SetActive(false);
                    break;
                case CheckResult.VersionMismatch:
                    if (isPlaytesting)
                    {
                        headerText.key = "ui_check_outdatedversion";
                        bodyText.key = "ui_check_outdatedversion_playtestingdesktop_info";
                        continueToGameButton.SetActive(false);
                    }
                    else
                    {
                        headerText.key = "ui_check_updateavailable";
                        bodyText.key = "ui_check_outdatedversion_desktop_info";
                        quitButton.SetActive(false);
                    }
                    break;
                case CheckResult.OK:
                    if (isPlaytesting)
                    {
                        headerText.key = "ui_check_workinprogress";
                        bodyText.key = "ui_check_workinprogress_info";
                        quitButton.SetActive(false);
                    }
                    else
                    {
                        // Returning here skips the localization refresh and the dialog animation,
                        // so no check dialog appears before the game continues.
                        ContinueToGame();
                        return;
                    }
                    break;
            }


            // The keys change above, so the displayed strings must be re-resolved before the
            // dialog is shown. A result with no matching case keeps whatever keys the texts
            // already had.
            headerText.UpdateLocalization();
            bodyText.UpdateLocalization();

            checkAnimator.SetTrigger("Game Check");
            dialogsGO.SetActive(true);
        }

        ///<summary>This launches the game by leaving the <see cref="GameCheckMenu"/> scene. If there is no consent regarding adult content, it'll stop and display a warning instead.</summary>
        public void ContinueToGame()
        {
            // The preference defaults to false, so a first run always shows the adult warning
            // instead of leaving the scene.
            if (!PlayerPrefs.GetBool("SeenAdultWarning", false))
            {
                checkAnimator.SetTrigger("Game Check");
                adultAnimator.gameObject.SetActive(true);
                // On the direct OK path the dialog was never activated, so it is faded out only
                // when it is visible.
                if (dialogAnimator.gameObject.activeInHierarchy)
                {
                    dialogAnimator.SetTrigger("Fade Out");
                }
            }
            else
            {
                GlobalManager.Instance.ProcessFade(false, 5);
                GlobalManager.Instance.ChangeScene("Title");
            }
        }

        ///<summary>This is called after the player confirms consent regarding the nature of this content.</summary>
        public void ContinueToGameConfirmAdult()
        {
            // The consent is stored before the scene change, so later calls to ContinueToGame go
            // straight to Title.
            PlayerPrefs.SetBool("SeenAdultWarning", true);
            GlobalManager.Instance.ProcessFade(false, 5);
            GlobalManager.Instance.ChangeScene("Title");
        }

        public void ExportSaveData()
        {
            // Export uses the first FileBrowsingStandalone found in the loaded scene.
            GameObject.FindObjectOfType<FileBrowsingStandalone>().ExportFiles();
        }

        public void QuitGame()
        {
            Application.Quit();
        }

        public void OpenWebPage()
        {
            Application.OpenURL("http://studio.example/games/whipped-and-steamy");
        }

        public void OpenWebpage(string webAdress)
        {
            Application.OpenURL(webAdress);
        }
    }
}
