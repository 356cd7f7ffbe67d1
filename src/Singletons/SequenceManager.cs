/*
 * Runs dialogue sequences during play and turns the player's input into dialogue actions.
 * PickCharacterSequence draws a group by its interest value and then a character from that group.
 * It uses the character's relationship value to choose a sequence, and may prepare group music.
 * QueueSequence must come before StartSequence, which starts the music and runs event 0.
 * AdvanceSequence steps through the events and hands over to FinishSequence after the last one.
 * Each frame, Update reads submit and touch input while a sequence is active, handling skips,
 * hold-to-fast-forward and a warning about rapid clicking.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Sequences;
using MideLix.Pools;

namespace MideLix.CosplayCafe.Singletons
{
    public class SequenceManager : MonoBehaviour
    {
        [Header("Standard Conversations")]
        [SerializeField]
        public StoryEvent introEvent;
        [SerializeField]
        public Sequence uninterestedSequence;

        public StoryEvent goodEnding;
        public StoryEvent badEnding;


        [HideInInspector]
        public TextProcessor textProcessor;

        /// <summary>
        /// Actors registered for the current sequence. ClearActors destroys their instances and
        /// empties the list.
        /// </summary>
        private List<SequenceActor> sceneActors = new List<SequenceActor>();

        /// <summary>
        /// An empty string means no music is prepared. Every music call below checks it before
        /// using activeMusicInstance.
        /// </summary>
        private string activeMusicEvent;
        private FMOD.Studio.EventInstance activeMusicInstance;
        /// <summary>
        /// The index into activeSequence.events of the event now running.
        /// </summary>
        private int activeEvent;
        private Sequence activeSequence;

        /// <summary>
        /// Seconds the submit button must be held to turn on fast forward. The timer UI covers only
        /// the last 1.6 seconds of that time.
        /// </summary>
        private float holdingFastForwardTime = 2f;
        /// <summary>
        /// Seconds allowed between clicks before the rapid-click count resets.
        /// </summary>
        private float clickingTimeSpan = 1.5f;
        private float timeHolding;
        private int numberOfConstantClicks;
        private float timeClicking;

        /// <summary>
        /// The fast-forward explanation is shown at most twice for the life of this manager.
        /// </summary>
        private int timesWarningSeen;

        // - General Functions
        private void Awake()
        {
            textProcessor = FindObjectOfType<TextProcessor>();
            // The text processor gets this manager as its owner, so a TextProcessor must be in the
            // scene when this Awake runs.
            textProcessor.Setup(this);
        }

        private void Update()
        {
            // Check to see if inputs are allowed
            if (activeSequence != null && textProcessor.isActive && !GlobalManager.Instance.journalOpen)
            {
                // Check for continued input in forwarding the sequence
                if (GamePlayer.GetPlayer().GetButton("UISubmit") || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Stationary)
                {
                    // For example, after 1.0 seconds of holding, the timer gets 0.6 of 1.6. Once 2
                    // seconds is reached, the timer is shown full and fast forward starts.
                    if (!textProcessor.fastForward)
                    {
                        // Check for the length of time to hold for
                        if (timeHolding < holdingFastForwardTime)
                        {
                            // Check to see if we need to start showing the timer UI
                            if (timeHolding > 0.4f)
                            {
                                GlobalManager.Instance.Cursor.ChangeTimer(timeHolding - 0.4f, holdingFastForwardTime - 0.4f);
                            }

                            timeHolding += Time.deltaTime;
                        }
                        else
                        {
                            // Update the Timer UI
                            GlobalManager.Instance.Cursor.ChangeTimer(holdingFastForwardTime - 0.4f, holdingFastForwardTime - 0.4f);

                            textProcessor.SetFastForward(true);
                        }
                    }
                }

                // Check for skip
                if (GamePlayer.GetPlayer().GetButtonDown("UISubmit") || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // Ensure that we aren't accidentally triggering when we click on a button
                    if (EventSystem.current != null && !EventSystem.current.IsPointerOverGameObject())
                    {
                        // A press while text is still typing finishes the message. A press while
                        // it is waiting for input moves to the next message. A single press can do
                        // both when SkipMessage leaves the processor waiting.
                        if (textProcessor.isTyping && !textProcessor.isWaitingForInput)
                        {
                            textProcessor.SkipMessage();
                        }

                        if (textProcessor.isWaitingForInput)
                        {
                            textProcessor.NextMessage();
                        }

                        // Check to see how fast the player is clicking
                        if (numberOfConstantClicks < 5 && timesWarningSeen < 2)
                        {
                            // Each counted click resets the gap timer, so five clicks each within
                            // 1.5 seconds of the one before show the warning. After two warnings,
                            // clicks are no longer counted.
                            numberOfConstantClicks += 1;
                            timeClicking = 0;

                            // Trigger the message if the player is clicking 5 times in under a length of time
                            if (numberOfConstantClicks == 5)
                            {
                                timesWarningSeen += 1;
                                numberOfConstantClicks = 0;

                                GameManager.Instance.GameCanvas.ShowFastForwardExplanation();
                            }
                        }
                    }
                }

                // Timer for constant clicks
                if (numberOfConstantClicks > 0)
                {
                    // If 1.5 seconds pass with no further click, the count falls back to zero.
                    timeClicking += Time.deltaTime;

                    if (timeClicking > clickingTimeSpan)
                    {
                        timeClicking = 0;
                        numberOfConstantClicks = 0;
                    }
                }

                // Check for end of input in forwarding the sequence
                if (GamePlayer.GetPlayer().GetButtonUp("UISubmit") || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    // Releasing the button or lifting the touch resets the hold timer, empties the
                    // timer UI and stops fast forward.
                    GlobalManager.Instance.Cursor.ChangeTimer(0f, holdingFastForwardTime - 0.4f);
                    timeHolding = 0;
                    textProcessor.SetFastForward(false);
                }

                // Check to see if we've changed the text speed setting
                if (GlobalManager.Instance.Settings.textSpeed == 0f)
                {
                    // If we have, set the typing mode
                    if (textProcessor.typeText)
                    {
                        // The text speed setting is checked every frame. A speed of 0 turns off
                        // typed text, and any other value turns it back on.
                        textProcessor.SetTextTypeMode(false);
                    }
                }
                else
                {
                    // If we have, set the typing mode
                    if (!textProcessor.typeText)
                    {
                        textProcessor.SetTextTypeMode(true);
                    }
                }
            }
            else
            {
                // Prevent lingering fast forward
                if (textProcessor.fastForward || timeHolding != 0)
                {
                    // When there is no sequence, the text processor is inactive, or the journal is
                    // open, any hold in progress or fast forward is cleared, so it does not carry
                    // over.
                    timeHolding = 0;
                    GlobalManager.Instance.Cursor.ChangeTimer(0f, holdingFastForwardTime - 0.4f);
                    textProcessor.SetFastForward(false);
                }
            }
        }

        public void PickCharacterSequence()
        {
            PoolTable groupPool = new PoolTable();

            foreach (Group group in GameManager.Instance.potentialGroups)
            {
                // Each group's weight is the current value of its interest variable.
                groupPool.AddVariable(new PoolVariable(group, (int)GameManager.Instance.GetVariableValue(group.interestVariable)));
            }

            Group pickedGroup = Pool.Fetch<Group>(groupPool);

            // If the player picked the Uninterested group
            if (pickedGroup.name == "Uninterested")
            {
                QueueSequence(uninterestedSequence);
                return;
            }

            List<Character> characters = GameManager.Instance.potentialCharacters.FindAll(x => x.group == pickedGroup);

            // Set up the character pool
            PoolTable characterPool = new PoolTable();
            // Characters share equal weights by integer division. Three characters each get 100 /
            // 3 = 33.
            int percentage = Mathf.RoundToInt(100 / characters.Count);

            foreach (Character character in characters)
            {
                characterPool.AddVariable(new PoolVariable(character, percentage));
            }

            Character pickedCharacter = Pool.Fetch<Character>(characterPool);

            // Check the relationship variable and set the corresponding sequence
            int trackedRelationshipValue = (int)GameManager.Instance.GetVariableValue(pickedCharacter.relationshipVariable) - 1;

            Sequence sequence = null;

            // We use -1 below, as that's the "Neutral" state; we don't want to have any interaction here
            if (trackedRelationshipValue < 0)
            {
                QueueSequence(uninterestedSequence);
                return;
            }

            if (trackedRelationshipValue < pickedCharacter.relationshipSequences.Count)
            {
                sequence = pickedCharacter.relationshipSequences[trackedRelationshipValue];
            }
            else
            {
                // Once the index is past the ordered relationship sequences, a post-relationship
                // sequence is picked at random.
                int randomIndex = Random.Range(0, pickedCharacter.postRelationshipSequences.Count);
                sequence = pickedCharacter.postRelationshipSequences[randomIndex];
            }

            if (pickedGroup.groupMusicEvent != string.Empty)
            {
                // Set and create the music event
                activeMusicEvent = pickedGroup.groupMusicEvent;
                // The instance is only created here. It starts in StartSequence.
                activeMusicInstance = RuntimeManager.CreateInstance(activeMusicEvent);

                // The music phase is kept between 1 and 4. An index of 0 plays phase 1, and an
                // index of 6 plays phase 4.
                int stateParameter = Mathf.Clamp(trackedRelationshipValue, 1, 4);

                activeMusicInstance.setParameterValue("Phase", stateParameter);
            }
            else
            {
                activeMusicEvent = string.Empty;
                activeMusicInstance.release();
            }

            QueueSequence(sequence);
        }

        // - Sequence Handling
        public void RegisterActor(SequenceActor actor)
        {
            sceneActors.Add(actor);
        }

        public void RemoveActor(Character character)
        {
            SequenceActor targetActor = sceneActors.Find(x => x.actor.character == character);

            if (targetActor != null)
            {
                if (targetActor.instance != null)
                {
                    Destroy(targetActor.instance);
                }

                sceneActors.Remove(targetActor);
            }
        }

        public void QueueSequence(Sequence sequence)
        {
            // The sequence sets up its actors through this manager before becoming active.
            // Playback always restarts at event 0.
            sequence.SetupActors(this);

            activeEvent = 0;
            activeSequence = sequence;
        }

        public void AssignManualMusicEvent(string musicEvent)
        {
            // An empty event string is ignored and any music already prepared stays in place.
            if (musicEvent != string.Empty)
            {
                activeMusicEvent = musicEvent;
                activeMusicInstance = RuntimeManager.CreateInstance(musicEvent);
            }
        }

        public void StartSequence()
        {
            if (activeMusicEvent != string.Empty)
            {
                activeMusicInstance.start();
            }

            activeSequence.RunEvent(this, activeEvent);
        }

        public void AdvanceSequence(float delay)
        {
            // A delay of 0 moves on right away. Any other delay waits in scaled time through
            // AdvanceSequenceDelay.
            if (delay == 0)
            {
                // With three events, advancing from index 2 goes to FinishSequence instead of
                // running another event.
                if (activeEvent < activeSequence.events.Length - 1)
                {
                    activeEvent += 1;
                    activeSequence.RunEvent(this, activeEvent);
                }
                else
                {
                    StartCoroutine(FinishSequence());
                }
            }
            else
            {
                StartCoroutine(AdvanceSequenceDelay(delay));
            }
        }

        public void SetMusicVolume(float volume)
        {
            if (activeMusicEvent != string.Empty)
            {
                activeMusicInstance.setVolume(volume);
            }
        }

        private System.Collections.IEnumerator AdvanceSequenceDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            if (activeEvent < activeSequence.events.Length - 1)
            {
                activeEvent += 1;
                activeSequence.RunEvent(this, activeEvent);
            }
            else
            {
                StartCoroutine(FinishSequence());
            }
        }

        public CharacterActor GetActor(Character character)
        {
            // Looks up the registered actor for the character and returns its CharacterActor.
            return sceneActors.Find(x => x.actor.character == character).actor;
        }

        public SequenceActor GetSequenceActor(Character character)
        {
            // Returns null when no actor for that character is registered.
            return sceneActors.Find(x => x.actor.character == character);
        }

        public void ClearActors()
        {
            foreach (SequenceActor actor in sceneActors)
            {
                if (actor.instance != null)
                {
                    Destroy(actor.instance);
                }
            }

            sceneActors.Clear();
        }

        public System.Collections.IEnumerator FinishSequence()
        {
            // Clearing the sequence first stops Update from handling input during the closing
            // delays.
            activeSequence = null;

            yield return new WaitForSeconds(0.75f);

            // Only a special-customer visit checks for a story event once the sequence ends.
            if (GameManager.Instance.gameState == GameState.SpecialCustomer)
            {
                GameManager.Instance.CheckForStoryEvent();
            }

            // Stop the music event
            if (activeMusicEvent != string.Empty)
            {
                // The music fades out and is released, and the event is marked empty so later
                // music calls skip it.
                activeMusicInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                activeMusicInstance.release();
                activeMusicEvent = string.Empty;
            }

            yield return new WaitForSeconds(0.75f);

            // Actors are removed only after both delays, so they stay on screen while the sequence
            // closes.
            ClearActors();
        }

        // - Special Functions
        public void EndSequenceMusicPrematurely()
        {
            if (activeMusicEvent != string.Empty)
            {
                // This sets the FMOD "endEventPrematurely" parameter on the playing music, and
                // only when a music event is active.
                activeMusicInstance.setParameterValue("endEventPrematurely", 0f);
            }
        }
    }
}
