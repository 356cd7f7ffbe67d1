/*
 * Drives the game's overlay UI: day and phase transition screens with localized labels, the
 * fast-forward hint and arrow, the relationship-progress card with its stamps and FMOD sound,
 * full-screen CG images, and generic and ending dialogs. The transition methods share state
 * through the cached transition Animator and the phase and day texts; each TransitionToPhase
 * copies the previous next-phase key into the current-phase label, so what it shows as current
 * depends on the call before it. Dialogs are dismissed through HideDialog, which only fires a
 * "Fade Out" trigger. The sequence-related dismiss handlers then call the sequence manager's
 * AdvanceSequence with 1.25f, so showing a card or dialog as part of a sequence leaves it paused
 * until the player clicks.
 */
using UnityEngine;
using MideLix.Localization;
using UnityEngine.UI;
using MideLix.CosplayCafe.Data;
using FMODUnity;
using FMOD.Studio;

namespace MideLix.CosplayCafe.Singletons
{
    public class GameCanvas : MonoBehaviour
    {
        [Header("Helper Elements")]
        [SerializeField] private GameObject fastForwardExplanation;
        [SerializeField] private GameObject fastForwardArrow;

        [Header("Relationship Elements")]
        [SerializeField] private GameObject relationshipUp;
        [SerializeField] private GameObject[] stampObjects;
        [EventRef] public string stampSoundEvent;

        [Header("Dialog Elements")]
        [SerializeField] private GameObject genericDialog;
        [EventRef] public string dialogSound;

        [SerializeField] private GameObject CGDisplay;

        [SerializeField] private GameObject endlessEndingDialog;
        [SerializeField] private GameObject wrongSaveDialog;

        [Header("Transition Elements")]
        [SerializeField] private GameObject transitionCanvas;
        [SerializeField] private LocalizedText currentPhaseText;
        [SerializeField] private LocalizedText nextPhaseText;
        [SerializeField] private LocalizedText currentDayText;
        [SerializeField] private LocalizedText nextDayText;
        /// <summary>
        /// Taken from transitionCanvas in Awake, so the transition methods must not run before this
        /// object's Awake.
        /// </summary>
        private Animator transitionAnimator;

        private void Awake()
        {
            transitionAnimator = transitionCanvas.GetComponent<Animator>();
        }

        /// <summary>
        /// Opens the first transition into management with the Intro bool set. The next-day label
        /// is the days variable plus one, e.g. a days value of 3 gives the key "ui_day" with the
        /// suffix " 4". The current-phase label is left untouched here.
        /// </summary>
        public void UnsequencedTransitionToManagement()
        {
            transitionCanvas.SetActive(true);

            nextPhaseText.key = "ui_mangament_phase";
            nextPhaseText.UpdateLocalization();

            transitionAnimator.SetBool("Intro", true);

            int nextDay = (int)GameManager.Instance.GetVariableValue(GameManager.Instance.daysVariable, false) + 1;
            
            nextDayText.key = "ui_day";
            nextDayText.posteriorContent = " " + nextDay;
            nextDayText.UpdateLocalization();
        }

        public void TransitionToPhase(GameState toState)
        {
            // Clears all four phase bools so that only the one set in the switch below is true;
            // otherwise a bool from an earlier transition would stay set alongside it.
            transitionAnimator.SetBool("Intro", false);
            transitionAnimator.SetBool("Management", false);
            transitionAnimator.SetBool("Breakdown", false);
            transitionAnimator.SetBool("Customer", false);

            // The phase being left becomes the current label, since nextPhaseText still holds the
            // key from the previous transition.
            currentPhaseText.key = nextPhaseText.key;
            currentPhaseText.UpdateLocalization();

            transitionCanvas.SetActive(true);

            // Example for Management on day 3: the current day reads " 3" and the next day " 4".
            // The Management case does not assign nextDayText.key, so it keeps its earlier key,
            // such as "ui_day" from UnsequencedTransitionToManagement.
            int currentDay = (int)GameManager.Instance.GetVariableValue(GameManager.Instance.daysVariable, false);

            switch (toState)
            {
                case GameState.Management:
                    nextPhaseText.key = "ui_mangament_phase";
                    nextPhaseText.UpdateLocalization();

                    currentDayText.key = "ui_day";
                    currentDayText.posteriorContent = " " + currentDay;
                    currentDayText.UpdateLocalization();

                    nextDayText.posteriorContent = " " + (currentDay + 1);
                    nextDayText.UpdateLocalization();

                    transitionAnimator.SetBool("Management", true);
                    break;
                case GameState.Breakdown:
                    nextPhaseText.key = "ui_breakdown_phase";
                    nextPhaseText.UpdateLocalization();

                    currentDayText.key = "ui_day";
                    currentDayText.posteriorContent = " " + currentDay;
                    currentDayText.UpdateLocalization();

                    transitionAnimator.SetBool("Breakdown", true);
                    break;
                // This case changes no day labels. A GameState that matches no case only clears
                // the bools and activates the canvas.
                case GameState.SpecialCustomer:
                    nextPhaseText.key = "ui_customer_phase";
                    nextPhaseText.UpdateLocalization();

                    transitionAnimator.SetBool("Customer", true);
                    break;
            }
        }

        public void ShowFastForwardExplanation() 
        {
            // Turning an already active object off before turning it on makes a repeated call go
            // through activation again, as on the first show.
            if (fastForwardExplanation.activeInHierarchy) fastForwardExplanation.SetActive(false);
            fastForwardExplanation.SetActive(true);
        }

        public void ShowFastForward(bool show)
        {
            if (show)
            {
                if (fastForwardArrow.activeInHierarchy) fastForwardArrow.SetActive(false);
                fastForwardArrow.SetActive(true);
                fastForwardArrow.GetComponent<Animator>().SetTrigger("Fade In");
            }
            else
            {
                // Hiding only fires the animator trigger; the arrow object itself is not
                // deactivated here.
                fastForwardArrow.GetComponent<Animator>().SetTrigger("Fade Out");
            }
        }

        public void AdvanceRelationship(Character characterAdvance)
        {
            // Music is halved while the card is open; HideRelationshipCard restores it to 1.
            GameManager.Instance.SequenceManager.SetMusicVolume(0.5f);

            // Relies on the card's child order: child 1 holds the status text and child 2 contains
            // a "Name" object.
            LocalizedText relationshipUpText = relationshipUp.transform.GetChild(1).GetComponent<LocalizedText>();
            LocalizedText characterName = relationshipUp.transform.GetChild(2).Find("Name").GetComponent<LocalizedText>();
            characterName.key = characterAdvance.nameKey;
            characterName.UpdateLocalization();

            // Zero-based index of the stamp just earned. For example, a relationship variable of 3
            // gives index 2; with 3 relationship sequences, 2 equals 3 - 1, so the "complete" text
            // is shown.
            int nextPhase = (int)GameManager.Instance.GetVariableValue(characterAdvance.relationshipVariable, false) - 1;

            if (nextPhase == characterAdvance.relationshipSequences.Count - 1)
            {
				relationshipUpText.key = "ui_relationshipcomplete";
                relationshipUpText.UpdateLocalization();
            }
            else
            {
                relationshipUpText.key = "ui_relationshipup";
                relationshipUpText.UpdateLocalization();
            }

            // With index 2, stamps 0 and 1 are shown still with their Animators off, stamp 2 is
            // shown with its Animator on so it plays, and any later stamps are hidden.
            for (int i = 0; i < stampObjects.Length; i++)
            {
                if (i < nextPhase)
                {
                    stampObjects[i].SetActive(true);
                    stampObjects[i].GetComponent<Animator>().enabled = false;
                }
                else if (i == nextPhase)
                {
                    stampObjects[i].SetActive(true);
                    stampObjects[i].GetComponent<Animator>().enabled = true;
                }
                else
                {
                    stampObjects[i].SetActive(false);
                }
            }

            // Skipped when no event path is set. The stamp index goes to the "Phase" parameter,
            // and release after start lets FMOD free the instance once it stops playing.
            if (stampSoundEvent != string.Empty)
            {
                EventInstance sound = RuntimeManager.CreateInstance(stampSoundEvent);
                sound.setParameterValue("Phase", nextPhase);
                sound.start();
                sound.release();
            }

            relationshipUp.SetActive(true);
        }

        public void ShowCG(CG CG, bool advanceOver)
        {
            CGDisplay.transform.GetChild(0).GetComponent<Image>().sprite = CG.CGImage;

            Button cgButton = CGDisplay.transform.GetChild(1).GetComponent<Button>();

            // Clearing listeners first stops handlers from piling up over repeated calls. When
            // advanceOver is true, the button is left with no runtime listener, so clicking it
            // neither hides the CG nor advances the sequence.
            if (!advanceOver) { cgButton.onClick.RemoveAllListeners(); cgButton.onClick.AddListener(() => HideCGDisplay()); }
            else cgButton.onClick.RemoveAllListeners();

            CGDisplay.SetActive(true);
        }

        public void ShowDialog(string dialogHeaderKey, string dialogBodyKey, float width, bool partSequence)
        {
            RuntimeManager.PlayOneShot(dialogSound);

            // Only the width of child 0 changes; its height keeps its layout value.
            RectTransform dialogRectTransform = genericDialog.transform.GetChild(0) as RectTransform;
            Vector2 sizeDelta = dialogRectTransform.sizeDelta;
            sizeDelta.x = width;
            dialogRectTransform.sizeDelta = sizeDelta;

            LocalizedText dialogTitle = dialogRectTransform.Find("Dialog Title").GetComponent<LocalizedText>();
            LocalizedText dialogText = dialogRectTransform.Find("Dialog Text").GetComponent<LocalizedText>();

            dialogTitle.key = dialogHeaderKey;
            dialogTitle.UpdateLocalization();

            dialogText.key = dialogBodyKey;
            dialogText.UpdateLocalization();

            // The second body section is hidden on every call, so a single-body dialog does not
            // keep text from an earlier two-body one.
            dialogRectTransform.Find("Divisor Line").gameObject.SetActive(false);
            dialogRectTransform.Find("Dialog Text 2").gameObject.SetActive(false);

            Button button = genericDialog.transform.GetChild(1).GetComponent<Button>();
            button.onClick.RemoveAllListeners();

            // A dialog in a sequence also advances the sequence on close; otherwise it just fades
            // out.
            if (partSequence) button.onClick.AddListener(() => HideDialogAdvanceSequence());
            else button.onClick.AddListener(() => HideDialog(genericDialog));

            genericDialog.SetActive(true);
        }

        public void ShowDialog(string dialogHeaderKey, string dialogBodyKey, string dialogBodyKey2, float width, bool partSequence)
        {
            // This must run first, because the one-body overload hides the divisor and second text
            // that are turned back on below.
            ShowDialog(dialogHeaderKey, dialogBodyKey, width, partSequence);

            Transform dialogTransform = genericDialog.transform.GetChild(0);
            LocalizedText dialogText2 = dialogTransform.Find("Dialog Text 2").GetComponent<LocalizedText>();

            dialogText2.key = dialogBodyKey2;
            dialogText2.UpdateLocalization();

            dialogTransform.Find("Divisor Line").gameObject.SetActive(true);
            dialogText2.gameObject.SetActive(true);
        }

        public void HideDialogAdvanceSequence()
        {
            HideDialog(genericDialog);
            GameManager.Instance.SequenceManager.AdvanceSequence(1.25f);
        }

        public void HideRelationshipCard()
        {
            // Undoes the 0.5 music volume set in AdvanceRelationship before the sequence moves on.
            GameManager.Instance.SequenceManager.SetMusicVolume(1f);
            HideDialog(relationshipUp);
            GameManager.Instance.SequenceManager.AdvanceSequence(1.25f);
        }

        public void HideCGDisplay()
        {
            HideDialog(CGDisplay);
            GameManager.Instance.SequenceManager.AdvanceSequence(1.25f);
        }

        public void ShowEndlessDialog()
        {
            RuntimeManager.PlayOneShot(dialogSound);

            endlessEndingDialog.SetActive(true);
        }

        public void ShowWrongSaveDialog()
        {
            RuntimeManager.PlayOneShot(dialogSound);

            wrongSaveDialog.SetActive(true);
        }

        /// <summary>
        /// Fades out the ending dialog and then returns to the title screen.
        /// </summary>
        public void NotConvertEndlessDialog()
        {
            HideEndlessDialog();
            GameManager.Instance.BackToTitle();
        }

        public void HideEndlessDialog()
        {
            HideDialog(endlessEndingDialog);
        }

        public void HideDialog(GameObject dialog)
        {
            // Needs an Animator on every dialog passed in. The object is not deactivated here,
            // only given the trigger, and the cursor's hover state is reset to false.
            dialog.GetComponent<Animator>().SetTrigger("Fade Out");
            GlobalManager.Instance.Cursor.IsHoveringObject(false);
        }
    }
}
