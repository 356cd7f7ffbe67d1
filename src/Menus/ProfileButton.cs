/*
 * Shows one photo button in the profiles grid, bound to a Character. RefreshProfileButton reads
 * unlock state from GlobalManager. With the main profile unlocked, it shows the character's own
 * sprites and localized name. It lights the completion star only when every extra profile is
 * unlocked too. Otherwise it shows the menu's unknown sprites and the "unknown" name.
 */
using UnityEngine;
using UnityEngine.UI;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;
using MideLix.Localization;

namespace MideLix.CosplayCafe.Menus
{
    public class ProfileButton : MonoBehaviour
    {
        public Character character;

        public void AssignProfileCharacter(Character chara)
        {
            character = chara;
        }

        public void RefreshProfileButton(ProfilesMenu menu)
        {
            // Catch Components
            GameObject completionStar = transform.Find("Buns Buns Star").gameObject;

            if(GlobalManager.Instance.ContainsProfile(character.mainProfile))
            {
                SetPhotoState(character.profileSet.active, character.profileSet.unactive);
                LocalizedText charText = GetComponentInChildren<LocalizedText>();
                charText.key = character.nameKey;
                charText.UpdateLocalization();
                if(GlobalManager.Instance.ContainsProfile(character.mainProfile) == false)
                {
                    completionStar.SetActive(false);
                    return;
                }

                // A single locked profile is enough to hide the star; an empty profiles list
                // leaves it shown.
                foreach(Profile profile in character.profiles)
                {
                    if (GlobalManager.Instance.ContainsProfile(profile) == false)
                    {
                        completionStar.SetActive(false);
                        return;
                    }
                }

                transform.Find("Buns Buns Star").gameObject.SetActive(true);
            }
            else
            {
                // A locked character never shows the star, whatever its extra profiles hold.
                completionStar.SetActive(false);
                SetPhotoState(menu.unknownProfile.active, menu.unknownProfile.unactive);
                LocalizedText charText = GetComponentInChildren<LocalizedText>();
                charText.key = "unknown";
                charText.UpdateLocalization();
            }
        }

        private void SetPhotoState(Sprite active, Sprite unactive)
        {
            // Catch Components
            Button thisButton = GetComponent<Button>();

            // Set Icons
            GetComponent<Image>().sprite = unactive;

            // SpriteState is a struct, so it is copied, edited and assigned back; the button shows
            // the unactive sprite normally and the active one on highlight and press.
            SpriteState cState = thisButton.spriteState;
            cState.highlightedSprite = active;
            cState.pressedSprite = active;
            thisButton.spriteState = cState;
        }
    }
}
