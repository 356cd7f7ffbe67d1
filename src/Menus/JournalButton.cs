/*
 * Forwards a button press to the first JournalMenu found in the loaded scene.
 */
using UnityEngine;

namespace MideLix.CosplayCafe.Menus
{
    public class JournalButton : MonoBehaviour
    {
        public void OpenJournal()
        {
            GameObject.FindObjectOfType<JournalMenu>().OpenJournal();
        }
    }
}
