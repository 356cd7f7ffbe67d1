/*
 * Builds and runs the character profile pages of the journal. Start creates one grid per group
 * from the reference character list and fills it with ProfileButton photos whose clicks call
 * SetActiveCharacter. It then shows the first grid and the first character. OnEnable refreshes
 * every button's unlock state and the overall completion count each time the menu reappears. Page
 * buttons cycle through the grids by group index. The right page shows the selected character's
 * name, icon, group, profile text, profile page buttons and, once unlocked, a CG button that opens
 * the full-screen viewer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;
using MideLix.Localization;

namespace MideLix.CosplayCafe.Menus
{
    public class ProfilesMenu : MonoBehaviour
    {
        // Variables
        [Header("UI Elements - Left Page")]
        [SerializeField] LocalizedText categoryName;
        [SerializeField] GameObject gridTabPrefab;
        [SerializeField] GameObject photoPrefab;
        [SerializeField] public ButtonSet unknownProfile;
        [SerializeField] LocalizedText completionText;
        [SerializeField] GameObject completionStar;
        [SerializeField] Image groupIcon;

        [Header("UI Elements - Right Page")]
        [SerializeField] LocalizedText characterName;
        [SerializeField] LocalizedText groupName;
        [SerializeField] Image characterIcon;
        [SerializeField] Sprite unkownIcon;
        [SerializeField] LocalizedText profileInfo;
        [SerializeField] Button cgButton;
        [SerializeField] Button mainButton;
        [SerializeField] public ButtonSet mainButtonSet;
        [SerializeField] List<Button> pageButtons;
        [SerializeField] public ButtonSet pageButtonSet;
        [Header("Helpers")]
        [SerializeField] Image cgViewer;
        
        // Variables
        private Dictionary<Group, GameObject> profileGrids = new Dictionary<Group, GameObject>();
        private List<ProfileButton> profileButtons = new List<ProfileButton>();
        private ProfileButton activeCharacter;
        private GameObject activeGrid;
        /// <summary>
        /// Index into the reference groups list of the grid currently shown.
        /// </summary>
        private int openProfileGrid;

        // Functions
        private void Start() 
        {
            // Create Profile Grids
            foreach(Character chara in GlobalManager.Instance.reference.characters)
            {
                // A character without a group has no page to be shown on
                if(chara.group == null) continue;

                // The first character of a group creates its grid and later ones reuse it, so
                // photos appear in the order of the character list.
                GameObject profileGrid = null;
                if(profileGrids.ContainsKey(chara.group) == false)
                {
                    profileGrid = Instantiate(gridTabPrefab, this.transform);
                    profileGrids[chara.group] = profileGrid;
                }
                else
                {
                    profileGrid = profileGrids[chara.group];
                }

                GameObject profileObj = Instantiate(photoPrefab, profileGrid.transform);
                ProfileButton profile = profileObj.GetComponent<ProfileButton>();
                profile.AssignProfileCharacter(chara);
                // The lambda captures this iteration's profile, so each photo selects its own
                // character.
                profileObj.GetComponent<Button>().onClick.AddListener(() => {this.SetActiveCharacter(profile); });
                this.profileButtons.Add(profile);
            }

            foreach(GameObject grid in profileGrids.Values)
            {
                grid.SetActive(false);
            }

            this.openProfileGrid = 0;
            this.SetActiveGrid(this.openProfileGrid);
            // Indexing profileButtons[0] requires at least one character with a group.
            this.SetActiveCharacter(profileButtons[0]);
            // Unity runs OnEnable before Start, when no buttons exist yet, so it is called again
            // here to refresh the new buttons and completion text.
            OnEnable();
        }

        private void OnEnable()
        {
            int totalComplete = 0;
            // Button refresh is skipped while the list is empty, but the completion text below is
            // still written.
            if(this.profileButtons.Count > 0)
            {
                foreach(ProfileButton pButton in this.profileButtons)
                {
                    pButton.RefreshProfileButton(this);
                    if(pButton.character.CheckIfCharacterComplete()) totalComplete++;
                }
                this.SetActiveGrid(this.openProfileGrid);
                // Reselecting the active character redraws the right page with any unlocks gained
                // while the menu was hidden.
                this.SetActiveCharacter(this.activeCharacter);
            }
            
            // The denominator counts every character in the reference list, including ones skipped
            // for having no group; for example 3 complete out of 7 gives 42.857, rounded to 43,
            // shown as " • 3/7 (43%)".
            float totalPercent = ((float)totalComplete / GlobalManager.Instance.reference.characters.Count) * 100;
            totalPercent = Mathf.RoundToInt(totalPercent);

            completionText.posteriorContent = " • " + totalComplete + "/" +
                GlobalManager.Instance.reference.characters.Count + " (" + totalPercent + "%)";
            // The star follows the rounded value, so 249 of 250 (99.6, rounded to 100) also shows
            // it.
            if(totalPercent == 100)
            {
                completionStar.SetActive(true);
            }
            else
            {
                completionStar.SetActive(false);
            }
            completionText.UpdateLocalization();
        }

        public void AdvancePage()
        {
            this.activeGrid.SetActive(false);
            this.openProfileGrid++;
            // Indices cycle from 0 to groups.Count - 2 and then wrap to 0, so with five groups the
            // pages go 0, 1, 2, 3, 0.
            if(this.openProfileGrid == GlobalManager.Instance.reference.groups.Count - 1)
            {
                this.openProfileGrid = 0;
            }
            SetActiveGrid(this.openProfileGrid);
        }

        public void ReturnPage()
        {
            this.activeGrid.SetActive(false);
            this.openProfileGrid--;
            if(this.openProfileGrid < 0)
            {
                // Going back from index 0 lands on groups.Count - 2, the highest index AdvancePage
                // reaches.
                this.openProfileGrid = GlobalManager.Instance.reference.groups.Count - 2;
            }
            this.SetActiveGrid(this.openProfileGrid);
        }

        private void SetActiveGrid(int grid)
        {
            Group group = GlobalManager.Instance.reference.groups[grid];
            // The lookup throws if the group at this index has no grid, that is, if no character
            // belongs to it.
            this.activeGrid = profileGrids[group];
            this.activeGrid.SetActive(true);
            this.categoryName.key = group.nameKey;
            this.categoryName.UpdateLocalization();
            this.groupIcon.sprite = group.icon;
        }

        public void SetActiveCharacter(ProfileButton profileButton)
        {
            // Set Unactive Profile Button
            if(this.activeCharacter != null)
            {
                if(this.activeCharacter.character.mainProfile != null && GlobalManager.Instance.ContainsProfile(this.activeCharacter.character.mainProfile))
                {
                    this.activeCharacter.GetComponent<Image>().sprite = this.activeCharacter.character.profileSet.unactive;
                }
                else
                {
                    this.activeCharacter.GetComponent<Image>().sprite = this.unknownProfile.unactive;
                }
            }

            bool characterUnlocked = true;
            this.activeCharacter = profileButton;
            Character chara = profileButton.character;

            // A character counts as unlocked once its main profile is in GlobalManager's
            // collection.
            if(GlobalManager.Instance.ContainsProfile(chara.mainProfile))
            {
                // Show Character Name
                this.characterName.key = chara.nameKey;
                this.characterName.UpdateLocalization();

                // Show Character Icon
                this.characterIcon.sprite = chara.icon;

                // Set Active Sprite
                profileButton.GetComponent<Image>().sprite = chara.profileSet.active;
            }
            else
            {
                characterUnlocked = false;

                // Show Unknown Name
                this.characterName.key = "unknown";
                this.characterName.UpdateLocalization();

                // Show Unknown Icon
                this.characterIcon.sprite = this.unkownIcon;

                // Set Active Sprite
                profileButton.GetComponent<Image>().sprite = this.unknownProfile.active;
            }

            // Show Character Group
            this.groupName.key = chara.group.nameKey;
            this.groupName.UpdateLocalization();

            // Set Main Page
            if(characterUnlocked)
            {
                this.mainButton.interactable = true;
                this.mainButton.GetComponent<Image>().color = Color.white;
                this.SetProfilePage(0);
            }
            else
            {
                this.mainButton.interactable = false;
                this.mainButton.GetComponent<Image>().color = Color.gray;
                this.profileInfo.key = "profile_unknown";
                this.profileInfo.UpdateLocalization();
            }

            // Set Profiles Buttons
            foreach(Button profile in this.pageButtons)
            {
                profile.gameObject.SetActive(false);
            }
            // pageButtons[i] must exist for each shown index, so the list needs at least as many
            // buttons as the smaller of the profile count and six.
            for(int i = 0; i < chara.profiles.Count && i < 6; i++)
            {
                Profile profile = chara.profiles[i];
                Button pageButton = this.pageButtons[i];
                pageButton.gameObject.SetActive(true);
                Image profileImg = pageButton.GetComponent<Image>();
                if(GlobalManager.Instance.ContainsProfile(profile))
                {
                    profileImg.color = Color.white;
                    pageButton.interactable = true;
                }
                else
                {
                    profileImg.color = Color.gray;
                    pageButton.interactable = false;
                }
            }
            
            // Hide CG Button
            if(chara.CG != null)
            {
                CG cg = chara.CG;
                if(GlobalManager.Instance.ContainsCG(cg))
                {
                    // Set Image States
                    cgButton.GetComponent<Image>().sprite = cg.cgButtonSet.unactive;
                    SpriteState cState = cgButton.spriteState;
                    cState.highlightedSprite = cg.cgButtonSet.active;
                    cState.pressedSprite = cg.cgButtonSet.active;
                    cgButton.spriteState = cState;

                    // Set Label Text
                    LocalizedText cgText = cgButton.transform.GetChild(0).GetComponent<LocalizedText>();
                    cgText.key = cg.CGKey;
                    cgText.UpdateLocalization();

                    // Set Button Functionality
                    cgButton.onClick.RemoveAllListeners();
                    cgButton.onClick.AddListener(() => { this.ViewCG(cg); });

                    // Turn Button on
                    cgButton.gameObject.SetActive(true);
                }
                else
                {
                    // Turn Button Off
                    cgButton.gameObject.SetActive(false);
                }
            }
            else
            {
                // Turn Button Off
                cgButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Page 0 is the main profile, and page n is profiles[n - 1] with pageButtons[n - 1]
        /// highlighted, so page 2 shows profiles[1]. Every button is reset to its unactive sprite
        /// first so only the chosen one looks active.
        /// </summary>
        public void SetProfilePage(int page)
        {
            mainButton.GetComponent<Image>().sprite = this.mainButtonSet.unactive;
            foreach(Button button in this.pageButtons)
            {
                button.GetComponent<Image>().sprite = this.pageButtonSet.unactive;
            }

            Profile profile = null;

            if(page == 0)
            {
                mainButton.GetComponent<Image>().sprite = this.mainButtonSet.active;
                profile = activeCharacter.character.mainProfile;
            }
            else
            {
                pageButtons[page - 1].GetComponent<Image>().sprite = this.pageButtonSet.active;
                profile = activeCharacter.character.profiles[page - 1];
            }

            // A null profile leaves the previous text in place.
            if(profile != null)
            {
                profileInfo.key = profile.key;
                profileInfo.UpdateLocalization();
            }
        }

        // CG
        public void ShowHideCGLabel(bool show)
        {
            // Toggles the button's first child, the same object that holds the CG label text.
            cgButton.transform.GetChild(0).gameObject.SetActive(show);
        }

        public void ViewCG(CG cg)
        {
            this.cgViewer.sprite = cg.CGImage;
            // The viewer stays open until CloseCG deactivates it.
            this.cgViewer.gameObject.SetActive(true);
        }

        public void CloseCG()
        {
            this.cgViewer.gameObject.SetActive(false);
        }
    }
}
