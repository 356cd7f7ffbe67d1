/*
 * Fills and animates the end-of-day sales breakdown, where each cosplay group gets a row comparing
 * today's figures with the previous day's, plus a totals row. FirstBreakdownCanvasSetup must run
 * first: it caches the animators, loads the previous day's per-group and total data from gameData,
 * and builds one row per paying group. UpdateLastSalesValues must then show the previous figures
 * before UpdateRowValues and UpdateTotalRow write today's values, colour them by comparison and
 * replace the stored baseline. DrawBreakdownCanvas shows the canvas, and the
 * DisplayRowAnimationAndCosplayers coroutine reveals rows one by one before saving today's data as
 * the next day's baseline. Update handles fast-forward only while that coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FMODUnity;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Helpers;
using MideLix.CosplayCafe.Singletons;
using MideLix.Localization;
using MideLix.Shipyard.Helpers;

namespace MideLix.CosplayCafe.Management
{
    public class BreakdownCanvas : MonoBehaviour 
    {
        [Header("Canvas Elements")]
        [ReadOnly] public bool hasFinished;
        [SerializeField] private GameObject breakdownCanvas;
        [SerializeField] private GameObject spriteCamera;
        [SerializeField] private LocalizedText salesDayText;
        [SerializeField] private Transform spreadRowsTransform;
        [SerializeField] private BreakdownRow totalRow;
        [SerializeField] private LocalizedText totalMoney;
        [SerializeField] private GameObject rowPrefab;

        [Header("Feedback")]
        [SerializeField, EventRef] private string fastForwardSoundEvent;

        /// <summary>
        /// One row per group that has a paymentModifier; keys are the same Group objects as in the
        /// global reference list.
        /// </summary>
        private Dictionary<Group, BreakdownRow> breakdownRows = new Dictionary<Group, BreakdownRow>();
        /// <summary>
        /// Per-group baseline for comparisons: holds the previous day's data until UpdateRowValues
        /// replaces an entry with today's, and is what SerializeLastSaleData saves.
        /// </summary>
        private Dictionary<Group, SalesData> lastSaleData = new Dictionary<Group, SalesData>();

        private Animator canvasAnimator;
        private Animator spriteAnimator;
        private Animator caffieAnimator;
        
        /// <summary>
        /// Previous day's totals; left at its default value when nothing was saved, which the code
        /// treats as the first day. UpdateTotalRow overwrites it with today's totals.
        /// </summary>
        private SalesData lastSalesDataTotal;

     
        /// <summary>
        /// True only while the reveal coroutine runs; Update ignores input whenever it is false.
        /// </summary>
        private bool isAnimating;
        /// <summary>
        /// Set by UpdateTotalRow and read at the end of the reveal to pick the celebrating or
        /// shrugging reaction.
        /// </summary>
        private bool madeMoreMoney;

        public void FirstBreakdownCanvasSetup()
        {
            // Setup Animators
            canvasAnimator = breakdownCanvas.GetComponent<Animator>();
            // The sprite camera's animator is the first Animator found in its hierarchy, and
            // caffieAnimator comes from that object's first child, so the hierarchy must keep this
            // order.
            spriteAnimator = spriteCamera.GetComponentInChildren<Animator>();
            caffieAnimator = spriteAnimator.transform.GetChild(0).GetComponent<Animator>();

            // Both start hidden; DrawBreakdownCanvas shows them and HideBreakdownCanvas hides them
            // again.
            spriteCamera.SetActive(false);
            spriteAnimator.gameObject.SetActive(false);

            // Get the Last Day Sales Data
            if(GameManager.Instance.gameData.Contains("management_lastgroupsalesdata"))
            {
                // Saved data is keyed by group nameKey; each key is matched back to a Group
                // object, and keys with no matching group are dropped.
                foreach(var saleDataPair in GameManager.Instance.gameData.ReturnValue<Dictionary<string, SalesData>>("management_lastgroupsalesdata"))
                {
                    var foundGroup = GlobalManager.Instance.reference.groups.Find(x => x.nameKey == saleDataPair.Key);
                    
                    if(foundGroup != null)
                        lastSaleData.Add(foundGroup, saleDataPair.Value);
                }
            }
            if(GameManager.Instance.gameData.Contains("management_lasttotalsalesdata"))
            {
                lastSalesDataTotal = GameManager.Instance.gameData.ReturnValue<SalesData>("management_lasttotalsalesdata");
            }

            // Setup Breakdown Cosplayers
            foreach(var group in GlobalManager.Instance.reference.groups)
            {
                // Groups without a paymentModifier get no row, so breakdownRows may hold fewer
                // groups than the reference list, and UpdateRowValues must only be given groups
                // that have one.
                if(group.paymentModifier == null) continue;

                // Each row is spawned as a child of spreadRowsTransform; its 'last' columns are
                // faded to set them apart from today's values.
                var row = Instantiate(rowPrefab, spreadRowsTransform).GetComponent<BreakdownRow>();
                row.cosplayGroup.key = group.nameKey; row.cosplayGroup.UpdateLocalization();
                row.customersLast.color = ColorReference.standardFaded;
                row.coffeeSalesLast.color = ColorReference.standardFaded;
                row.snackSalesLast.color = ColorReference.standardFaded;
                row.tipsLast.color = ColorReference.standardFaded;
                row.totalProfitLast.color = ColorReference.standardFaded;

                // Adding them to the dict
                breakdownRows.Add(group, row);
            }

            // Setup the totals row
            totalRow.customersLast.color = ColorReference.standardFaded;
            totalRow.coffeeSalesLast.color = ColorReference.standardFaded;
            totalRow.snackSalesLast.color = ColorReference.standardFaded;
            totalRow.tipsLast.color = ColorReference.standardFaded;
            totalRow.totalProfitLast.color = ColorReference.standardFaded;
            // Moving totalRow to the end of its parent's children keeps it after the rows just
            // instantiated, when they share that parent.
            totalRow.transform.SetAsLastSibling();
        }

        // Updating LastValues

        public void UpdateLastSalesValues()
        {
            // We check if it's the first day
            if(lastSalesDataTotal.Equals(default(SalesData)))
            {
                foreach(var row in breakdownRows.Values)
                {
                    row.customersLast.text = "0";
                    row.coffeeSalesLast.text = "0$";
                    row.snackSalesLast.text = "0$";
                    row.tipsLast.text = "0$";
                    row.totalProfitLast.text = "0$";
                }

                totalRow.customersLast.text = "0";
                totalRow.coffeeSalesLast.text = "0$";
                totalRow.snackSalesLast.text = "0$";
                totalRow.tipsLast.text = "0$";
                totalRow.totalProfitLast.text = "0$";

                return;
            }
            // If not, Update as usual
            foreach(var pair in breakdownRows)
            {
                var row = pair.Value;
                // Looked up with the indexer, so this branch expects lastSaleData to hold an entry
                // for every group with a row. This must run before UpdateRowValues, which replaces
                // these entries with today's data.
                var lastSaleData = this.lastSaleData[pair.Key];

                row.customersLast.text = lastSaleData.customerCount.ToString();
                row.coffeeSalesLast.text = lastSaleData.coffeeSales.ToString()+"$";
                row.snackSalesLast.text = lastSaleData.snackSales.ToString()+"$";
                row.tipsLast.text = lastSaleData.totalTips.ToString() + "$";
                row.totalProfitLast.text = lastSaleData.totalProfit.ToString() +"$";
            }

            totalRow.customersLast.text = lastSalesDataTotal.customerCount.ToString();
            totalRow.coffeeSalesLast.text = lastSalesDataTotal.coffeeSales.ToString()+"$";
            totalRow.snackSalesLast.text = lastSalesDataTotal.snackSales.ToString()+"$";
            totalRow.tipsLast.text = lastSalesDataTotal.totalTips.ToString() + "$";
            totalRow.totalProfitLast.text = lastSalesDataTotal.totalProfit.ToString()+"$";
        }

        /// <summary>
        /// Writes today's figures for one group, colours each against the previous day's, then
        /// stores today's data as the new baseline, so a second call for the same group on the same
        /// day compares against itself.
        /// </summary>
        public void UpdateRowValues(Group group, SalesData salesData)
        {
            // The indexer throws for any group without a row.
            var row = breakdownRows[group];
            bool hasValue = false;
            var previousSalesData = new SalesData();

            // Without a saved entry for this group, today's figures are shown in the standard
            // colour instead of being compared.
            if(lastSaleData.ContainsKey(group))
            {
                previousSalesData = lastSaleData[group]; // Previous sales data is zero if it's the first day
                hasValue = true;
            }

            // Cosplayer Count
            row.customersToday.text = salesData.customerCount.ToString();
            if(hasValue)
                CompareSalesDataValues(row.customersToday, salesData.customerCount, previousSalesData.customerCount);
            else row.customersToday.color = ColorReference.standard;

            // Coffee Sales
            row.coffeeSalesToday.text = salesData.coffeeSales.ToString()+"$";
            if(hasValue)
                CompareSalesDataValues(row.coffeeSalesToday, salesData.coffeeSales, previousSalesData.coffeeSales);
            else row.coffeeSalesToday.color = ColorReference.standard;

            // Snack Sales
            row.snackSalesToday.text = salesData.snackSales.ToString() +"$";
            if(hasValue)
                CompareSalesDataValues(row.snackSalesToday, salesData.snackSales, previousSalesData.snackSales);
            else row.snackSalesToday.color = ColorReference.standard;

            // Tips
            row.tipsToday.text = salesData.totalTips.ToString()+ "$";
            if(hasValue)
                CompareSalesDataValues(row.tipsToday, salesData.totalTips, previousSalesData.totalTips);
            else row.tipsToday.color = ColorReference.standard;

            // Total Profit
            row.totalProfitToday.text = salesData.totalProfit.ToString()+"$";
            if(hasValue)
                CompareSalesDataValues(row.totalProfitToday, salesData.totalProfit, previousSalesData.totalProfit);
            else row.totalProfitToday.color = ColorReference.standard;

            // Update the LastSales With The Current One
            lastSaleData[group] = salesData;
        }
        /// <summary>
        /// Same as UpdateRowValues for the totals row, where a default lastSalesDataTotal means no
        /// previous day; it also records whether profit held or rose.
        /// </summary>
        public void UpdateTotalRow(SalesData salesData)
        {
            bool hasValue = false;
            var previousSalesData = new SalesData();

            if(!lastSalesDataTotal.Equals(default(SalesData)))
            {
                previousSalesData = lastSalesDataTotal; // Zero If It's The First Day
                hasValue = true;
            }

            // Cosplayer Count
            totalRow.customersToday.text = salesData.customerCount.ToString();
            if(hasValue)
                CompareSalesDataValues(totalRow.customersToday, salesData.customerCount, previousSalesData.customerCount);
            else totalRow.customersToday.color = ColorReference.standard;

            // Coffee Sales
            totalRow.coffeeSalesToday.text = salesData.coffeeSales.ToString()+"$";
            if(hasValue)
                CompareSalesDataValues(totalRow.coffeeSalesToday, salesData.coffeeSales, previousSalesData.coffeeSales);
            else totalRow.coffeeSalesToday.color = ColorReference.standard;

            // Snack Sales
            totalRow.snackSalesToday.text = salesData.snackSales.ToString()+"$";
            if(hasValue)
                CompareSalesDataValues(totalRow.snackSalesToday, salesData.snackSales, previousSalesData.snackSales);
            else totalRow.snackSalesToday.color = ColorReference.standard;

            // Tips
            totalRow.tipsToday.text = salesData.totalTips.ToString() +"$";
            if(hasValue)
                CompareSalesDataValues(totalRow.tipsToday, salesData.totalTips, previousSalesData.totalTips);
            else totalRow.tipsToday.color = ColorReference.standard;

            // Total Profit
            totalRow.totalProfitToday.text = salesData.totalProfit.ToString()+"$";
            if(hasValue)
                CompareSalesDataValues(totalRow.totalProfitToday, salesData.totalProfit, previousSalesData.totalProfit);
            else totalRow.totalProfitToday.color = ColorReference.standard;

            // Equal profit counts as more: 150 today against 150 yesterday gives true and the
            // celebrating reaction, while 120 against 150 gives false and a shrug.
            madeMoreMoney = salesData.totalProfit >= previousSalesData.totalProfit;
            // Replaced only after the comparison above; the coroutine saves this value when it
            // finishes.
            lastSalesDataTotal = salesData;
        }
        public void UpdateTotalMoney()
        {
            // posteriorContent is appended after the localized label, giving ': <money>$'.
            totalMoney.posteriorContent = ": " + GameManager.Instance.GetVariableValue(GameManager.Instance.moneyVariable, false) + "$";
            totalMoney.UpdateLocalization();
        }
        /// <summary>
        /// Colours a 'today' cell: standard when equal, green when higher, red when lower; e.g. 12
        /// customers today against 9 yesterday turns it green.
        /// </summary>
        public void CompareSalesDataValues(TextMeshProUGUI text, int todaySales, int lastSales)
        {
            if(todaySales == lastSales)
            {
                text.color = ColorReference.standard;
                return;
            }

            if(todaySales > lastSales)
            {
                text.color = ColorReference.green;
                return;
            }

            if(todaySales < lastSales)
            {
                text.color = ColorReference.red;
                return;
            }
        }

        // Animation

        public void DrawBreakdownCanvas()
        {
            // Update the day number
            int currentDay = (int)GameManager.Instance.GetVariableValue(GameManager.Instance.daysVariable, false);
            // The current day number is appended after the localized label text.
            salesDayText.posteriorContent = " "+currentDay;
            salesDayText.UpdateLocalization();
            // Activate the breakdown cosplayers spread canvas
            spriteCamera.SetActive(true);
            spriteAnimator.gameObject.SetActive(true);
            // Activate the drawn canvas
            breakdownCanvas.SetActive(true);

            // Forcing Rebulding of the layout
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)spreadRowsTransform);
            // Forces layout to recalculate in the same frame the canvas is activated, so spawned
            // rows are sized and placed before the reveal; the canvas's second child must be a
            // RectTransform for this cast.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)breakdownCanvas.transform.GetChild(1));
        }
        private void Update()
        {
            // Input is ignored except during the reveal, and while the journal is open.
            if(!isAnimating) return;
            if(GlobalManager.Instance.journalOpen) return;

            // With the speed-up setting on, timescale is raised to 8 on the first frame it
            // differs; later frames fall through to the manual input below.
            if(GlobalManager.Instance.Settings.speedUpSales && Time.timeScale != 8)
            {
                GameManager.Instance.GameCanvas.ShowFastForward(true);
                FMODUnity.RuntimeManager.PlayOneShot(fastForwardSoundEvent);
                Time.timeScale = 8;
                return;
            }
            else
            {   
                // Fast Forwarding Animations
                if(GamePlayer.GetPlayer().GetButtonDown("UISubmit") || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // Holding submit or a touch fast-forwards: timescale 8 shortens every scaled
                    // WaitForSeconds in the reveal, e.g. a 2-second wait passes in 0.25 real
                    // seconds.
                    GameManager.Instance.GameCanvas.ShowFastForward(true);
                    FMODUnity.RuntimeManager.PlayOneShot(fastForwardSoundEvent);
                    Time.timeScale = 8;
                }

                // Releasing submit or ending the first touch restores normal speed; && binds
                // before ||, so each touch test needs a touch to exist before reading its phase.
                if(GamePlayer.GetPlayer().GetButtonUp("UISubmit") || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    GameManager.Instance.GameCanvas.ShowFastForward(false);
                    FMODUnity.RuntimeManager.PlayOneShot(fastForwardSoundEvent);
                    Time.timeScale = 1;
                }
            }
        }
        /// <summary>
        /// Must be started as a coroutine after DrawBreakdownCanvas, UpdateRowValues and
        /// UpdateTotalRow; all its waits use scaled time, which is what lets fast-forward speed it
        /// up.
        /// </summary>
        public IEnumerator DisplayRowAnimationAndCosplayers()
        {
            isAnimating = true;
            // Wait objects are created once and reused for every yield in this run.
            var shortWait = new WaitForSeconds(0.75f);
            var oneSecondWait = new WaitForSeconds(1f);
            var standardWait = new WaitForSeconds(2f);
            var longWait = new WaitForSeconds(3.25f);
            canvasAnimator.SetTrigger("Fade In");
            yield return oneSecondWait;
            spriteAnimator.SetTrigger("Fall In");
            yield return standardWait;

            // Per row: a group with sprites and interest above zero spawns one cosplayer, fades
            // the row in after 0.75s and holds 3.25s, 4s in all; any other group fades in at once
            // and holds 2s.
            foreach (var pair in breakdownRows)
            {
                var row = pair.Value;
                // The uninterested group triggers the shrug only when its interest is above zero
                // and otherwise leaves Caffie's state untouched; every other group resets her.
                var group = pair.Key; 

                // Update the caffi according to the group
                if(group.nameKey == "group_uninterested")
                {
                    // Play thumbs down
                    if((int)GameManager.Instance.GetVariableValue(group.interestVariable, false) > 0)
                        caffieAnimator.SetTrigger("Shrugging");
                }
                else
                {
                    caffieAnimator.SetTrigger("Reset");
                }

                if(group.spriteCosplayers.Length != 0 && GameManager.Instance.GetVariableValue(group.interestVariable, false) > 0)
                {
                    // Find a random character for each group and spawn it near them
                    var randomIndex = Random.Range(0, group.spriteCosplayers.Length);
                    // Random.Range with ints excludes the upper bound, so the index always falls
                    // inside the array; the sprite is spawned under the sprite camera's first
                    // child and destroyed after the long wait.
                    var newSpriteCosplayer =  Instantiate(group.spriteCosplayers[randomIndex], spriteCamera.transform.GetChild(0));
                    // Wait a bit before fading in the text
                    yield return shortWait;
                    // Animate the row fade
                    row.PlayRowFadeIn();
                    // Wait ammount of time for all cosplayers
                    yield return longWait;
                    // Destroy it after the animation
                    Destroy(newSpriteCosplayer);
                }
                else
                {
                    // Animate the row fade
                    row.PlayRowFadeIn();
                    // Wait ammount of time for all cosplayers
                    yield return standardWait;
                }
            }

            // Last Animation, Totals
            caffieAnimator.SetTrigger("Reset");
            // Totals are revealed last, then Caffie reacts to madeMoreMoney, so UpdateTotalRow
            // must already have run for today.
            totalRow.PlayRowFadeIn();
            yield return standardWait;
            canvasAnimator.SetTrigger("Reveal Total");
            yield return oneSecondWait;
            if(madeMoreMoney) caffieAnimator.SetTrigger("Celebrating");
            else caffieAnimator.SetTrigger("Shrugging");
            yield return oneSecondWait;

            isAnimating = false;
            // Fast-forward is cancelled here because Update stops handling input once isAnimating
            // is false, so a held button would otherwise leave timescale at 8.
            if(Time.timeScale != 1)
            {
                GameManager.Instance.GameCanvas.ShowFastForward(false);
                Time.timeScale = 1;
            }

            hasFinished = true;
            // Saving here makes today's data the baseline for the next day's breakdown.
            SerializeLastSaleData();
        }

        /// <summary>
        /// Stores the per-group baseline keyed by nameKey, matching how FirstBreakdownCanvasSetup
        /// reads it back; Dictionary.Add throws if two groups share a nameKey.
        /// </summary>
        public void SerializeLastSaleData()
        {
            var groupSalesData = new Dictionary<string, SalesData>();

            foreach(var pair in lastSaleData)
            {
                groupSalesData.Add(pair.Key.nameKey, pair.Value);
            }

            GameManager.Instance.gameData.SetValue<Dictionary<string, SalesData>>("management_lastgroupsalesdata", groupSalesData);
            GameManager.Instance.gameData.SetValue<SalesData>("management_lasttotalsalesdata", lastSalesDataTotal);
        }

        // Hiding Canvas One

        public void BreakdownPhaseFinished() 
        {
            hasFinished = false;
        }

        /// <summary>
        /// Rows are faded out and Caffie reset so the next reveal starts from the same state;
        /// hasFinished is left as is and is cleared by BreakdownPhaseFinished.
        /// </summary>
        public void HideBreakdownCanvas() 
        {
            breakdownCanvas.SetActive(false);

            foreach(var row in breakdownRows.Values)
            {
                row.PlayRowFadeOut();
            }

            caffieAnimator.SetTrigger("Reset");

            spriteCamera.SetActive(false);
            spriteAnimator.gameObject.SetActive(false);
        }
    }
}
