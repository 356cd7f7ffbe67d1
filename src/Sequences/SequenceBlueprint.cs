using Malee;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;
using MideLix.Localization;
using MideLix.Shipyard.Helpers;

namespace MideLix.CosplayCafe.Sequences
{
    [System.Serializable]
    /// <summary>
    /// The sequence actor represents a character's state within a sequence
    /// </summary>
    public class SequenceActor
    {
        /// <summary>
        /// The character data
        /// </summary>
        public CharacterActor actor;
        /// <summary>
        /// The instance of the character within the sequence
        /// </summary>
        public GameObject instance;
    }

    [System.Serializable]
    /// <summary>
    /// The character actor represents a character that will be used for the sequence
    /// The in-scene object instance, the name box styling, and other base information
    /// </summary>
    public class CharacterActor
    {
        /// <summary>
        /// The character data for this actor
        /// </summary>
        public Character character;

        /// <summary>
        /// The name box position for dialogue
        /// </summary>
        public NameBoxPosition namePosition;

        /// <summary>
        /// The character instance object
        /// </summary>
        public GameObject characterInstance;

        /// <summary>
        /// Creates the status based on the base information put into the actor
        /// </summary>
        public SequenceActor CreateActor()
        {
            // actor refers to this CharacterActor itself. TextProcessor later matches speakers
            // through actor.character.
            SequenceActor newActor = new SequenceActor()
            {
                actor = this
            };

            // Without a prefab, instance stays null, and TextProcessor then finds no
            // AnimationBinder for this speaker.
            if (characterInstance)
            {
                // Instantiated with no parent. Every call makes a new scene object, so each
                // registration gets its own instance.
                newActor.instance = Object.Instantiate(characterInstance);
            }

            return newActor;
        }
    }

    /// <summary>
    /// The animation binder is where the in-scene instance of a character will have their animation direclty tied to
    /// Often used to communicate to the text UI when to do actions relevant to talking
    /// </summary>
    public class AnimationBinder : MonoBehaviour
    {
        public Animator bodyAnimator;
        public Animator eyesAnimator;
        public Animator mouthAnimator;
    }

    [CreateAssetMenu(fileName = "New Sequence", menuName = "Cosplay Cafe/Sequence", order = 400)]
    /// <summary>
    /// Sequences are large chunks of data that can be run through to tell a story
    /// </summary>
    public class Sequence : ScriptableObject
    {
        /// <summary>
        /// Characters that are to be used within the scene
        /// </summary>
        [Header("Characters")]
        public CharacterActor[] actors;

        [Header("Sequence")]
        [Reorderable]
        public SequenceEventArray events;

        /// <summary>
        /// Sets up and registers relevant information to the sequence manager for all relevant actors in the sequence
        /// </summary>
        public void SetupActors(SequenceManager manager)
        {
            // Each call creates new instances, so calling it twice registers duplicates.
            foreach (CharacterActor element in actors)
            {
                manager.RegisterActor(element.CreateActor());
            }
        }

        /// <summary>
        /// Runs the event based on the integer given
        /// </summary>
        public void RunEvent(SequenceManager manager, int activeEvent)
        {
            // activeEvent must be a valid index into events. Events run in list order.
            events[activeEvent].ExecuteEvent(manager);
        }
    }

    [System.Serializable]
    /// <summary>
    /// The event array for an abstract sequence event
    ///
    /// This class is used by the reordable list to show the event variants
    /// which is used for both editor management and condition checking
    /// </summary>
    public class SequenceEventArray : ReorderableArray<SequenceEvent>
    {
    }

    /// <summary>
    /// Sequence events are the bread and butter of sequences, the different variants either represent characters speaking, characters moving, etc.
    /// </summary>
    public abstract class SequenceEvent : ScriptableObject
    {
        /// <summary>
        /// Executes a given event with the sequence manager provided
        /// </summary>
        public abstract void ExecuteEvent(SequenceManager manager);
    }

    [System.Serializable]
    /// <summary>
    /// The message represents a line of data that will be processed by the text box handler
    /// </summary>
    public class Message
    {
        /// <summary>
        /// The name of the message (uses to the workbook)
        /// </summary>
        public string messageKey;

        /// <summary>
        /// The character data footprint for the character
        /// </summary>
        public Character character;

        /// <summary>
        /// The message type for different styling and character animation
        /// </summary>
        public MessageType type;

        /// <summary>
        /// Obfuscates the character name in the box
        /// </summary>
        public bool obfuscateName;

        /// <summary>
        /// An attached message is appended to the current text after a space and starts without
        /// waiting for input.
        /// </summary>
        [Header("Attachment")]
        /// <summary>
        /// Attaches this message to the previous one
        /// </summary>
        public bool attachPrevious;

        /// <summary>
        /// The delay until the message starts
        /// </summary>
        public float delay;

        [Header("Sounds")]
        /// <summary>
        /// FMOD sound event for when the message opens
        /// </summary>
        [FMODUnity.EventRef]
        public string audioSoundEvent;

        [Header("Terms")]
        /// <summary>
        /// Terms unlocked via this message
        /// </summary>
        public List<Term> terms;

        /// <summary>
        /// Thought messages never set "Talking" either, whatever this flag says.
        /// </summary>
        [Header("Animations")]
        /// <summary>
        /// Whether the character will not automatically have their talk animation played
        /// </summary>
        public bool noTalking;

        /// <summary>
        /// If the character is to use a specific body animation
        /// </summary>
        public string bodyAnimation;
        /// <summary>
        /// If the character is to use a specific eyes animation
        /// </summary>
        public string eyesAnimation;
        /// <summary>
        /// If the character is to use a specific mouth animation
        /// </summary>
        public string mouthAnimation;
    }

    [System.Serializable]
    /// <summary>
    /// A message stack is a list of message objects that can be attached to a character actor
    /// </summary>
    public class MessageStack : ReorderableArray<Message>
    {
    }

    /// <summary>
    /// The text processor is the component that deals with showing messages in the text box, character by character
    /// </summary>
    public class TextProcessor : MonoBehaviour
    {
        /// <summary>
        /// Every Nth plain character plays the speaker's voice; 0 turns this off. Punctuation that
        /// pauses does not count toward N.
        /// </summary>
        [Header("Feedback")]
        [SerializeField]
        private int charsPerTypeSound = 4;
        /// <summary>
        /// When false, the whole message appears at once. The delay and the open sound still
        /// happen.
        /// </summary>
        [ReadOnly]
        public bool typeText = true;

        [Header("Text Status")]
        [ReadOnly]
        public bool isActive;
        [ReadOnly]
        public bool isTyping;
        [ReadOnly]
        public bool isWaitingForInput;
        [ReadOnly]
        public bool fastForward;
        /// <summary>
        /// Set by SkipMessage to cut the delay and typing short. It stays set through a chain of
        /// attached messages and is cleared only once a message waits for input, in PopMessages, or
        /// by SetFastForward(false).
        /// </summary>
        private bool forceSkip = false;

        [Header("Text Display")]
        [SerializeField]
        private GameObject textBox;
        [SerializeField]
        private TMPro.TextMeshProUGUI textDisplay;
        [SerializeField]
        private GameObject leftNameBox;
        [SerializeField]
        private GameObject rightNameBox;
        [SerializeField]
        private GameObject textIndicator;
        // Text box animator
        private Animator textBoxAnimator;

        [SerializeField]
        [FMODUnity.EventRef]
        private string clickSoundEvent;

        [SerializeField]
        private SequenceActor sequenceActor;
        [SerializeField]
        private AnimationBinder binder;

        [Header("Pending Messages")]
        [SerializeField]
        private Events.ConversationEvent activeConversation;
        [SerializeField]
        private Message currentMessage;

        [SerializeField]
        private List<Message> messageList;
        private Coroutine displayTextRoutine;

        [SerializeField]
        private SequenceManager sequenceManager;

        /// <summary>
        /// Subscribes only when a LocalizationManager exists. OnDestroy removes the handler in
        /// either case.
        /// </summary>
        public void Setup(SequenceManager manager)
        {
            if (LocalizationManager.Instance)
            {
                LocalizationManager.OnUpdatedLocalization += UpdateLocalization;
            }

            this.sequenceManager = manager;
        }

        /// <summary>
        /// Messages are appended, so they queue behind any still pending. activeConversation is
        /// replaced, so NextMessage reads persistTextbox from the latest conversation.
        /// </summary>
        public void AddConversation(Events.ConversationEvent conversation)
        {
            this.activeConversation = conversation;

            foreach (Message element in conversation.messages)
            {
                messageList.Add(element);
            }
        }

        /// <summary>
        /// Sets the character instance and name box based on what character data is put in
        /// </summary>
        public void SetActor(Message message)
        {
            // The actor is looked up only when the speaker changes; the same speaker keeps its
            // name box and binder. A speaker with no registered actor hides both name boxes.
            if (message.character != null && (sequenceActor == null || message.character != sequenceActor.actor.character))
            {
                sequenceActor = sequenceManager.GetSequenceActor(message.character);

                if (sequenceActor == null)
                {
                    leftNameBox.SetActive(false);
                    rightNameBox.SetActive(false);

                    return;
                }

                GameObject styledBox = null;

                // namePosition must be Left or Right. Any other value leaves styledBox null.
                switch (sequenceActor.actor.namePosition)
                {
                    case NameBoxPosition.Left:
                        leftNameBox.SetActive(true);
                        rightNameBox.SetActive(false);
                        styledBox = leftNameBox;
                        break;
                    case NameBoxPosition.Right:
                        leftNameBox.SetActive(false);
                        rightNameBox.SetActive(true);
                        styledBox = rightNameBox;
                        break;
                }

                Image styledBoxImage = styledBox.GetComponent<Image>();

                if (styledBoxImage.sprite != sequenceActor.actor.character.nameBoxSprite)
                {
                    styledBoxImage.sprite = sequenceActor.actor.character.nameBoxSprite;
                }

                Localization.LocalizedText styledBoxText = styledBoxImage.GetComponentInChildren<Localization.LocalizedText>();

                // Both callers pass messageList[0], so this is the message being shown.
                if (messageList[0].obfuscateName)
                {
                    styledBoxText.key = "unknown";
                    styledBoxText.UpdateLocalization();
                } else
                {
                    styledBoxText.key = sequenceActor.actor.character.nameKey;
                    styledBoxText.UpdateLocalization();
                }

                GameObject actorInstance = sequenceActor.instance;
                // Cleared first, so a speaker without an AnimationBinder does not drive the
                // previous speaker's animators.
                binder = null;

                if (actorInstance != null)
                {
                    AnimationBinder binder = actorInstance.GetComponent<AnimationBinder>();

                    if (binder != null)
                    {
                        this.binder = binder;
                    }
                }
            } else if (message.character == null)
            {
                leftNameBox.SetActive(false);
                rightNameBox.SetActive(false);
            }

        }

        /// <summary>
        /// Displays text on the dialogue box
        /// </summary>
        public void DisplayText()
        {
            // The message stays at the head of messageList until CompleteMessage removes it.
            isActive = true;
            currentMessage = messageList[0];
            SetActor(currentMessage);

            if (currentMessage.terms.Count > 0)
            {
                foreach (Term element in currentMessage.terms)
                {
                    GlobalManager.Instance.UnlockTerm(element);
                }
            }

            if (binder != null)
            {
                if (binder.bodyAnimator != null)
                {
                    // CompleteMessage clears "Talking" under the same condition. Both checks must
                    // match or the flag stays set.
                    if (!currentMessage.noTalking && currentMessage.type != MessageType.Thought)
                    {
                        binder.bodyAnimator.SetBool("Talking", true);
                    }

                    if (currentMessage.bodyAnimation != string.Empty)
                    {
                        binder.bodyAnimator.SetTrigger(currentMessage.bodyAnimation);
                    }
                }

                if (binder.eyesAnimator != null)
                {
                    if (currentMessage.eyesAnimation != string.Empty)
                    {
                        binder.eyesAnimator.SetTrigger(currentMessage.eyesAnimation);
                    }
                }

                if (binder.mouthAnimator != null)
                {
                    if (!currentMessage.noTalking && currentMessage.type != MessageType.Thought)
                    {
                        binder.mouthAnimator.SetBool("Talking", true);
                    }

                    if (currentMessage.mouthAnimation != string.Empty)
                    {
                        binder.mouthAnimator.SetTrigger(currentMessage.mouthAnimation);
                    }
                }
            }

            // The fast-forward loop starts only when the box is first shown, so only one copy
            // runs. PopMessages restarts it after stopping all coroutines.
            if (!textBox.activeInHierarchy)
            {
                textBox.SetActive(true);
                StartCoroutine(FastForwardMessages());
            }

            displayTextRoutine = StartCoroutine(DisplayTextEnumerator());
        }

        /// <summary>
        /// Coroutine of to display text to the user
        /// </summary>
        private IEnumerator DisplayTextEnumerator()
        {
            // Input localized text here!
            string localizedDialogue = LocalizationManager.Instance.GetLocalizedText(currentMessage.messageKey);

            switch (currentMessage.type)
            {
                case MessageType.Thought:
                    // GetParsedText drops rich-text tags, so the color tags add nothing to the
                    // character counts below.
                    localizedDialogue = "<color=#284a74>" + localizedDialogue + "</color>";
                    break;
            }

            int charCounter = 0;
            int maxCounter;

            // A new message clears the box and reveals from 0. An attached one resumes after the
            // text already shown. Example: "Hi." (3 characters) plus " there" gives maxCounter 9,
            // with typing starting at 3.
            if (!currentMessage.attachPrevious)
            {
                ClearTextBox();

                if (textIndicator != null && !fastForward)
                {
                    textIndicator.SetActive(false);
                }

                textDisplay.maxVisibleCharacters = 0;
                textDisplay.text = localizedDialogue;
                // ForceMeshUpdate makes GetParsedText reflect the new text now rather than after
                // the next render.
                textDisplay.ForceMeshUpdate();
                maxCounter = textDisplay.GetParsedText().Length;
            } else
            {
                charCounter = textDisplay.GetParsedText().Length;
                textDisplay.maxVisibleCharacters = charCounter;
                textDisplay.text += " " + localizedDialogue;
                textDisplay.ForceMeshUpdate();
                maxCounter = textDisplay.GetParsedText().Length;
            }

            isTyping = true;
            
            // The delay counts scaled time and ends early when a skip is forced.
            if (currentMessage.delay > 0)
            {
                float delayTimer = 0;
                do
                {
                    delayTimer += Time.deltaTime;
                    yield return null;
                } while (delayTimer < currentMessage.delay && !forceSkip);
            }

            if (currentMessage.audioSoundEvent != string.Empty)
            {
                FMODUnity.RuntimeManager.PlayOneShot(currentMessage.audioSoundEvent);
            }

            // Pauses scale with textSpeed; larger values type slower. At 1: 0.25 s after '.', '!'
            // or '?', 0.1 s after ',', and 0.02 s otherwise.
            if (typeText)
            {
                int audioInt = 0;

                while (charCounter < maxCounter)
                {
                    if (forceSkip || !typeText)
                    {
                        break;
                    }

                    textDisplay.maxVisibleCharacters = charCounter + 1;
                    char currentChar = textDisplay.GetParsedText()[charCounter];

                    if ((currentChar == '.') || (currentChar == '!') || (currentChar == '?'))
                    {
                        yield return new WaitForSeconds(0.25f * GlobalManager.Instance.Settings.textSpeed);
                    } else if (currentChar == ',')
                    {
                        yield return new WaitForSeconds(0.1f * GlobalManager.Instance.Settings.textSpeed);
                    } else if ((currentChar == '(') || (currentChar == ')'))
                    {
                        yield return new WaitForSeconds(0.02f * GlobalManager.Instance.Settings.textSpeed);
                    }
                    else
                    {
                        // With charsPerTypeSound 4, "Hello" plays one voice sound, on the second
                        // 'l'. Spaces count as plain characters.
                        if (charsPerTypeSound != 0)
                        {
                            audioInt++;
                            if (audioInt == charsPerTypeSound)
                            {
                                // No voice plays when no actor was resolved for the speaker.
                                if (sequenceActor != null)
                                {
                                    FMODUnity.RuntimeManager.PlayOneShot(sequenceActor.actor.character.voiceSoundEvent);
                                }
                                audioInt = 0;
                            }
                        }

                        yield return new WaitForSeconds(0.02f * GlobalManager.Instance.Settings.textSpeed);
                    }

                    charCounter++;
                }
            }

            // An interrupted or untyped message is revealed in full.
            if (forceSkip || !typeText)
            {
                textDisplay.maxVisibleCharacters = maxCounter;
            }

            CompleteMessage(currentMessage);
        }

        /// <summary>
        /// Completes the message (removes it from the chahin) and prepares for the next message
        /// </summary>
        /// <param name="message">The message to delete from the chain</param>
        private void CompleteMessage(Message message)
        {
            // Removes the first entry equal to message, which is the head of the list since
            // currentMessage came from there.
            messageList.Remove(message);

            if (binder != null)
            {
                if (binder.bodyAnimator != null)
                {
                    if (!message.noTalking && message.type != MessageType.Thought)
                    {
                        binder.bodyAnimator.SetBool("Talking", false);
                    }
                }

                if (binder.mouthAnimator != null)
                {
                    if (!message.noTalking && message.type != MessageType.Thought)
                    {
                        binder.mouthAnimator.SetBool("Talking", false);
                    }
                }
            }

            // An attached next message starts at once. NextMessage also plays the click sound for
            // it.
            if (messageList.Count > 0 && messageList[0].attachPrevious)
            {
                NextMessage();
            } else
            {
                if (textIndicator != null && !fastForward)
                {
                    textIndicator.SetActive(true);
                }

                // Left set while an attached chain continues, so the whole chain is skipped
                // together.
                if (forceSkip)
                {
                    forceSkip = false;
                    isTyping = false;
                }

                isWaitingForInput = true;
            }
        }

        public void ClearTextBox()
        {
            textDisplay.text = "";
        }

        /// <summary>
        /// Skips the current message
        /// </summary>
        public void SkipMessage()
        {
            forceSkip = true;
        }

        /// <summary>
        /// Drops every queued message and resets all typing and fast-forward state.
        /// </summary>
        public void PopMessages()
        {
            if (!isWaitingForInput)
            {
                forceSkip = true;
            }

            StopAllCoroutines();
            ClearTextBox();
            messageList.Clear();
            forceSkip = false;
            fastForward = false;
            isTyping = false;
            isWaitingForInput = false;

            if (binder != null && binder.bodyAnimator != null)
            {
                binder.bodyAnimator.SetBool("Talking", false);
            }

            if (binder != null && binder.mouthAnimator != null)
            {
                binder.mouthAnimator.SetBool("Talking", false);
            }

            // The fast forward loop stopped with the other coroutines; it runs as long as the text box stays active
            StartCoroutine(FastForwardMessages());
        }

        /// <summary>
        /// - Proceeds to the next message if applicable
        /// - Finishes the conversation
        /// </summary>
        public bool NextMessage()
        {
            // Plays for every advance, including ones from attached messages and fast forward.
            if (clickSoundEvent != string.Empty)
            {
                FMODUnity.RuntimeManager.PlayOneShot(clickSoundEvent);
            }

            isWaitingForInput = false;
            isTyping = false;

            // Returns true while messages remain. Returns false once the conversation is over and
            // the sequence has been told to advance.
            if (messageList.Count > 0)
            {
                currentMessage = messageList[0];
                SetActor(currentMessage);
                DisplayText();
                return true;
            } else
            {
                if (textIndicator != null)
                {
                    textIndicator.SetActive(false);
                }

                if (textBoxAnimator == null)
                {
                    textBoxAnimator = textBox.GetComponent<Animator>();
                }

                // Needs a conversation set through AddConversation. Without persistTextbox, the
                // box fades out and the sequence waits 0.75 s. With it, the box stays and the
                // sequence advances at once.
                if (!activeConversation.persistTextbox)
                {
                    isActive = false;
                    SetFastForward(false);
                    textBoxAnimator.SetTrigger("Fade Out");
                    sequenceManager.AdvanceSequence(0.75f);
                }
                else
                {
                    sequenceManager.AdvanceSequence(0f);
                }
            }

            return false;
        }

        /// <summary>
        /// Runs while isActive. Each step skips the current message and waits 0.25 s. It advances
        /// only if fast forward is still on.
        /// </summary>
        public IEnumerator FastForwardMessages()
        {
            while (isActive)
            {
                if (fastForward)
                {
                    if (textIndicator.activeInHierarchy)
                    {
                        textIndicator.SetActive(false);
                    }

                    SkipMessage();
                    yield return new WaitForSeconds(0.25f);

                    if (!fastForward)
                    {
                        if (textIndicator != null && !textIndicator.activeInHierarchy)
                        {
                            textIndicator.SetActive(true);
                        }
                        yield return null;
                    } else
                    {
                        NextMessage();

                        // Ends once the conversation has finished and the box is no longer active.
                        if (messageList.Count == 0 && !isActive)
                        {
                            yield break;
                        }
                    }
                } else
                {
                    yield return null;
                }
            }
        }

        public bool IsPendingMessages()
        {
            if (messageList.Count > 0)
            {
                return true;
            } else
            {
                return false;
            }
        }

        public void SetTextBox(TMPro.TextMeshProUGUI text, GameObject indicator)
        {
            textDisplay = text;
            textIndicator = indicator;
        }

        /// <summary>
        /// Sets the text display to either with typing or not
        /// </summary>
        /// <param name="type">Whether the text types or not</param>
        public void SetTextTypeMode(bool type)
        {
            typeText = type;
        }

        /// <summary>
        /// Sets fast forwarding of messages
        /// </summary>
        /// <param name="forward">Whether the player wants to fast forward</param>
        public void SetFastForward(bool forward)
        {
            if (forward)
            {
                GameManager.Instance.GameCanvas.ShowFastForward(true);
                fastForward = true;
            } else
            {
                GameManager.Instance.GameCanvas.ShowFastForward(false);
                forceSkip = false;
                fastForward = false;
            }
        }

        /// <summary>
        /// Updates localization from changes in the loaded localization
        /// </summary>
        public void UpdateLocalization()
        {
            // Only a message on screen needs re-localizing.
            if (!isActive)
            {
                return;
            }

            // Restarts the current message in the new language. StartCoroutine runs the routine up
            // to its first yield, so forceSkip set afterwards takes effect from the next step.
            StopCoroutine(displayTextRoutine);
            this.textDisplay.text = LocalizationManager.Instance.GetLocalizedText(currentMessage.messageKey);
            this.textDisplay.ForceMeshUpdate();
            displayTextRoutine = StartCoroutine(DisplayTextEnumerator());
            forceSkip = true;
        }

        private void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so no check against Setup is
            // needed.
            LocalizationManager.OnUpdatedLocalization -= UpdateLocalization;
        }
    }
}
