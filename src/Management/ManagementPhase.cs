/*
 * Runs the cafe's management day. SetupManagementPhase prepares the day and draws the management
 * canvas. CalculateVirtualModifiers previews equipped-item and event effects on temporary values,
 * and StartDay applies them for real, rolls today's customers, totals sales per group, pays them
 * in and moves to the Breakdown state. Setup must run first, because it caches the two canvases on
 * this object and the GameManager instance that the later methods use. previousEquipped, filled at
 * each setup, is how StartDay and the preview tell a newly equipped item from one kept since the
 * day began.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using MideLix.Pools;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;
using FMODUnity;
using FMOD.Studio;

namespace MideLix.CosplayCafe.Management
{
    public class ManagementPhase : MonoBehaviour
    {
        /// <summary>
        /// Applied in place of an item's own modifiers when that item's novelty has run out.
        /// </summary>
        [Header("Novelty Impact")]
        public VariableModifier uninterestedModifier;

        [Header("Management Events")]
        public PoolStandalone managementEventsTable;

        [HideInInspector]
        public ManagementEvent activeManagementEvent;

        [SerializeField]
        [EventRef]
        private string managementMusicEvent;
        /// <summary>
        /// Created once on first setup and then started again on every setup, so one FMOD instance
        /// serves all days.
        /// </summary>
        private EventInstance managementMusicInstance;

        private GameManager gameManager;
        /// <summary>
        /// Guards the one-time setup so canvases are not set up twice and the music instance is not
        /// created twice.
        /// </summary>
        private bool firstTimeMade = false;

        /// <summary>
        /// Items equipped when setup ran; an equipped item missing from this list counts as new in
        /// StartDay and in the preview.
        /// </summary>
        [HideInInspector]
        public List<Item> previousEquipped;

        //===============================================================//
        //////////   First time creating the Management Canvas  ///////////
        //===============================================================//
        [HideInInspector]
        public ManagementCanvas ManagementCanvas;

        [HideInInspector]
        public BreakdownCanvas BreakdownCanvas;

        /// <summary>
        /// Called at the start of each management day; the one-time branch must have run before
        /// StartDay or the other methods touch the cached references.
        /// </summary>
        public void SetupManagementPhase()
        {
            //First time the management canvas has been created?
            if (firstTimeMade == false)
            {
                //Create Canvas
                ManagementCanvas = GetComponent<ManagementCanvas>();
                // Both canvases are components on this same GameObject and are set up once.
                ManagementCanvas.FirstManagementCanvasSetup();

                BreakdownCanvas = GetComponent<BreakdownCanvas>();
                BreakdownCanvas.FirstBreakdownCanvasSetup();

                firstTimeMade = true;

                //////////   Management Music  ///////////
                if(managementMusicEvent != string.Empty)
                {
                    managementMusicInstance = RuntimeManager.CreateInstance(managementMusicEvent); 
                }

                gameManager = GameManager.Instance;
            }

            if (managementMusicEvent != string.Empty)
            {
                managementMusicInstance.start();
                // Resets the end parameter to 0, because FinishBreakdownPhase sets it to 1 on the
                // same instance.
                managementMusicInstance.setParameterValue("End Management Phase", 0);
            }

            // A new list each day, snapshotting only filled slots.
            previousEquipped = new List<Item>();

            foreach (EquippedItem e in gameManager.equippedItems)
            {
                if(e.item != null)
                {
                    previousEquipped.Add(e.item);
                }
            }

            // The day counter advances, then temporaries reset, then the active event's day-begin
            // modifiers run, and finally the canvas is drawn with the results.
            gameManager.IncrementVariableValue(gameManager.daysVariable, 1); //Increment the day variable for conditionals.
            gameManager.ResetAllTemporaryVariables();

            // Skipped when no event has been assigned.
            activeManagementEvent?.ApplyDayModifiers();

            ManagementCanvas.DrawManagementCanvas();
       }

        /// <summary>
        /// Only stores the event; its modifiers take effect at the next setup, preview or StartDay.
        /// </summary>
        public void AssignManagementEvent(ManagementEvent managementEvent)
        {
            activeManagementEvent = managementEvent;
        } 

        public void StartDay()
        {
            // Runs before any of this day's sales reach the breakdown canvas.
            BreakdownCanvas.UpdateLastSalesValues();
            // Temporaries are cleared so this pass starts fresh and preview results do not carry
            // over.
            gameManager.ResetAllTemporaryVariables();

            //////////   Applying Giftpurchase & Savings     ///////////
            foreach (EquippedItem item in gameManager.equippedItems)
            {
                if (item.item == null)
                {
                    // Empty slots contribute nothing.
                    continue;
                }

                // Items of a type with a novelty variable only work while the novelty counter is
                // positive; other items always apply.
                if (item.slot.type.noveltyVariable != null)
                {
                    bool alreadyOwned = previousEquipped.Contains(item.item);

                    Variable variable = item.slot.type.noveltyVariable;
                    // Reads the stored novelty value, without the true argument used elsewhere,
                    // and truncates it to an integer.
                    int currentValue = (int)gameManager.GetVariableValue(variable);

                    // An item not equipped at setup restarts from the variable's starting value,
                    // so swapping items resets novelty.
                    if(alreadyOwned == false)
                    {
                        //Buyying item for the first time
                        currentValue = (int)variable.startingValue;
                    }

                    // Example: with a starting value of 3, a new item applies on three days (3, 2,
                    // 1 are stored as 2, 1, 0). From the fourth day, the uninterested modifier
                    // applies instead.
                    if (currentValue > 0)
                    {
                        item.item.ApplyModifiers();
                    }
                    else
                    {
                        uninterestedModifier.ApplyModifier();
                    }

                    // The counter never goes below 0.
                    if(currentValue > 0)
                    {
                        currentValue--;
                    }

                    // The counter is written back on each pass of this branch, including when it
                    // stays at 0.
                    gameManager.SetVariableValue(item.slot.type.noveltyVariable, currentValue);
                }
                else
                {
                    item.item.ApplyModifiers();
                }
            }

            //////////   Applying Special Events     ///////////
            activeManagementEvent?.ApplyManagementModifiers();

            //////////   Applying Cosplay Group PDF Changes     ///////////
            int customerFluctuation = (int)gameManager.GetVariableValue(gameManager.customerFluctuationVariable, true);
            // Customer count and fluctuation are read after all item and event modifiers above
            // have run.
            int customersToday = (int)gameManager.GetVariableValue(gameManager.customersVariable, true);
            // The integer Random.Range excludes its maximum, so the +1 makes the range symmetric.
            // Example: 10 customers with fluctuation 2 gives 8 to 12.
            customersToday += Random.Range(-customerFluctuation, customerFluctuation + 1);

            // Clamped so a large negative roll cannot produce a negative count.
            if (customersToday < 0)
            {
                customersToday = 0;
            }

            PoolTable groupTable = new PoolTable();

            foreach (Group group in gameManager.potentialGroups)
            {
                // Each potential group is entered with its interest value, truncated to int, as
                // its pool weight.
                groupTable.AddVariable(new PoolVariable(group, (int)gameManager.GetVariableValue(group.interestVariable, true)));
            }

            //////////   Fetching Customers For The Day    ///////////
            List<Group> customersArrivingToday = new List<Group>();

            // One pool fetch per customer, so the same group can appear many times.
            for (int i = 0; i < customersToday; i++)
            {
                Group result = Pool.Fetch<Group>(groupTable);
                customersArrivingToday.Add(result);
            }

            // The grand total's customer count is the clamped roll; the per-group figures below
            // are summed into it.
            SalesData totalSalesData = new SalesData();
            totalSalesData.customerCount = customersToday;

            //Now we have all attendees today. Let's hand out value, and maybe some tips
            //We'll iterate through our list of potential customers, so tips don't depend on the customer number
            foreach (Group group in gameManager.potentialGroups)
            {
                //////////   Count How Often This Customer Appears Today    ///////////
                //Count how often a group of customer is present today
                int customerCount = customersArrivingToday.FindAll(x => x == group).Count;

                // Each group's count comes from scanning today's arrivals for that group, so the
                // tip and sales maths runs per group, not per customer.
                SalesData groupSalesData = new SalesData();
                groupSalesData.customerCount = customerCount;

                //////////   Set this Customers Tips & Purchase Amount    ///////////
                float paymentModifierValue = gameManager.GetVariableValue(group.paymentModifier);
                // Tip base and tip modifier are read with true, unlike paymentModifier just above.
                float tipValue = gameManager.GetVariableValue(group.tipBaseValue, true);
                float tipModifierValue = gameManager.GetVariableValue(group.tipModifier, true);

                //////////   Checking If An Item Is Having An Impact On The Sales    ///////////
                foreach (EquippedItem item in gameManager.equippedItems)
                {
                    // Only filled slots whose item type has itemHasImpact earn money.
                    if (item.item != null && item.item.type.itemHasImpact)
                    {
                        float baseItemValue = item.item.itemSellPrice;
                        int itemPriceMultiplier = 1;

                        if(item.item.type.sellPriceModifier != null)
                        {
                            // Truncated to int, so a multiplier of 1.5 counts as 1. Without a
                            // sellPriceModifier the multiplier is 1.
                            itemPriceMultiplier = (int)gameManager.GetVariableValue(item.item.type.sellPriceModifier, true);
                        }

                        // Example: sell price 2.5, multiplier 2 and payment 1.2 give 6 profit per
                        // customer. A tip base of 0.5 and tip modifier of 1 give 1.25, rounded to
                        // a 1 tip. With 3 customers, that adds 18 profit and 3 tips, 21 in total.
                        int dailyProfit = Mathf.RoundToInt(baseItemValue * itemPriceMultiplier * paymentModifierValue);
                        int tipAmount = Mathf.RoundToInt(baseItemValue * (tipValue * tipModifierValue));

                        // Rounding happens per customer before multiplying, and a group with no
                        // customers today earns 0.
                        dailyProfit = dailyProfit * customerCount;
                        tipAmount = tipAmount * customerCount;

                        // Sales are sorted by the slot asset's name. Impact items in other slots
                        // still add to tips and total profit but to neither sales column.
                        if (item.slot.name == "Coffee Slot")
                        {
                            groupSalesData.coffeeSales += dailyProfit;
                        }
                        else if (item.slot.name == "Snack Slot")
                        {
                            groupSalesData.snackSales += dailyProfit;
                        }

                        groupSalesData.totalTips += tipAmount;
                        groupSalesData.totalProfit += dailyProfit + tipAmount;
                    }
                }

                // The group's row is updated even when none of that group came today.
                BreakdownCanvas.UpdateRowValues(group, groupSalesData);

                totalSalesData.coffeeSales += groupSalesData.coffeeSales;
                totalSalesData.snackSales += groupSalesData.snackSales;
                totalSalesData.totalTips += groupSalesData.totalTips;
                totalSalesData.totalProfit += groupSalesData.totalProfit;
            }

            BreakdownCanvas.UpdateTotalRow(totalSalesData);

            // Today's profit, tips included, is added both to the current money and to the
            // lifetime earnings total.
            gameManager.IncrementVariableValue(gameManager.moneyVariable, totalSalesData.totalProfit);
            gameManager.IncrementVariableValue(gameManager.totalMoneyEarned, totalSalesData.totalProfit);
            BreakdownCanvas.UpdateTotalMoney();

            // Hands off to the Breakdown state, whose phase methods below draw and animate the
            // canvas.
            GameManager.Instance.ChangeGameStateTransition(GameState.Breakdown);
        }

        /// <summary>
        /// Previews today's effects on temporary values only: it resets temporaries, then applies
        /// temporary versions of the item and event modifiers without changing novelty counters.
        /// </summary>
        public void CalculateVirtualModifiers()
        {
            gameManager.ResetAllTemporaryVariables();
            //////////   Applying Giftpurchase & Savings     ///////////
            foreach (EquippedItem item in gameManager.equippedItems)
            {
                if (item.item != null && item.slot.type.noveltyVariable != null)
                {
                    bool alreadyOwned = previousEquipped.Contains(item.item);

                    Variable variable = item.slot.type.noveltyVariable;
                    // Uninterest is shown only for an item kept since setup whose stored novelty
                    // is exactly 0; a newly equipped item is previewed with its own modifiers.
                    if ((int)gameManager.GetVariableValue(variable) == 0 && alreadyOwned)
                    {
                        uninterestedModifier.ApplyModifier(true);
                    }
                    else
                    {
                        item.item.ApplyTemporaryModifiers();
                    }
                }
                else
                {
                    // Reached for empty slots and for items whose type has no novelty variable;
                    // the null-conditional skips empty slots.
                    item.item?.ApplyTemporaryModifiers();
                }
            }

            activeManagementEvent?.ApplyTemporaryManagementModifiers();
        }

        public void SetupBreakdownPhase()
        {
            ManagementCanvas.HideManagementCanvas();
            BreakdownCanvas.DrawBreakdownCanvas();
        }

        public void StartBreakdownPhase()
        {
            // The coroutine runs on the BreakdownCanvas component, so it depends on that component
            // staying active, not on this method's caller.
            BreakdownCanvas.StartCoroutine(BreakdownCanvas.DisplayRowAnimationAndCosplayers());
        }

        public void FinishBreakdownPhase()
        {
            if (managementMusicEvent != string.Empty)
            {
                // The parameter is set to 1 before the fade-out stop and is reset to 0 at the next
                // setup.
                managementMusicInstance.setParameterValue("End Management Phase", 1);
                managementMusicInstance.stop(STOP_MODE.ALLOWFADEOUT);
            }
            // Moves on to the SpecialCustomer state once the breakdown is done.
            GameManager.Instance.ChangeGameStateTransition(GameState.SpecialCustomer);
        }

        public void HideBreakdownCanvas()
        {
            BreakdownCanvas.HideBreakdownCanvas();
        }

        public void FadeOutManagementMusicPrematurely()
        {
            if (managementMusicEvent != string.Empty)
            {
                // Sets a different FMOD parameter from the end-of-phase one, and does not stop the
                // instance.
                managementMusicInstance.setParameterValue("endEventPrematurely", 0);
            }
        }
    }
}
