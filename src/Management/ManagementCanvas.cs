/*
 * Runs the café's management-phase screen. FirstManagementCanvasSetup builds, once, the
 * item-selection grids, the click and hover listeners for the decoration slots, the novelty stars
 * and a pie chart of group interest. After that the screen is redrawn from GameManager state each
 * time it is shown or an item changes. Clicking a slot opens the grid for that slot's item type,
 * and choosing an entry calls SetItemSlot. SetItemSlot writes the item into
 * gameManager.equippedItems and redraws the slot through DrawNewItem, which ends in
 * RefreshManagementCanvas, so every equip change also refreshes customers, wedges and price tags.
 * Setup must run before any other method, since it assigns gameManager, cursor and the tooltip
 * child references they all use.
 */
namespace MideLix.CosplayCafe.Management
{
    using FMODUnity;
    using MideLix.Localization;
    using System;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using MideLix.CosplayCafe.Data;
    using MideLix.CosplayCafe.Helpers;
    using MideLix.CosplayCafe.Singletons;

    public class ManagementCanvas : MonoBehaviour
    {
        // Local - Managers + Helpers
        private GameManager gameManager;
        /// <summary>
        /// Found once at setup. UpdateTooltipPosition reads its pixel position on every frame that
        /// a tooltip is visible.
        /// </summary>
        private CustomCursor cursor;
        [Header("Canvas")]
        public GameObject managementSet;
        [SerializeField] private Canvas canvasTransform;
        [SerializeField] private GameObject caffieGameObject;

        [Header("Equipment Icons")]
        [SerializeField] private List<ItemDisplay> decorationDisplays = new List<ItemDisplay>();

        [Header("Text UI Elements")]
        [SerializeField] private LocalizedText moneyText;
        [SerializeField] private TextMeshProUGUI moneyValueText;
        [SerializeField] private LocalizedText dayValueText;
        [SerializeField] private TextMeshProUGUI customersText;
        [SerializeField] private TextMeshProUGUI customerSpreadText;

        [Header("Dynamic UI Elements - Events")]
        [SerializeField] private GameObject eventBox;
        [SerializeField] private LocalizedText eventText;

        [Header("Dynamic UI Elements - Selections")]
        [SerializeField] private GameObject selectionPrefab;
        [SerializeField] private GameObject gridButton;
        [SerializeField] private GameObject unequipButton;

        [SerializeField] private RectTransform genericTooltip;
        [SerializeField] private RectTransform itemTooltip;
        [SerializeField] private RectTransform itemTooltipGrid;
        /// <summary>
        /// The grid currently shown, or null. Together with targetDisplay it forms the selection
        /// state: ShowDecorationGrid sets it and CloseActiveGrid clears it. SetItemSlot writes into
        /// targetDisplay's slot, so it depends on a grid being open.
        /// </summary>
        private GameObject openGrid;
        private ItemDisplay targetDisplay;

        /// <summary>
        /// For each item type, the entries built by CreateSelectionGrid, with the unequip entry
        /// first when the type allows unequipping. ShowDecorationGrid re-renders them when their
        /// grid opens.
        /// </summary>
        private Dictionary<ItemType, List<SelectableItem>> selectableItems = new Dictionary<ItemType, List<SelectableItem>>();

        /// <summary>
        /// Children of the shared item tooltip, located by name during setup. Both the item tooltip
        /// and the event tooltip write through them.
        /// </summary>
        private LocalizedText itemName;
        private LocalizedText itemDescription;
        private GameObject itemRequired;
        private GameObject itemPriceTag;
        private LocalizedText itemSellPrice;
        private LocalizedText itemModifiers;

        [Header("Dynamic UI Elements - Novelty")]
        [SerializeField] private GameObject noveltyStar;
        [SerializeField] private Sprite starOn;
        [SerializeField] private Sprite starOff;
        [SerializeField] private Sprite starDanger;

        [Header("Dynamic UI Elements - Help")]
        [SerializeField] private GameObject helpDialog;
        [SerializeField] private LocalizedText helpTitle;
        [SerializeField] private LocalizedText helpInfo;

        [Header("Market Expectations")]
        [SerializeField] private Transform possibilityGraph;
        [SerializeField] private Image wedgePrefab;
        [SerializeField] private Image iconPrefab;
        [SerializeField] private RectTransform groupTooltip;
        private LocalizedText groupName;
        private Image groupIcon;
        private LocalizedText groupDescription;
        private Transform groupModifiers;

        /// <summary>
        /// Keyed by each group in gameManager.potentialGroups at setup time.
        /// RefreshManagementCanvas indexes these dictionaries by the same groups, so a group added
        /// to that list after setup would not be found.
        /// </summary>
        private Dictionary<Group, Image> possibilityWedges = new Dictionary<Group, Image>();
        private Dictionary<Group, Image> possibilityIcons = new Dictionary<Group, Image>();

        // Local - UI
        private LocalizedText genericText;

        public void FirstManagementCanvasSetup()
        {
            // Managers
            gameManager = GameManager.Instance;

            // Helpers
            cursor = FindObjectOfType<CustomCursor>();

            // Selection Grids
            Dictionary<ItemType, GameObject> selectorDictionary = new Dictionary<ItemType, GameObject>();

            // Builds one hidden grid per item type. Dictionary.Add throws if the reference list
            // repeats a type, and a slot whose type is missing from the list fails the lookup
            // below.
            foreach (ItemType type in GlobalManager.Instance.reference.itemTypes)
            {
                selectorDictionary.Add(type, CreateSelectionGrid(type));
            }

            // Click listeners for decoration slots
            for (int i = 0; i < decorationDisplays.Count; i++)
            {
                // Declared inside the loop body so each listener captures this iteration's display
                // and grid rather than the values from the last iteration.
                var display = decorationDisplays[i];
                ItemType type = display.slot.type;
                Button slotButton = display.button;
                GameObject grid = selectorDictionary[type];

                slotButton.onClick.AddListener(delegate { ShowDecorationGrid(display, grid); });

                // Relies on every slot button already having an EventTrigger. Pointer enter shows
                // the equipped item's tooltip and pointer exit hides it.
                EventTrigger decorationEventTrigger = slotButton.GetComponent<EventTrigger>();
                EventTrigger.Entry enter = new EventTrigger.Entry() { eventID = EventTriggerType.PointerEnter };
                enter.callback.AddListener((a) => ShowItemEquipped((RectTransform)slotButton.transform, display));
                decorationEventTrigger.triggers.Add(enter);

                EventTrigger.Entry exit = new EventTrigger.Entry() { eventID = EventTriggerType.PointerExit };
                exit.callback.AddListener((a) => HideItemTooltip());
                decorationEventTrigger.triggers.Add(exit);
            }

            // Novelty
            foreach (ItemDisplay display in decorationDisplays)
            {
                // Only slots whose type has a novelty variable get stars, one per unit of that
                // variable's starting value.
                if (display.slot.type.noveltyVariable != null)
                {
                    Variable novelty = display.slot.type.noveltyVariable;
                    RectTransform noveltyRect = display.button.transform.Find("Novelty").GetComponent<RectTransform>();

                    for (int i = 0; i < novelty.startingValue; i++)
                    {
                        // Each new star is moved to the front of the sibling list, so the stars
                        // come before any children the Novelty object already had.
                        GameObject go = Instantiate(noveltyStar, noveltyRect);

                        go.transform.SetAsFirstSibling();
                    }

                    // Kept hidden until DrawNewItem finds an item in the slot.
                    noveltyRect.gameObject.SetActive(false);
                }
            }

            // Possibility Wedges - CREATION
            foreach (Group group in gameManager.potentialGroups)
            {
                // Setup
                Image wedge = Instantiate(wedgePrefab, possibilityGraph, false);
                // Wedges and icons are created in group order, all under possibilityGraph.
                possibilityWedges.Add(group, wedge);

                Image icon = Instantiate(iconPrefab, possibilityGraph, false);
                possibilityIcons.Add(group, icon);

                // Triggers
                EventTrigger iconEventTrigger = icon.GetComponent<EventTrigger>();
                EventTrigger.Entry enter = new EventTrigger.Entry() { eventID = EventTriggerType.PointerEnter };
                enter.callback.AddListener((a) => ShowGroupTooltip(icon.transform as RectTransform, group));
                iconEventTrigger.triggers.Add(enter);

                EventTrigger.Entry exit = new EventTrigger.Entry() { eventID = EventTriggerType.PointerExit };
                exit.callback.AddListener((a) => HideGroupTooltip());
                iconEventTrigger.triggers.Add(exit);
            }

            // Possibility Icons to top of sibling list
            foreach (Image icon in possibilityIcons.Values)
            {
                // Unity UI draws later siblings on top. Moving every icon after all the wedges
                // keeps the icons visible above any wedge that overlaps them.
                icon.transform.SetAsLastSibling();
            }

            // Event Trigger
            EventTrigger eventEventTrigger = eventBox.GetComponent<EventTrigger>();
            // The event box reuses the item tooltip. Its exit calls HideItemTooltip, which hides
            // both the item tooltip and the generic tooltip.
            EventTrigger.Entry newEventEnter = new EventTrigger.Entry() { eventID = EventTriggerType.PointerEnter };
            newEventEnter.callback.AddListener((a) => ShowEventTooltip());
            eventEventTrigger.triggers.Add(newEventEnter);

            EventTrigger.Entry newEventExit = new EventTrigger.Entry() { eventID = EventTriggerType.PointerExit };
            newEventExit.callback.AddListener((a) => HideItemTooltip());
            eventEventTrigger.triggers.Add(newEventExit);

            // PopUpInfo - Item Tooltip
            itemName = itemTooltip.Find("Item Name").GetComponent<LocalizedText>();
            itemDescription = itemTooltip.Find("Item Description").GetComponent<LocalizedText>();
            itemRequired = itemTooltip.Find("Item Required").gameObject;
            itemPriceTag = itemTooltip.Find("Item Price Tag").gameObject;
            itemSellPrice = itemPriceTag.GetComponentInChildren<LocalizedText>();
            itemModifiers = itemTooltip.Find("Item Modifiers").GetComponent<LocalizedText>();

            // PopUpInfo - Group Tooltip
            groupName = groupTooltip.Find("Group Name").GetComponent<LocalizedText>();
            groupIcon = groupTooltip.Find("Group Icon").GetComponent<Image>();
            groupDescription = groupTooltip.Find("Group Description").GetComponent<LocalizedText>();
            groupModifiers = groupTooltip.Find("Group Modifiers");

            // Generic Tooltip
            genericText = genericTooltip.GetChild(0).GetComponent<LocalizedText>();
        }

        /// <summary>
        /// Full redraw on entering the management phase: money, day count, stats, the stand's mood,
        /// every slot, and the current event name.
        /// </summary>
        public void DrawManagementCanvas()
        {
            // Show
            managementSet.SetActive(true);

            // Values
            RefreshMoneyValue();

            // The day count is shown with at most one decimal after the localized label, for
            // example 7 becomes " 7" and 7.5 becomes " 7.5".
            float daysV = gameManager.GetVariableValue(gameManager.daysVariable, false);
            dayValueText.posteriorContent = " " + daysV.ToString("0.#");
            dayValueText.UpdateLocalization();

            // Refresh
            RefreshManagementCanvas();

            // Stand
            if (daysV > 14)
                caffieGameObject.GetComponent<Sequences.AnimationBinder>().mouthAnimator.SetTrigger("Happy");

            // Item Icons
            foreach (ItemDisplay display in decorationDisplays)
            {
                // Each DrawNewItem call also runs RefreshManagementCanvas, so a full draw
                // refreshes the stats once per display plus once above.
                DrawNewItem(display);
            }

            // Current Event
            if (GameManager.Instance.ManagementPhase.activeManagementEvent != null)
            {
                // With no active event, the fixed "managementevent_none" key is shown instead.
                eventText.key = GameManager.Instance.ManagementPhase.activeManagementEvent.nameKey;
                eventText.UpdateLocalization();
            }
            else
            {
                eventText.key = "managementevent_none";
                eventText.UpdateLocalization();
            }
        }
        
        /// <summary>
        /// CalculateVirtualModifiers runs first so that every GetVariableValue call below reads the
        /// current modifiers.
        /// </summary>
        public void RefreshManagementCanvas()
        {
            // Calculate Modifiers
            GameManager.Instance.ManagementPhase.CalculateVirtualModifiers();

            // Customers
            int customers = (int)gameManager.GetVariableValue(gameManager.customersVariable, true);
            int customersNG = (int)gameManager.GetVariableValue(gameManager.customersVariable, false);

            customersText.text = customers.ToString();
            // The value read with the flag true is compared with the value read with it false. A
            // higher value shows green, a lower one red, and an equal one the standard colour.
            ColorTextCompareValue(customersText, customers, customersNG, false);

            int customerSpreadV = (int)gameManager.GetVariableValue(gameManager.customerFluctuationVariable, true);
            customerSpreadText.text = customerSpreadV.ToString();

            // Possibility Wedges
            float currentV = 0f;

            foreach (Group group in gameManager.potentialGroups)
            {
                Image wedge = possibilityWedges[group];
                Image icon = possibilityIcons[group];
                float value = gameManager.GetVariableValue(group.interestVariable, true);

                // A group with zero interest has its wedge and icon hidden and does not advance
                // the angle.
                if (value == 0)
                {
                    wedge.enabled = false;
                    icon.enabled = false;
                    continue;
                }
                else
                {
                    wedge.enabled = true;
                    icon.enabled = true;
                }

                // Sprite Logic
                wedge.sprite = group.circle;
                // Interest is treated as a percentage: fill is value / 100, so interests that sum
                // to 100 add up to a full 360 degrees.
                wedge.fillAmount = value / 100;
                wedge.transform.rotation = Quaternion.Euler(new Vector3(0, 0, currentV));
                // The icon sits on a radius of 140, halfway through its wedge, at an angle
                // measured clockwise from the top (x from the sine, y from the cosine). Example: a
                // first group at 30 gets fill 0.3, rotation 0 and a target of 54°, putting the
                // icon near (113, 82) and moving currentV to −108. A next group at 50 gets
                // rotation −108 and a target of 108 + 90 = 198°, putting the icon near (−43, −133)
                // and moving currentV to −288.
                float targetAngle = (-currentV) + (wedge.fillAmount) * 180;

                Vector2 newPosition = Vector2.zero;
                newPosition.x = 140 * Mathf.Sin(targetAngle * Mathf.Deg2Rad);
                newPosition.y = 140 * Mathf.Cos(targetAngle * Mathf.Deg2Rad);

                icon.sprite = group.icon;
                icon.SetNativeSize();
                icon.GetComponent<RectTransform>().localPosition = newPosition;

                currentV -= (wedge.fillAmount) * 360;
            }

            // Item Stats
            foreach (ItemDisplay display in decorationDisplays)
            {
                // Price tag per slot: hidden when the slot is empty or the item sells for 0,
                // otherwise showing the base price plus a multiplier.
                Item item = gameManager.equippedItems.Find(x => x.slot == display.slot).item;

                // If empty, hide the price
                if (item == null || item.itemSellPrice == 0)
                {
                    // Hiding tolerates a slot button that has no "Item Price" child.
                    Transform priceT = display.button.transform.Find("Item Price");

                    if (priceT != null)
                        priceT.gameObject.SetActive(false);
                }

                // Item exists and its sell value is not 0
                if (item != null && item.itemSellPrice != 0)
                {
                    // Show it
                    Transform priceTag = display.button.transform.Find("Item Price");
                    priceTag.gameObject.SetActive(true);

                    // Set it - Normal value
                    TextMeshProUGUI normalValue = priceTag.GetChild(0).GetComponent<TextMeshProUGUI>();
                    normalValue.text = item.itemSellPrice + "$";

                    // Set it - Modified value
                    TextMeshProUGUI modifiedValue = priceTag.GetChild(1).GetComponent<TextMeshProUGUI>();

                    // Without a sell-price modifier only the base price shows, and continue moves
                    // on to the next display.
                    bool hasModifier = item.type.sellPriceModifier != null;

                    if (hasModifier == false)
                    {
                        modifiedValue.gameObject.SetActive(false);
                        continue;
                    }

                    Variable itemVariable = item.type.sellPriceModifier;

                    modifiedValue.gameObject.SetActive(true);
                    float normalV = gameManager.GetVariableValue(itemVariable, true);
                    float normalVNG = gameManager.GetVariableValue(itemVariable, false);

                    // A multiplier of 1.5 shows as "x1.50". forceWhite makes an unchanged
                    // multiplier white instead of the standard colour.
                    modifiedValue.text = "x" + string.Format("{0:0.00}", normalV);
                    ColorTextCompareValue(modifiedValue, normalV, normalVNG, true);
                }
            }
        }

        public void RefreshMoneyValue()
        {
            // Money is shown with at most one decimal, for example 120 becomes "120$" and 99.5
            // becomes "99.5$".
            float moneyV = gameManager.GetVariableValue(gameManager.moneyVariable, false);
            moneyValueText.text = moneyV.ToString("0.#") + "$";

            // When a grid is open, its money post-it (first child, then "Money Post It", then
            // "Money Value") is updated too, so both copies match. ShowDecorationGrid calls this
            // right after switching grids.
            if (openGrid != null)
            {
                Transform moneyPost = openGrid.transform.GetChild(0).Find("Money Post It");
                Transform moneyValue = moneyPost.Find("Money Value");

                moneyValue.GetComponent<TextMeshProUGUI>().text = moneyV.ToString("0.#") + "$";
            }
        }

        /// <summary>
        /// Each tooltip follows the cursor only while it is active in the hierarchy.
        /// </summary>
        private void Update()
        {
            if (itemTooltip.gameObject.activeInHierarchy)
            {
                UpdateTooltipPosition(itemTooltip);
            }

            if (groupTooltip.gameObject.activeInHierarchy)
            {
                UpdateTooltipPosition(groupTooltip);
            }

            if (genericTooltip.gameObject.activeInHierarchy)
            {
                UpdateTooltipPosition(genericTooltip);
            }
        }

        private void UpdateTooltipPosition(RectTransform tooltip)
        {
            Vector2 cursorPos = cursor.cursorPixelPosition;

            // The pivot is chosen by screen half so the tooltip grows away from the nearest edges.
            // In the lower half, pivot y −0.05 puts the body just above the cursor; in the upper
            // half, pivot y 1 makes it hang below. On x, the left half grows right and the right
            // half grows left. Example: on a 1920×1080 screen, a cursor at (1500, 300) gets pivot
            // (1, −0.05), so the tooltip sits above and to the left.
            if (cursorPos.y <= Screen.height / 2)
                tooltip.pivot = new Vector2(tooltip.pivot.x, -0.05f);
            else
                tooltip.pivot = new Vector2(tooltip.pivot.x, 1f);
            if (cursorPos.x <= Screen.width / 2)
                tooltip.pivot = new Vector2(-0.05f, tooltip.pivot.y);
            else
                tooltip.pivot = new Vector2(1f, tooltip.pivot.y);

            tooltip.transform.position = cursorPos;
        }

        // Item Tooltip
        public void ShowItemTooltip(RectTransform referenceTransform, Item item)
        {
            if (item == null)
                return;

            // Item and event tooltips share one object, so each of them sets its own background
            // tint.
            itemTooltip.GetComponent<Image>().color = new Color(0.7f, 0.92f, 1f);

            itemName.key = item.nameKey;
            itemName.UpdateLocalization();

            itemDescription.key = item.descriptionKey;
            itemDescription.UpdateLocalization();

            itemModifiers.key = item.modifierKey;
            itemModifiers.UpdateLocalization();

            // Sell Price
            if (item.itemSellPrice != 0)
            {
                itemPriceTag.SetActive(true);

                if (item.type.sellPriceModifier != null)
                {
                    float sellPriceMultiplier = gameManager.GetVariableValue(item.type.sellPriceModifier, true);
                    itemSellPrice.posteriorContent = " " + item.itemSellPrice + "$ (x" + string.Format("{0:0.00}", sellPriceMultiplier) + ")";
                }
                else
                {
                    itemSellPrice.posteriorContent = " " + item.itemSellPrice;
                }

                itemSellPrice.UpdateLocalization();
            }
            else
                itemPriceTag.SetActive(false);

            // Required by Request
            Request requestThatRequiresItem = gameManager.requests.Find(x => x.itemsRequired.Contains(item));

            if (requestThatRequiresItem != null)
            {
                LocalizedText itemRequiredText = itemRequired.GetComponentInChildren<LocalizedText>();
                itemRequiredText.key = requestThatRequiresItem.requestReminder;
                itemRequiredText.UpdateLocalization();
                itemRequired.SetActive(true);
            }
            else
                itemRequired.SetActive(false);

            // Show
            itemTooltip.gameObject.SetActive(true);
        }

        public void ShowEventTooltip()
        {
            // The tooltip is not shown at all when no event is active.
            ManagementEvent newEvent = GameManager.Instance.ManagementPhase.activeManagementEvent;

            // Return if no event
            if (newEvent == null)
                return;

            itemTooltip.GetComponent<Image>().color = new Color(1f, 0.74f, 0.78f);

            itemName.key = newEvent.nameKey;
            itemName.UpdateLocalization();

            itemDescription.key = newEvent.descriptionKey;
            itemDescription.UpdateLocalization();

            itemModifiers.key = newEvent.modifierKey;
            itemModifiers.UpdateLocalization();

            // Events have no price or request, so these sections, left over from the last item
            // shown, are hidden.
            itemPriceTag.SetActive(false);
            itemRequired.SetActive(false);

            // Show
            itemTooltip.gameObject.SetActive(true);
        }

        public void HideItemTooltip()
        {
            // Also hides the generic tooltip, so any exit trigger wired here clears whichever of
            // the two is showing.
            genericTooltip.gameObject.SetActive(false);
            itemTooltip.gameObject.SetActive(false);
        }

        // Group Tooltip
        public void ShowGroupTooltip(RectTransform referenceTransform, Group group)
        {
            if (group == null)
                return;

            // Each modifier row (Interest, Payments, Tips) is shown only when the group defines
            // its variables and is hidden otherwise, so rows from the previously hovered group
            // don't linger.
            groupName.key = group.nameKey;
            groupName.UpdateLocalization();

            groupIcon.sprite = group.icon;

            groupDescription.key = group.descriptionKey;
            groupDescription.UpdateLocalization();

            // Interest
            if (group.interestVariable != null)
            {
                groupModifiers.Find("Interest").gameObject.SetActive(true);
                LocalizedText interestText = groupModifiers.Find("Interest").GetComponent<LocalizedText>();
                // The int cast truncates, so an interest of 33.9 shows as 33%.
                int normalV = (int)gameManager.GetVariableValue(group.interestVariable, true);
                int normalVNG = (int)gameManager.GetVariableValue(group.interestVariable, false);
                interestText.posteriorContent = ": " + normalV + "%";

                // For the group named "Uninterested" the arguments are swapped, so a rise shows
                // red and a fall green, the opposite of every other group.
                if (group.name == "Uninterested")
                    ColorTextCompareValue(interestText.GetComponent<TextMeshProUGUI>(), normalVNG, normalV, false);
                else
                    ColorTextCompareValue(interestText.GetComponent<TextMeshProUGUI>(), normalV, normalVNG, false);
            }
            else
                groupModifiers.Find("Interest").gameObject.SetActive(false);

            // Payments
            if (group.paymentModifier != null)
            {
                groupModifiers.Find("Payments").gameObject.SetActive(true);
                LocalizedText paymentText = groupModifiers.Find("Payments").GetComponent<LocalizedText>();
                float normalV = gameManager.GetVariableValue(group.paymentModifier, true);
                float normalVNG = gameManager.GetVariableValue(group.paymentModifier, false);

                paymentText.posteriorContent = ": x" + string.Format("{0:0.00}", normalV);
                ColorTextCompareValue(paymentText.GetComponent<TextMeshProUGUI>(), normalV, normalVNG, false);
            }
            else
                groupModifiers.Find("Payments").gameObject.SetActive(false);

            // Tips - With Modifiers
            if (group.tipBaseValue != null && group.tipModifier != null)
            {
                groupModifiers.Find("Tips").gameObject.SetActive(true);
                LocalizedText tipsText = groupModifiers.Find("Tips").GetComponent<LocalizedText>();
                float normalVBase = gameManager.GetVariableValue(group.tipBaseValue, true);
                float normalVNGBase = gameManager.GetVariableValue(group.tipBaseValue, false);

                float normalVMult = gameManager.GetVariableValue(group.tipModifier, true);
                float normalVNGMult = gameManager.GetVariableValue(group.tipModifier, false);

                // The tip value is base times multiplier, computed for both flag readings and
                // compared. Example: base 0.2 and multiplier 1.5 show "x0.30 (150%)".
                float finalValue = normalVBase * normalVMult;
                float finalValueNG = normalVNGBase * normalVNGMult;

                float tipPercent = normalVMult * 100;
                tipsText.posteriorContent = ": x" + string.Format("{0:0.00}", finalValue) + " (" + tipPercent + "%)";

                ColorTextCompareValue(tipsText.GetComponent<TextMeshProUGUI>(), finalValue, finalValueNG, false);
            }
            else
                groupModifiers.Find("Tips").gameObject.SetActive(false);

            // Show
            groupTooltip.gameObject.SetActive(true);
        }

        public void HideGroupTooltip()
        {
            groupTooltip.gameObject.SetActive(false);
        }

        /// <summary>
        /// Redraws one slot from equippedItems: the icon from child 1, the name from child 2 and
        /// the novelty stars from child 4, then refreshes the stats.
        /// </summary>
        public void DrawNewItem(ItemDisplay display)
        {
            // Get Item
            Item newItem = gameManager.equippedItems.Find(x => x.slot == display.slot).item;

            // Sprite
            Image spawnIconImage = display.button.transform.GetChild(1).GetComponent<Image>();

            // The icon is hidden both when the slot is empty and when its item has no icon.
            if (newItem != null && newItem.icon != null)
            {
                spawnIconImage.enabled = true;
                spawnIconImage.sprite = newItem.icon;
                spawnIconImage.SetNativeSize();
            }
            else
            {
                spawnIconImage.enabled = false;
                spawnIconImage.sprite = null;
            }

            // Name
            LocalizedText spawnItemNameText = display.button.transform.GetChild(2).GetComponent<LocalizedText>();

            if (newItem != null)
            {
                spawnItemNameText.key = newItem.nameKey;
                spawnItemNameText.UpdateLocalization();
            }
            else
            {
                // An empty slot gets an empty localization key.
                spawnItemNameText.key = string.Empty;
                spawnItemNameText.UpdateLocalization();
            }

            // Novelty
            if (display.slot.type.noveltyVariable != null)
            {
                RectTransform noveltyRect = display.button.transform.GetChild(4).GetComponent<RectTransform>();

                if (newItem != null)
                {
                    // An item counts as repeated when ManagementPhase's previousEquipped list also
                    // contains it.
                    bool isBeingRepeated = gameManager.ManagementPhase.previousEquipped.Contains(newItem);

                    Variable novelty = display.slot.type.noveltyVariable;
                    int currentNovelty = (int)GameManager.Instance.GetVariableValue(novelty, false);

                    noveltyRect.gameObject.SetActive(true);

                    // Star cases: a new item, or novelty still at its starting value, turns all
                    // stars on; novelty at 0 turns all to danger; otherwise the last (starting −
                    // current) children are switched off. Example: starting value 3, current 1 and
                    // three children give difference 2 and starAmount 2, so children 2 and 1 turn
                    // off and child 0 keeps its sprite.
                    if (isBeingRepeated == false || currentNovelty == novelty.startingValue)
                    {
                        foreach (Transform t in noveltyRect)
                            t.GetComponent<Image>().sprite = starOn;
                    }
                    else if (currentNovelty == 0)
                    {
                        foreach (Transform t in noveltyRect)
                            t.GetComponent<Image>().sprite = starDanger;
                    }
                    else
                    {
                        int difference = (int)novelty.startingValue - currentNovelty;
                        int starAmount = noveltyRect.childCount - 1;

                        for (int i = 0; i < difference; i++)
                        {
                            noveltyRect.GetChild(starAmount - i).GetComponent<Image>().sprite = starOff;
                        }
                    }
                }
                else
                    noveltyRect.gameObject.SetActive(false);
            }

            // Refresh Stats
            RefreshManagementCanvas();
        }

        /// <summary>
        /// Builds a hidden selection grid for one item type. The header text comes from the type's
        /// selection key, the buttons go under the header's second child, and an unequip entry
        /// comes first when canUnequip is set. The entries are registered in selectableItems.
        /// </summary>
        public GameObject CreateSelectionGrid(ItemType type)
        {
            List<Item> localItems = GlobalManager.Instance.reference.items.FindAll(x => x.type == type);

            // Instantiate and Setup
            List<SelectableItem> instanceSelectableItems = new List<SelectableItem>();
            GameObject instance = Instantiate(selectionPrefab, canvasTransform.transform);

            // Header
            GameObject header = instance.transform.GetChild(0).gameObject;
            LocalizedText headerText = header.transform.GetChild(0).GetComponent<LocalizedText>();
            headerText.key = type.selectionKey;
            headerText.UpdateLocalization();

            // Grid
            RectTransform rect = header.transform.GetChild(1).GetComponent<RectTransform>();

            // Setup for unequip button
            if (type.canUnequip)
            {
                GameObject unequipGrid = Instantiate(unequipButton, rect);

                SelectableItem newSelectableItem = unequipGrid.GetComponent<SelectableItem>();
                // The unequip entry is rendered with no item, the same null that SetItemSlot
                // treats as clearing the slot.
                newSelectableItem.RenderItemInfo(null);
                instanceSelectableItems.Add(newSelectableItem);
            }
            
            // Setup for each button in local group
            foreach (Item item in localItems)
            {
                GameObject newGrid = Instantiate(gridButton, rect);
                var selectableItem = newGrid.GetComponent<SelectableItem>();
                selectableItem.RenderItemInfo(item);
                instanceSelectableItems.Add(selectableItem);
            }

            // Click listner for the backdrop
            Button backgroundDrag = instance.GetComponent<Button>();
            // Clicking the grid's own backdrop closes it.
            backgroundDrag.onClick.AddListener(delegate { CloseActiveGrid(); });

            // Dictionary setup
            selectableItems.Add(type, instanceSelectableItems);
            instance.SetActive(false);

            return instance;
        }

        /// <summary>
        /// Opens the grid for a slot and places its post-it beside the button. Clicking the same
        /// slot again does nothing. Clicking another slot of the same type keeps the grid open
        /// without re-rendering it and only moves it.
        /// </summary>
        public void ShowDecorationGrid(ItemDisplay display, GameObject grid)
        {
            bool sameDisplayTarget = targetDisplay == display;

            if (sameDisplayTarget == false)
            {
                bool gridsMatchUp = openGrid == grid;

                if (gridsMatchUp == false)
                {
                    if (openGrid != null)
                    {
                        openGrid.SetActive(false);
                    }

                    openGrid = grid;

                    ItemType newType = display.slot.type;

                    // Refresh the buttons
                    foreach (SelectableItem item in selectableItems[newType])
                    {
                        item.RenderItemInfo(item.buttonItem);
                    }

                    RefreshMoneyValue();
                    openGrid.SetActive(true);
                }

                targetDisplay = display;

                // The post-it's pivot depends on the button's screen half: in the upper half,
                // pivot y 1 hangs it below the button; in the lower half, pivot y 0 raises it
                // above. It is then moved onto the button, and buttons in the left half shift it
                // 180 anchored units further left.
                if (targetDisplay.button.GetComponent<RectTransform>().position.y > Screen.height / 2)
                {
                    RectTransform postitR = openGrid.transform.GetChild(0).GetComponent<RectTransform>();
                    postitR.pivot = new Vector2(postitR.pivot.x, 1);
                }
                else
                {
                    RectTransform postitR = openGrid.transform.GetChild(0).GetComponent<RectTransform>();
                    postitR.pivot = new Vector2(postitR.pivot.x, 0);
                }

                openGrid.transform.GetChild(0).position = targetDisplay.button.transform.position;

                if (targetDisplay.button.GetComponent<RectTransform>().position.x < Screen.width / 2)
                {
                    RectTransform postitR = openGrid.transform.GetChild(0).GetComponent<RectTransform>();
                    Vector2 pos = postitR.anchoredPosition;
                    pos.x -= 180;
                    postitR.anchoredPosition = pos;
                }
            }
        }

        /// <summary>
        /// Slot hover shows a tooltip only for a filled slot.
        /// </summary>
        public void ShowItemEquipped(RectTransform rectTransform, ItemDisplay display)
        {
            Item item = gameManager.equippedItems.Find(x => x.slot == display.slot).item;

            if (item != null)
                ShowItemTooltip(rectTransform, item);
        }

        /// <summary>
        /// Writes an item into the slot of the open grid. A non-null item already equipped in
        /// another slot is ignored silently, so one item can't fill two slots; choosing the slot's
        /// own item again passes the check. Null clears the slot.
        /// </summary>
        public void SetItemSlot(Item item)
        {
            if (item != null)
            {
                if (gameManager.equippedItems.Find(x => x.item == item) != null)
                {
                    if (gameManager.equippedItems.Find(x => x.slot == targetDisplay.slot).item != item)
                    {
                        return;
                    }
                }
            }

            // After the write, the slot's FMOD one-shot plays if one is set, then the slot is
            // redrawn, the tooltip hidden and the grid closed.
            EquippedItem newItem = gameManager.equippedItems.Find(x => x.slot == targetDisplay.slot);
            newItem.item = item;

            if (newItem.slot.equipSoundEvent != null)
            {
                RuntimeManager.PlayOneShot(newItem.slot.equipSoundEvent);
            }

            DrawNewItem(targetDisplay);
            HideItemTooltip();
            CloseActiveGrid();
        }

        /// <summary>
        /// Clears a slot directly, without a grid. The display is found by matching its slot.
        /// </summary>
        public void ClearDecoration(ItemSlot slot)
        {
            ItemDisplay display = decorationDisplays.Find(x => x.slot == slot);

            gameManager.equippedItems.Find(x => x.slot == slot).item = null;
            DrawNewItem(display);
        }

        /// <summary>
        /// Resets the selection state. Called by the backdrop click and by SetItemSlot; it expects
        /// a grid to be open.
        /// </summary>
        public void CloseActiveGrid()
        {
            openGrid.SetActive(false);
            openGrid = null;
            targetDisplay = null;
        }

        public void OpenHelpDialog()
        {
            helpDialog.SetActive(true);
        }

        public void CloseHelpDialog()
        {
            // Only starts the fade-out animation; this method leaves the dialog active.
            helpDialog.GetComponent<Animator>().SetTrigger("Fade Out");
        }

        /// <summary>
        /// Swaps the money label to total earned. The value is cast to int, so 1234.7 shows as
        /// "1234$". ShowMoney swaps it back.
        /// </summary>
        public void ShowTotalEarned()
        {
            moneyText.key = "ui_moneyearned";
            moneyText.UpdateLocalization();

            int totalMoney = (int)GameManager.Instance.GetVariableValue(GameManager.Instance.totalMoneyEarned, false);
            moneyValueText.text = totalMoney + "$";
        }

        public void ShowMoney()
        {
            moneyText.key = "ui_money";
            moneyText.UpdateLocalization();

            RefreshMoneyValue();
        }

        public void ShowHelpTip(string titleKey, string infoKey)
        {
            helpTitle.key = titleKey;
            helpTitle.UpdateLocalization();

            helpInfo.key = infoKey;
            helpInfo.UpdateLocalization();
        }

        /// <summary>
        /// Restores the default help keys that ShowHelpTip replaced.
        /// </summary>
        public void HideHelpTip()
        {
            helpTitle.key = "ui_help_title";
            helpTitle.UpdateLocalization();

            helpInfo.key = "ui_help_info";
            helpInfo.UpdateLocalization();
        }

        public void HideManagementCanvas()
        {
            managementSet.SetActive(false);
        }

        // Helper
        private void ColorTextCompareValue(TextMeshProUGUI text, float comparingValue, float compareTo, bool forceWhite)
        {
            if (comparingValue == compareTo)
            {
                text.color = forceWhite ? Color.white : ColorReference.standard;
                return;
            }

            if (comparingValue > compareTo)
            {
                text.color = ColorReference.green;
                return;
            }

            if (comparingValue < compareTo)
            {
                text.color = ColorReference.red;
                return;
            }
        }
    }
}
