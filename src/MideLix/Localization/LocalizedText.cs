/*
 * Fills the TextMeshProUGUI on the same object with the text LocalizationManager gives for key,
 * followed by posteriorContent, and redraws it whenever a language is loaded while the component
 * is enabled.
 */
using TMPro;
using UnityEngine;

namespace MideLix.Localization
{
    /// <summary>
    /// Writes the text of its key, followed by posteriorContent, into the TextMeshProUGUI beside it.
    /// </summary>
    public class LocalizedText : MonoBehaviour
    {
        public string key;
        public string posteriorContent;

        private bool started;

        private void Start()
        {
            started = true;
            UpdateLocalization();
        }

        private void OnEnable()
        {
            LocalizationManager.OnUpdatedLocalization += UpdateLocalization;

            // OnEnable runs before the first Start, so the first refresh waits for Start; later
            // enables refresh at once to catch a language loaded while the component was disabled.
            if (started)
            {
                UpdateLocalization();
            }
        }

        private void OnDisable()
        {
            LocalizationManager.OnUpdatedLocalization -= UpdateLocalization;
        }

        public void UpdateLocalization()
        {
            string text = string.Empty;

            if (!string.IsNullOrEmpty(key))
            {
                text = LocalizationManager.Instance != null ? LocalizationManager.Instance.GetLocalizedText(key) : key;
            }

            GetComponent<TextMeshProUGUI>().text = text + posteriorContent;
        }
    }
}
