/*
 * Drives the in-game journal. The cancel button toggles it. Opening freezes game time through
 * Time.timeScale and raises the journalOpen flag on GlobalManager. Closing undoes both and plays a
 * close animation instead of deactivating the menu. Tabs are UITab entries that pair a button with
 * a page object. SwapTab shows the matching page and sets each tab button to the active or
 * unactive sprite of its ButtonSet.
 */
using UnityEngine;
using FMODUnity;
using System;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;
using UnityEngine.UI;
using MideLix.Localization;

namespace MideLix.CosplayCafe.Menus
{
    public class JournalMenu : MonoBehaviour
    {
        [Header("Tabs")]
        [SerializeField] GameObject journalMenu;
        [SerializeField] UITab[] journalTabs;

        [Header("Sounds")]
        [SerializeField] [EventRef] string openSound;
        [SerializeField] [EventRef] string closeSound;

        UITab activeTab;

        // Functions
        public void OpenJournal()
        {
            Time.timeScale = 0;
            GlobalManager.Instance.journalOpen = true;
            journalMenu.SetActive(true);
            // Opening always starts on the first configured tab, so journalTabs needs at least one
            // entry.
            SwapTab(journalTabs[0].tab);
        }

        private void Update()
        {
            if(GamePlayer.GetPlayer().GetButtonDown("UICancel"))
            {
                // Whether the journal counts as open is read from the menu object's active state,
                // not from the journalOpen flag.
                if(journalMenu.activeInHierarchy)
                {
                    RuntimeManager.PlayOneShot(closeSound);
                    CloseJournal();
                }
                else
                {
                    RuntimeManager.PlayOneShot(openSound);
                    OpenJournal();
                }
            }
        }

        public void SwapTab(GameObject targetTab)
        {
            foreach(UITab tab in journalTabs)
            {
                // Tabs are matched by page object reference; if none matches, every tab is hidden
                // and activeTab keeps its previous value.
                if(tab.tab == targetTab)
                {
                    activeTab = tab;
                    tab.SetTabActive();
                }
                else
                {
                    tab.SetTabUnactive();
                }
            }
        }

        public void CloseJournal()
        {
            Time.timeScale = 1f;
            GlobalManager.Instance.journalOpen = false;

            // The menu object stays active here; hiding it is left to the "Close" trigger on the
            // child found by the exact name "Journal Menu".
            transform.Find("Journal Menu").GetComponent<Animator>().SetTrigger("Close");
            // PlayerPrefs are written to disk each time the journal closes.
            PlayerPrefs.Save();
        }
    }

    [Serializable]
    public class UITab
    {
        public Button tabButton;
        public GameObject tab;
        public ButtonSet buttonSet;

        public void SetTabActive()
        {
            tab.SetActive(true);
            tabButton.GetComponent<Image>().sprite = buttonSet.active;
        }

        public void SetTabUnactive()
        {
            tab.SetActive(false);
            tabButton.GetComponent<Image>().sprite = buttonSet.unactive;
        }
    }

    [Serializable]
    public class ButtonSet
    {
        public Sprite active;
        public Sprite unactive;
    }
}
