/*
 * Builds the glossary page from every term in the reference data. Start sorts the terms by their
 * localized name and creates one button per term. It inserts a letter marker whenever the first
 * character changes, counts unlocked terms for the completion line, and selects the first term.
 * OnEnable repeats the labelling and counting when the menu is shown again. Unity calls OnEnable
 * before Start, so on the first enable the dictionary is still empty and the refresh is skipped.
 * SetActiveTerm moves the highlight and fills the right page, hiding the details of terms that are
 * not unlocked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;
using MideLix.Localization;

namespace MideLix.CosplayCafe.Menus
{
    public class GlossaryMenu : MonoBehaviour
    {
        [Header("UI Elements - Left Page")]
        [SerializeField] private Transform termsList;
        [SerializeField] private GameObject termPrefab;
        [SerializeField] private GameObject letterPointerPrefab;
        [SerializeField] private LocalizedText completionText;
        [SerializeField] private GameObject completionStar;

        [Header("UI Elements - Right Page")]
        [SerializeField] private LocalizedText termName;
        [SerializeField] private LocalizedText categoryName;
        [SerializeField] private Image categoryIcon;
        [SerializeField] private Sprite unkownIcon;
        [SerializeField] private LocalizedText termInfo;

        /// <summary>
        /// Maps each term to its button so OnEnable can relabel the buttons without rebuilding
        /// them.
        /// </summary>
        private Dictionary<Term, GameObject> termsGameObjects = new Dictionary<Term, GameObject>();

        /// <summary>
        /// The current selection, set first in Start and then replaced by SetActiveTerm.
        /// </summary>
        private GameObject activeTermGO;
        private Term activeTerm;

        private void Start()
        {
            // Sorting uses the current language's text, so both the order and the letter markers
            // depend on the active localization.
            List<Term> orderedTerms = GlobalManager.Instance.reference.terms.OrderBy(x => LocalizationManager.Instance.GetLocalizedText(x.key)).ToList();

            // Starting from a space makes the first term get a marker unless its localized name
            // itself begins with a space.
            char activeLetter = ' ';

            int index = 0;
            int progress = 0;

            foreach (Term term in orderedTerms)
            {
                GameObject newTerm = GameObject.Instantiate(termPrefab, termsList);
                termsGameObjects.Add(term, newTerm);

                LocalizedText termText = newTerm.GetComponentInChildren<LocalizedText>();

                // Locked terms still get a button but show the "unknown" label, and only unlocked
                // terms add to progress.
                if (GlobalManager.Instance.ContainsTerm(term))
                {
                    progress++;
                    termText.key = term.key;
                    termText.UpdateLocalization();
                }
                else
                {
                    termText.key = "unknown";
                    termText.UpdateLocalization();
                }

                string locTerm = LocalizationManager.Instance.GetLocalizedText(term.key);
                // Each localized name must be non-empty, because its first character is read here.
                // The marker follows the real name even when the button shows "unknown".
                if (locTerm[0] != activeLetter)
                {
                    activeLetter = locTerm[0];

                    GameObject pointerGo = Instantiate(letterPointerPrefab, termsList);
                    pointerGo.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = activeLetter.ToString();
                    RectTransform rt = pointerGo.GetComponent<RectTransform>();
                    // Markers are placed at 60 units per preceding term plus 30, so the term at
                    // index 2 puts its letter at y = -150.
                    rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -(30 + (index) * 60f));
                }

                // Each listener captures this iteration's button and term, so clicking it selects
                // exactly that entry.
                newTerm.GetComponent<Button>().onClick.AddListener(() => SetActiveTerm(newTerm, term));

                index++;
                // The first term in sorted order becomes the initial selection.
                if (activeTermGO == null)
                {
                    activeTerm = term;
                    activeTermGO = newTerm;
                }
            }

            // For example, 7 unlocked terms out of 20 give 35%.
            float completion = (float)progress / GlobalManager.Instance.reference.terms.Count * 100f;
            // Rounding happens before the star check, so 249 of 250 (99.6%) becomes 100 and shows
            // the star.
            completion = Mathf.RoundToInt(completion);
            completionText.posteriorContent = " • " + progress + "/" + GlobalManager.Instance.reference.terms.Count + " (" + completion + "%)";
            completionText.UpdateLocalization();

            if (completion == 100)
            {
                completionStar.SetActive(true);
            }
            else
            {
                completionStar.SetActive(false);
            }

            SetActiveTerm(activeTermGO, activeTerm);
        }

        private void OnEnable()
        {
            if (termsGameObjects.Keys.Count == 0)
            {
                return;
            }

            int progress = 0;
            foreach (KeyValuePair<Term, GameObject> entry in termsGameObjects)
            {
                Term term = entry.Key;
                LocalizedText termText = entry.Value.GetComponentInChildren<LocalizedText>();

                if (GlobalManager.Instance.ContainsTerm(term))
                {
                    progress++;
                    termText.key = term.key;
                    termText.UpdateLocalization();
                }
                else
                {
                    termText.key = "unknown";
                    termText.UpdateLocalization();
                }
            }

            // Same calculation as in Start, with the rounding done inline for both the label and
            // the star.
            float completion = (float)progress / GlobalManager.Instance.reference.terms.Count * 100f;
            completionText.posteriorContent = " • " + progress + "/" + GlobalManager.Instance.reference.terms.Count + " (" + Mathf.RoundToInt(completion) + "%)";
            completionText.UpdateLocalization();
            completionStar.SetActive(Mathf.RoundToInt(completion) == 100);

            SetActiveTerm(activeTermGO, activeTerm);
        }

        /// <summary>
        /// activeTermGO must already be set, which requires Start to have created at least one
        /// term. The old button is reset before the new one is highlighted, so re-selecting the
        /// same term leaves it highlighted.
        /// </summary>
        public void SetActiveTerm(GameObject termGO, Term term)
        {
            activeTermGO.transform.GetChild(0).GetComponent<Image>().color = new Color(0.835f, 0.976f, 0.866f);
            termGO.transform.GetChild(0).GetComponent<Image>().color = new Color(0.415f, 0.909f, 0.545f);

            activeTermGO = termGO;
            activeTerm = term;

            // A locked term shows placeholder keys and the unknown icon instead of its real name,
            // category and info.
            if (GlobalManager.Instance.ContainsTerm(term))
            {
                termName.key = term.key;
                termName.UpdateLocalization();

                categoryName.key = term.category.nameKey;
                categoryName.UpdateLocalization();

                categoryIcon.sprite = term.category.icon;

                termInfo.key = term.infoKey;
                termInfo.UpdateLocalization();
            }
            else
            {
                termName.key = "unknown";
                termName.UpdateLocalization();

                categoryName.key = "unknown";
                categoryName.UpdateLocalization();

                termInfo.key = "term_unknown";
                termInfo.UpdateLocalization();

                categoryIcon.sprite = unkownIcon;
            }
        }
    }
}
