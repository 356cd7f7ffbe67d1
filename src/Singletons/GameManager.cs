using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Management;
using MideLix.Pools;
using MideLix.Shipyard.Helpers;
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;

#pragma warning disable CS0414

namespace MideLix.CosplayCafe.Singletons
{
	/// <summary>
	/// 	Manages the game itself and its resources, contains saving and loading of data.
	/// </summary>
	public class GameManager : SingletonBehaviour<GameManager>
	{
		/***********************************************************************************/
		[Header("Player Data")]
		[ReadOnly] public GameData gameData;

		[Header("Game State")]
		public GameState gameState;
		public Flag introFlag; //GameManager contains the only item that carries the global data, it is the only flag that only exists here
        public Flag endlessFlag;

		[Header("Game Variables")]
		public Variable moneyVariable;
		public Variable daysVariable;
		public Variable customersVariable;
		public Variable customerFluctuationVariable;

		public Variable totalMoneyEarned;
		public Variable totalMoneySpent;
		public Variable totalRelationships;

		[Header("Game Progression")]
		[ReadOnly] public List<Group> potentialGroups;
		[ReadOnly] public List<Character> potentialCharacters;

		public List<StoryEvent> potentialEvents;
		[ReadOnly] public List<Request> requests;

		[Header("Equipped Items")]
		[SerializeField] Transform background;

        [SerializeField, EventRef] string purchaseSoundEvent;

		// dictionary that matches flag name with flag value
		public Dictionary<Flag, bool> flags = new Dictionary<Flag, bool>();

		// dictionary that matches variable name with variable value
		public Dictionary<Variable, float> variables = new Dictionary<Variable, float>();
		/// <summary>
		/// Holds entries only for variables with a temporary counterpart. Values start from the
		/// variable's startingValue, and SaveGameData never writes them.
		/// </summary>
		public Dictionary<Variable, float> temporaryVariable = new Dictionary<Variable, float>();

		// dictionary that matches slot name and item equipped
		public List<EquippedItem> equippedItems = new List<EquippedItem>();
		
		/// <summary>
		/// Stored by item key under "items_unlocked". Items with a zero unlock price are added at
		/// load even when the save does not list them.
		/// </summary>
		[HideInInspector] public List<Item> unlockedItems = new List<Item>();
		/// <summary>
		/// Objects spawned under background for equipped decorations. TransitionToBreakdown
		/// destroys these and spawns them again.
		/// </summary>
		List<GameObject> decorationInstances = new List<GameObject>();

		/***********************************************************************************/
		//Phases
		[HideInInspector] public SequenceManager SequenceManager;
		[HideInInspector] public ManagementPhase ManagementPhase;
        [HideInInspector] public GameCanvas GameCanvas;

        /// <summary>
        /// Chosen in Awake from the endless setting. SetGameToEndless switches it, so later saves
        /// go to the endless file.
        /// </summary>
        private string saveString;

		/// <summary>
		/// Set when the loaded file is the wrong kind for the chosen mode. Start then skips all
		/// setup.
		/// </summary>
		private bool error;

         //tracker for firstManagementDone
        private bool firstManagementDone;

        //temporary
        private readonly WaitForSeconds standardFade = new WaitForSeconds(0.75f);
        private readonly WaitForSeconds longFade = new WaitForSeconds(3.5f);

        private bool displayVariables = false;

        //Setup
        private void Awake()
        {
        	SequenceManager = FindObjectOfType<SequenceManager>();
            ManagementPhase = FindObjectOfType<ManagementPhase>();
            GameCanvas = GetComponent<GameCanvas>();

        	//create a dictionary for variables
        	variables = new Dictionary<Variable, float>();

            if(GlobalManager.Instance.isEndless)
            {
                saveString = "BigChug.dat";
            }
            else
            {
                saveString = "HotCoffee.dat";
            }

        	//load data from file, or create if nonexistant
        	if(GlobalManager.Instance.isNewGame)
        	{
        		gameData = SaveDataManager.CreateNewData();
        	}
        	else
        	{
        		gameData =  SaveDataManager.LoadOrCreateData(saveString);
        	}

            //check if player has clicked the wrong save file
            if(!gameData.Contains(endlessFlag.flagKey)) {
                //if it's a global file, throw an error
                if (gameData.Contains("is_globaldata")) {
                    // SaveGlobalData marks the journal file with is_globaldata, so opening it as a
                    // game file is refused here.
                    error = true;
                    GameCanvas.ShowWrongSaveDialog();
                    Debug.LogError("This file should be a global file!");
                }
                // A file without the endless flag stops being checked here and is accepted.
                return;
            }

            // From here the file's endless flag must match the mode selected in GlobalManager.
            bool endlessFile = gameData.ReturnValue<bool>(endlessFlag.flagKey);

            if (GlobalManager.Instance.isEndless && !endlessFile) {
                error = true;
                GameCanvas.ShowWrongSaveDialog();
                Debug.LogError("This file should be an arcade file!");
            } else if (!GlobalManager.Instance.isEndless && endlessFile) {
                error = true;
                GameCanvas.ShowWrongSaveDialog();
                Debug.LogError("This should be an endless file!");
            }
        }

       private IEnumerator Start()
       {
       		// All setup is skipped, so no phase starts from a mismatched file.
       		if(error) {
       			yield break;
       		}

       		//grab reference
        	Reference reference = GlobalManager.Instance.reference;

       		//add global flags
        	AddFlag(introFlag);
            // AddFlag uses Dictionary.Add, which throws on a duplicate key, so each flag may be
            // added only once across the whole game setup.
            AddFlag(endlessFlag);

        	//add global variables
        	AddVariable(moneyVariable);
        	// Every variable added in Start must be distinct, including those from item types,
        	// groups and characters, because AddVariable throws on a repeat.
        	AddVariable(customersVariable);
        	AddVariable(daysVariable);
            AddVariable(customerFluctuationVariable);
            AddVariable(totalMoneyEarned);
            AddVariable(totalMoneySpent);
            AddVariable(totalRelationships);

            //set default items equipped
            foreach(EquippedItem slotItem in equippedItems) {
                // Defaults go in first so that the saved slot assignments loaded later override
                // them. A slot saved empty is not written, so it comes back with its default item.
                if(slotItem.slot.defaultItem != null) {
                    slotItem.item = slotItem.slot.defaultItem;
                }
            }

            //add all the variables from item types
            foreach(ItemType itemType in reference.itemTypes) {
                if(itemType.sellPriceModifier != null) {
                    AddVariable(itemType.sellPriceModifier);
                }

                if(itemType.noveltyVariable != null) {
                    AddVariable(itemType.noveltyVariable);
                }
            }

            //add all the variables from groups
            foreach(Group group in reference.groups) {
                if(group.startingVariables.Length > 0) {
                    foreach(Variable variable in group.startingVariables) {
                        AddVariable(variable);
                    }
                }

                // Only groups with an interest variable count as potential. This list must be
                // filled before the character loop below checks each character's group against it.
                if(group.interestVariable != null) {
                    potentialGroups.Add(group);
                }
            }

            //load saved items, if it exists
            if(gameData.Contains("items_unlocked")) {
                foreach(string unlockedItem in gameData.ReturnValue<List<string>>("items_unlocked")) {
                    Item item = reference.items.Find(x => x.key == unlockedItem);
                    // Keys that no longer exist in the reference are dropped without notice.
                    if(item != null) {
                        unlockedItems.Add(item);
                    }
                }
            }

            // Runs after the saved unlocks are loaded, so the Contains check keeps free items from
            // being listed twice.
            foreach(Item item in reference.items) {
                if(item.itemUnlockPrice == 0 && !unlockedItems.Contains(item)) {
                    unlockedItems.Add(item);
                }
            }

            //add all the variables from characters
            foreach(Character character in reference.characters) {

                //some characters are placeholders and they don't have a relationshipvariable
                if(character.relationshipVariable == null) {
                    continue;
                }

                AddVariable(character.relationshipVariable);

                //CHECK IF character.group EXISTS IN POTENTIALGROUPS
                if(potentialGroups.Contains(character.group)) {
                    potentialCharacters.Add(character);
                }
            }

            //Load saved item/slot combos, if it exists
            if(gameData.Contains("item_slot_association")) {
                foreach(KeyValuePair<string, string> slotPair in gameData.ReturnValue<Dictionary<string, string>>("item_slot_association")) {
                    // Unknown slot keys and unknown item keys are ignored, and that slot keeps its
                    // default item.
                    EquippedItem slot = equippedItems.Find(X => X.slot.slotKey == slotPair.Key);

                    if(slot != null) {
                        Item item = reference.items.Find(x => x.key == slotPair.Value);

                        if(item != null) {
                            slot.item = item;
                        }
                    }
                }
            }
            
        	//load previous equipped items, if they exist
        	if(gameData.Contains("item_previous")) {
        		foreach(string previousItem in gameData.ReturnValue<List<string>>("item_previous")) {
        			Item item = reference.items.Find(x => x.key == previousItem);
        			if(item != null) {

        				ManagementPhase.previousEquipped.Add(item);
        			}
        		}

                // Rebuilds the decoration objects for the loaded layout. This happens only when a
                // previous-equipped list was saved.
                foreach(EquippedItem item in equippedItems) {
                    if(item.item != null && item.item.instance != null) {
                        GameObject instance = Instantiate(item.item.instance, background);
                        decorationInstances.Add(instance);
                    }
                }
        	}

            //load unresolved requests, if they exist
            if(gameData.Contains("pending_requests")) {
                foreach(string previousRequest in gameData.ReturnValue<List<string>>("pending_requests")) {
                    Request request = reference.requests.Find(x => x.key == previousRequest);
                    // Must run after the character loop, which registers the relationship
                    // variables read here. Requests whose character relationship is below 5 are
                    // not restored. SaveGameData rewrites pending_requests from this list, so
                    // those requests are gone after the next save.
                    if(request != null) {

                        //check if relationship variable is high enough before adding it
                        if(request.character != null && GetVariableValue(request.character.relationshipVariable, false) >= 5.0f) {
                             requests.Add(request);
                        }
                    }
                }
            }

            // The intro flag's saved value decides between playing the intro and resuming in
            // management.
            if(!GetFlagValue(introFlag)) {//check if we should play intro sequence
                StartCoroutine(TransitionToStoryEvent(SequenceManager.introEvent));
            } else {
                ChangeGameStateTransition(GameState.Management);
                yield return new WaitForSeconds(0.5f);
                GlobalManager.Instance.ProcessFade(true, 5);
            }
        }

        //TEMPORARY
        private void Update()
        {
            if(Input.GetKeyDown(KeyCode.I))
            {
                displayVariables = !displayVariables;
            }
        }

        //TEMPORARY
        private void OnGUI()
        {
            if(displayVariables)
            {
                string output = string.Empty;
                int i = 0;

                foreach(KeyValuePair<Variable, float> item in variables)
                {
                    // The indexer relies on AddVariable having created the temporary entry for
                    // every variable with a counterpart.
                    if(item.Key.temporaryCounterpart)
                    {
                        float tempValue = temporaryVariable[item.Key];
                        output += item.Key.name + ": " + item.Value + " (" + tempValue + ")" + "\n";
                    } else {
                        output += item.Key.name + ": " + item.Value + "\n";
                    }

                    i++;
                }

                // The box grows 15.5 pixels per line, so 10 variables give a height of 155.
                GUI.TextArea(new Rect(10, 10, 250, i * 15.5f), output);
            }
        }

		#region Before Gameplay

		/// <summary>Shortcut to the method for setting a game state where no transitions are necessary.</summary>
		public void ChangeGameState(GameState state)
		{
			gameState = state;
		}

        //Functions for changing game states safely
        public void ChangeGameStateTransition(GameState state)
        {
            // Clears any hover state left over from the previous phase.
            GlobalManager.Instance.Cursor.IsHoveringObject(false);

            //Ugly, but makes sure music gets turned off post-gameplay
            if(gameState == GameState.Gameplay)
            {
                SequenceManager.EndSequenceMusicPrematurely();
            }

            // Only these three states are handled, and any other value only clears the cursor and
            // music. StartCoroutine runs each coroutine up to its first yield before gameState is
            // assigned below, so that first part still sees the previous state.
            switch(state)
            {
                case GameState.Management:
                    {
                        StartCoroutine(TransitionToManagement());
                        gameState = GameState.Management;
                        break;
                    }

                case GameState.Breakdown:
                    {
                        StartCoroutine(TransitionToBreakdown());
                        gameState = GameState.Breakdown;
                        break;
                    }

                case GameState.SpecialCustomer:
                    {
                        StartCoroutine(TransitionToConversation());
                        gameState = GameState.SpecialCustomer;
                        break;
                    }
            }
        }

        //checks if there are no story events left OR if it's day 15
        public void CheckForStoryEvent()
        {
            // This is an exact float comparison, so days must stay whole numbers for it to match.
            // The good ending's own validity check picks which ending plays.
            if(GetVariableValue(daysVariable, false) == 14.0f)
            {
                // good ending
                if (SequenceManager.goodEnding.CheckIfValidEvent()) {
                    GlobalManager.Instance.ProcessFade(false, 5);
                    StartCoroutine(TransitionToStoryEvent(SequenceManager.goodEnding));
                } else {//bad ending
                    GlobalManager.Instance.ProcessFade(false, 5);
                    StartCoroutine(TransitionToStoryEvent(SequenceManager.badEnding));
                }
            } else {
                // While story events remain, nothing changes here.
                if (potentialEvents.Count == 0)
                {
                    ChangeGameStateTransition(GameState.Management);
                }
            }
        }

		//Management
        public IEnumerator TransitionToManagement()
        {
        	//check if this is the first time management phase loads
        	if(firstManagementDone) {
                //Get management event based on customer limit
                if(GetVariableValue(daysVariable, false) > 1) {
                    // From day 2 on, an event fetched from the pool replaces the active one. This
                    // must happen before the save below writes the active event's key.
                    ManagementEvent evt = Pool.Fetch<ManagementEvent>(ManagementPhase.managementEventsTable.poolTable);
                    // A null or invalid event clears the active event for that day.
                    ManagementPhase.AssignManagementEvent(evt != null && evt.CheckIfValidEvent() ? evt : null);
                }
            } else {
                ManagementPhase = FindObjectOfType<ManagementPhase>();

                //load what the active management event was, if it exists
                if(gameData.Contains("active_managementevent")) {
                    string eventKey = gameData.ReturnValue<string>("active_managementevent");
                    // SaveGameData writes an empty string when no event was active. An unknown key
                    // assigns null.
                    if(eventKey != string.Empty) {
                        ManagementEvent evt = GlobalManager.Instance.reference.managementEvents.Find(x => x.key == eventKey);

                        ManagementPhase.activeManagementEvent = evt;
                    }
                }
            }

            // The first entry only restores state and saves nothing. Every later entry saves
            // global data first, then game data.
            if(!firstManagementDone) {
                firstManagementDone = true;
                GameCanvas.UnsequencedTransitionToManagement();
            } else {
                GameCanvas.TransitionToPhase(GameState.Management);
                GlobalManager.Instance.ShowSaveIndicator();
                GlobalManager.Instance.SaveGlobalData();
                SaveGameData();
            }

            yield return standardFade;

            ManagementPhase.SetupManagementPhase();

            yield return longFade;
        }

		//Breakdown Engine
		public IEnumerator TransitionToBreakdown()
		{
            GameCanvas.TransitionToPhase(GameState.Breakdown);
            yield return standardFade;

            //instantiate all equippedItems
            foreach(GameObject instance in decorationInstances) {
                // Old decorations are replaced after the fade covers the screen, so changes made
                // in management appear without a visible swap.
                Destroy(instance);
            }

            foreach(EquippedItem item in equippedItems) {
                if(item.item != null && item.item.instance != null) {
                    GameObject instance = Instantiate(item.item.instance, background);
                    decorationInstances.Add(instance);
                }
            }

            ManagementPhase.SetupBreakdownPhase();

            yield return longFade;

            ManagementPhase.StartBreakdownPhase();	
		}

		#endregion

		#region Gameplay
		//Conversation (Story Engine)
        public IEnumerator TransitionToConversation()
        {
            GameCanvas.TransitionToPhase(GameState.SpecialCustomer);
            yield return standardFade;

            ManagementPhase.HideBreakdownCanvas();
            SequenceManager.PickCharacterSequence();

            yield return longFade;

            SequenceManager.StartSequence();
        }

        //Used for Intro Sequence, Good and Bad Endings
        public IEnumerator TransitionToStoryEvent(StoryEvent storyEvent)
        {
        	// Sets the state directly and skips the phase canvas transition that the other states
        	// use.
        	ChangeGameState(GameState.StoryEvent);
        	yield return standardFade;
            yield return new WaitForSeconds(0.1f);

            //check to see if there's a manual music event before moving on
            if(storyEvent.musicEvent != string.Empty)
            {
                // The music event must be assigned before the sequence is queued and started.
                SequenceManager.AssignManualMusicEvent(storyEvent.musicEvent);
            }

            SequenceManager.QueueSequence(storyEvent.sequence);
            GlobalManager.Instance.ProcessFade(true, 5);

            yield return standardFade;

            SequenceManager.StartSequence();
        }
		#endregion

 		#region Methods for managing items, flags, and variables

 		/// <summary> Method for handling purchases. </summary>
 		public bool PurchaseItem(Item item)
 		{
 			// Money is truncated to an int. A balance of 12.7 buying a 5-price item becomes 7, so
 			// the fraction is dropped.
 			int money = (int)GetVariableValue(moneyVariable, false);

 			// On refusal nothing is spent and no sound plays.
 			if(money < item.itemUnlockPrice) {
 				return false;
 			}

            RuntimeManager.PlayOneShot(purchaseSoundEvent);

 			//subtract money
 			money -= item.itemUnlockPrice;
            IncrementVariableValue(totalMoneySpent, item.itemUnlockPrice);
 			SetVariableValue(moneyVariable, money, false);

 			//add to unlocked items
 			unlockedItems.Add(item);

 			ManagementPhase.ManagementCanvas.RefreshMoneyValue();

 			return true;
 		}

 		/// <summary> Method for adding flags to the Game Manager's temporary flags. </summary>
 		public void AddFlag(Flag flag)
 		{
 			//Check if flag exists in save data
 			if(gameData.Contains(flag.flagKey)) {
 				// A saved value takes precedence over the flag's starting value.
 				flags.Add(flag, gameData.ReturnValue<bool>(flag.flagKey));
 				return;
 			}

 			flags.Add(flag, flag.startingValue);
 		}

 		/// <summary> Method for adding variables to the Game Manager's temporary variables. </summary>
 		public void AddVariable(Variable variable)
 		{
			//Check if variable exists in save data
			if(gameData.Contains(variable.key)) {
 				variables.Add(variable, gameData.ReturnValue<float>(variable.key));
 			} else {
 				variables.Add(variable, variable.startingValue);
 			}

 			//If variable has temporary counterpart, add that to the other dictionary
 			if(variable.temporaryCounterpart) {
 				// The temporary copy starts from startingValue even when a saved value was loaded.
 				temporaryVariable.Add(variable, variable.startingValue);
 			}
 		}

		/// <summary> Returns the flag's value from the dictionary. </summary>
		public bool GetFlagValue(Flag flag)
 		{
 			// Throws KeyNotFoundException for a flag that was never added in Start.
 			return flags[flag];
 		}

 		/// <summary> Returns the variable's value from the main or the temporary dictionary. </summary>
 		public float GetVariableValue(Variable variable, bool temporaryValue = false)
 		{
 			if(!temporaryValue) {
 				// Temporary lookups work only for variables that have a temporary counterpart. Any
 				// other key throws.
 				return variables[variable];
 			} else {
 				return temporaryVariable[variable];
 			}
 		}

 		/// <summary> Set or modify a game flag's value. </summary>
 		public void SetFlagValue(Flag flag, bool value) {
 			flags[flag] = value;
 		}

 		/// <summary> Set or modify a game variable's value. </summary>
 		public void SetVariableValue(Variable variable, float value, bool temporaryValue = false) {
 			if (!temporaryValue) {
 				variables[variable] = value;
 				return;
 			}

			this.temporaryVariable[variable] = value;
 		}

 		/// <summary> Add to an existing game variable's value. Can input negative numbers to subtract. </summary>
 		public void IncrementVariableValue(Variable variable, float value) {
 			// Only the main value changes, and the temporary counterpart stays as it is.
 			variables[variable] += value;
 		}

 		/// <summary> Every temporary variable resets to its value in the main dictionary. </summary>
 		public void ResetAllTemporaryVariables()
 		{
 			// The keys are copied first, so the loop can assign into the dictionary without
 			// changing the collection it enumerates.
 			List<Variable> temporaryKeys = new List<Variable>(temporaryVariable.Keys);

 			foreach(Variable variable in temporaryKeys)
 			{
	 			temporaryVariable[variable] = variables[variable];
 			}
 		}

 		/// <summary> Reset a specific temporary variable back to the value in the main dictionary. </summary>
 		public void ResetTemporaryVariable(Variable variable)
 		{
 			temporaryVariable[variable] = variables[variable];
 		}

		#endregion

		#region Saving and Loading

		/// <summary> Saves the game data to file. </summary>
		public void SaveGameData() {
			//set boolean for debugging, global data has a different boolean value as well
			gameData.SetValue<bool>("is_gamedata", true);

			//save all variables
			foreach(KeyValuePair<Variable, float> variable in variables) {
				// Only main values are saved, never temporary ones.
				gameData.SetValue(variable.Key.key, variable.Value);
			}

			//save all flags
			foreach(KeyValuePair<Flag, bool> flag in flags) {
				gameData.SetValue(flag.Key.flagKey, flag.Value);
			}

            //save active management event
            string eventString = string.Empty;
            if(ManagementPhase.activeManagementEvent != null) {
                eventString = ManagementPhase.activeManagementEvent.key;
            }

            // Always written, and empty when no event is active. TransitionToManagement reads an
            // empty key as no event.
            gameData.SetValue<string>("active_managementevent", eventString);

			//save unlocked items
			List<string> unlockedItemKeys = new List<string>();
			foreach(Item item in unlockedItems) {
				unlockedItemKeys.Add(item.key);
			}

			gameData.SetValue<List<string>>("items_unlocked", unlockedItemKeys);

			//save equippedItems slot/item relationship
			Dictionary<string, string> equippedItemSlotKeys = new Dictionary<string, string>();
			foreach(EquippedItem item in equippedItems) {
				string slotKey = item.slot.slotKey;

                //item can be null
                if(item.item == null) {
                    // Empty slots are left out, so on load they keep the slot's default item.
                    continue;
                }

				string itemKey = item.item.key;

				equippedItemSlotKeys[slotKey] = itemKey;
			}

			gameData.SetValue<Dictionary<string, string>>("item_slot_association", equippedItemSlotKeys);

			//save previously equipped items
			List<string> previousEquippedKeys = new List<string>();
			if(ManagementPhase.previousEquipped.Count > 0) {
				foreach(Item item in ManagementPhase.previousEquipped) {
					previousEquippedKeys.Add(item.key);
				}
			}

			//If previous equipped list is empty, it won't be stored in dictionary
			if(previousEquippedKeys.Count > 0) {
				gameData.SetValue<List<string>>("item_previous", previousEquippedKeys);
			}

            //save unresolved requests
            List<string> unhandledRequests = new List<string>();
            if(requests.Count > 0) {
                foreach(Request request in requests) {
                    unhandledRequests.Add(request.key);
                }
            }

            // Always written, even when empty, so resolved requests leave the file.
            gameData.SetValue<List<string>>("pending_requests", unhandledRequests);

			//save to file
			SaveDataManager.SaveData(gameData, saveString);
		}

        public void AddRequest(Request request)
        {
            requests.Add(request);
        }

        public void RequestFullfilled(Request request)
        {
            requests.Remove(request);
        }

        /// <summary>
        /// Transitions the game into endless mode after a friend conversation.
        /// </summary>
        public void SetGameToEndless()
        {
            GameCanvas.HideEndlessDialog();

            SequenceManager.AdvanceSequence(0f);

            // The flag is set before the transition, so any later save marks the file as endless,
            // which matches the check in Awake.
            SetFlagValue(endlessFlag, true);

            // Later saves go to the endless file instead of the non-endless one.
            saveString = "BigChug.dat";

            ChangeGameStateTransition(GameState.Management);
        }

        public void BackToTitle()
        {
            //end the sequence, in case this is a friend
            SequenceManager.EndSequenceMusicPrematurely();

            //kill the managementmusic, since title has its own music
            ManagementPhase.FadeOutManagementMusicPrematurely();

            // Stops everything left on the music bus, letting events fade out, before the title
            // scene loads.
            RuntimeManager.GetBus("bus:/Music").stopAllEvents(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            GlobalManager.Instance.ProcessFade(false, 5);
            GlobalManager.Instance.ChangeScene("Title");
        }

        #endregion
 	}
}
