/*
 * Builds the Game scene's objects in code: a camera, a background with a clickable plant and a
 * window image, and three root objects for the game manager, the sequence manager and the
 * management phase. Each builder creates child objects through Make, keeps the ones a component
 * needs, and passes them to that component in one With call whose anonymous object names the
 * component's fields. Objects wrapped in Engine.Asset serve as the prefabs and shared images those
 * fields take, and the story and item data come from Content.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Helpers;
using MideLix.CosplayCafe.Management;
using MideLix.CosplayCafe.Sequences;
using MideLix.CosplayCafe.Singletons;
using MideLix.Localization;
using MideLix.Pools;

namespace MideLix.CosplayCafe.Start
{
    /// <summary>
    /// The scene "Game": the café, its managers and their canvases, as its scene file would hold them.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// Only the game manager gets something from here, the decorations node as its background;
        /// the other two builders read Content alone.
        /// </summary>
        public static void Build()
        {
            GameObject camera = Make.Node((Transform)null, "Main Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraController>();

            GameObject background = Make.Node((Transform)null, "Background");
            GameObject plant = Make.Image(background, "Plant", "plant").gameObject;
            plant.AddComponent<Animator>().Clip("Click", 0.5f, "PlayAnimationSound@0");
            plant.AddComponent<BackgroundInteractible>();
            // The plant's sound event goes to its AnimationSoundEvent; the Click clip above names
            // PlayAnimationSound in its event string.
            plant.AddComponent<AnimationSoundEvent>().With(new { soundEvent = "event:/SFX/Plant Rustle" });
            Make.Image(background, "Window", null).gameObject.AddComponent<RandomImage>().With(new
            {
                sprites = new[] { Content.Sprite("window_sunny"), Content.Sprite("window_rainy"), null }
            });
            GameObject decorations = Make.Node(background, "Decorations");

            GameManagerObject(decorations.transform);
            SequenceManagerObject();
            ManagementObject();
        }

        static void GameManagerObject(Transform decorations)
        {
            GameObject go = Make.Node((Transform)null, "Game Manager");
            // Both components exist before any button below, because Make.Button takes their
            // methods as handlers and creating a delegate from a null instance throws.
            GameManager gameManager = go.AddComponent<GameManager>();
            GameCanvas canvas = go.AddComponent<GameCanvas>();

            // equippedItems starts with one EquippedItem per slot, in the order coffee, snack,
            // decoration, each given only its slot; the flags and variables are the same Content
            // fields the sequences change and the good ending tests.
            gameManager.With(new
            {
                introFlag = Content.IntroFlag,
                endlessFlag = Content.EndlessFlag,
                moneyVariable = Content.Money,
                daysVariable = Content.Days,
                customersVariable = Content.Customers,
                customerFluctuationVariable = Content.CustomerFluctuation,
                totalMoneyEarned = Content.TotalMoneyEarned,
                totalMoneySpent = Content.TotalMoneySpent,
                totalRelationships = Content.TotalRelationships,
                background = decorations,
                purchaseSoundEvent = "event:/SFX/Purchase",
                equippedItems = new List<EquippedItem>
                {
                    new EquippedItem { slot = Content.CoffeeSlot },
                    new EquippedItem { slot = Content.SnackSlot },
                    new EquippedItem { slot = Content.DecorationSlot }
                }
            });

            GameObject explanation = Make.Node(go, "Fast Forward Explanation", false);
            Make.Label(explanation, "Fast Forward Info", "ui_fastforward_info");
            // HiddenBy gets the explanation as both of its first two arguments with an empty
            // string and 3, while the arrow below passes Fade Out and 0.25.
            Make.HiddenBy(explanation, explanation, "", 3f);

            GameObject arrow = Make.Image(go, "Fast Forward Arrow", "fast_forward", false).gameObject;
            Make.HiddenBy(arrow, arrow, "Fade Out", 0.25f);

            GameObject card = Make.Node(go, "Relationship Card", false);
            Make.Fader(card);
            Make.Image(card, "Card Image", "relationship_card");
            Make.Label(card, "Relationship Text", "ui_relationshipup");
            Make.Label(Make.Node(card, "Character"), "Name", "");
            Make.Button(card, "Next", canvas.HideRelationshipCard, "ui_next");
            GameObject stampsParent = Make.Node(card, "Stamps");
            var stamps = new List<GameObject>();
            // i runs from 1 to 5, so the names read Stamp 1 to Stamp 5 while their indices in
            // stampObjects run from 0 to 4.
            for (int i = 1; i <= 5; i++)
            {
                GameObject stamp = Make.Image(stampsParent, "Stamp " + i, "stamp", false).gameObject;
                stamp.AddComponent<Animator>().Clip("", 0.5f);
                stamps.Add(stamp);
            }

            GameObject dialog = Make.Node(go, "Dialog", false);
            Make.Fader(dialog);
            GameObject box = Make.Node(dialog, "Dialog Box");
            // Title and both texts start with empty keys; they are three labels, like the header,
            // body and body2 keys a ShowDialogEvent carries.
            Make.Label(box, "Dialog Title", "");
            Make.Label(box, "Dialog Text", "");
            Make.Image(box, "Divisor Line", "divisor");
            Make.Label(box, "Dialog Text 2", "");
            Make.Button(dialog, "OK", canvas.HideDialogAdvanceSequence, "ui_ok");

            GameObject cgDisplay = Make.Node(go, "CG Display", false);
            Make.Fader(cgDisplay);
            Make.Image(cgDisplay, "CG Image", null);
            Make.Button(cgDisplay, "CG Close", canvas.HideCGDisplay, "ui_close");

            GameObject endless = Make.Node(go, "Endless Dialog", false);
            Make.Fader(endless);
            Make.Label(endless, "Endless Title", "ui_endless_title");
            Make.Label(endless, "Endless Text", "ui_endless_info");
            // Yes calls the game manager directly, while No goes through the canvas.
            Make.Button(endless, "Yes", gameManager.SetGameToEndless, "ui_yes");
            Make.Button(endless, "No", canvas.NotConvertEndlessDialog, "ui_no");

            GameObject wrongSave = Make.Node(go, "Wrong Save Dialog", false);
            Make.Fader(wrongSave);
            Make.Label(wrongSave, "Wrong Save Text", "ui_wrongsave");
            Make.Button(wrongSave, "Back To Title", gameManager.BackToTitle, "ui_returntitle");

            GameObject transition = Make.Node(go, "Transition Canvas", false);
            LocalizedText currentPhase = Make.Label(transition, "Current Phase", "");
            LocalizedText currentDay = Make.Label(transition, "Current Day", "");
            LocalizedText nextPhase = Make.Label(transition, "Next Phase", "");
            LocalizedText nextDay = Make.Label(transition, "Next Day", "");
            // Its sortingOrder of 10 is above that of the Management Canvas, whose sortingOrder is
            // not set here, so the transition draws over it.
            transition.AddComponent<Canvas>().sortingOrder = 10;
            transition.AddComponent<Image>();
            transition.AddComponent<AnimationGameObjectToggle>().With(new { gameObject = transition });
            Animator transitionAnimator = transition.AddComponent<Animator>();
            // Each phase clip gets 4.25 and SetGameObjectUnActive; the toggle above is given the
            // transition object itself as its gameObject.
            foreach (string phase in new[] { "Intro", "Management", "Breakdown", "Customer" })
            {
                transitionAnimator.Clip(phase, 4.25f, "SetGameObjectUnActive");
            }

            // The four labels are made as current phase, current day, next phase, next day, but
            // are passed by field name, so the order they were made in does not decide the
            // mapping.
            canvas.With(new
            {
                fastForwardExplanation = explanation,
                fastForwardArrow = arrow,
                relationshipUp = card,
                stampObjects = stamps.ToArray(),
                stampSoundEvent = "event:/SFX/Stamp",
                genericDialog = dialog,
                dialogSound = "event:/UI/Dialog",
                CGDisplay = cgDisplay,
                endlessEndingDialog = endless,
                wrongSaveDialog = wrongSave,
                transitionCanvas = transition,
                currentPhaseText = currentPhase,
                nextPhaseText = nextPhase,
                currentDayText = currentDay,
                nextDayText = nextDay
            });
        }

        static void SequenceManagerObject()
        {
            GameObject go = Make.Node((Transform)null, "Sequence Manager");
            // These four are the fields BuildSequences assigns, read here as they stand, so it
            // must have run first for them to hold its assets.
            go.AddComponent<SequenceManager>().With(new
            {
                introEvent = Content.IntroEvent,
                uninterestedSequence = Content.UninterestedSequence,
                goodEnding = Content.GoodEnding,
                badEnding = Content.BadEnding
            });

            GameObject textBox = Make.Image(go, "Text Box", "text_box", false).gameObject;
            Make.Fader(textBox);
            TMPro.TextMeshProUGUI dialogue = Make.Text(textBox, "Dialogue");
            // The two name boxes differ only by name, matching the Left and Right NameBoxPosition
            // that Content's Actor gives Caffie and the other characters.
            GameObject left = Make.Image(textBox, "Left Name Box", null, false).gameObject;
            Make.Label(left, "Name", "");
            GameObject right = Make.Image(textBox, "Right Name Box", null, false).gameObject;
            Make.Label(right, "Name", "");
            GameObject indicator = Make.Image(textBox, "Next Indicator", "next_indicator", false).gameObject;

            // A member written alone, like textBox, takes the variable's name as its property
            // name, the same as textBox = textBox.
            Make.Node(go, "Text Processor").AddComponent<TextProcessor>().With(new
            {
                textBox,
                textDisplay = dialogue,
                leftNameBox = left,
                rightNameBox = right,
                textIndicator = indicator,
                clickSoundEvent = "event:/UI/Text Click"
            });
        }

        static void ManagementObject()
        {
            GameObject go = Make.Node((Transform)null, "Management Phase");
            // ManagementPhase, ManagementCanvas and BreakdownCanvas share this one root object;
            // ManagementCanvasObjects later finds the phase there with GetComponent.
            ManagementPhase phase = go.AddComponent<ManagementPhase>();
            ManagementCanvas canvas = go.AddComponent<ManagementCanvas>();
            BreakdownCanvas breakdown = go.AddComponent<BreakdownCanvas>();

            // The table sits in a PoolStandalone child so the phase can hold it as a component; it
            // is the PoolTable type that Pool.Fetch draws from by weight.
            PoolStandalone events = Make.Node(go, "Management Events").AddComponent<PoolStandalone>();
            events.poolTable = Content.ManagementEvents;
            phase.With(new
            {
                uninterestedModifier = Content.UninterestedModifier,
                managementEventsTable = events,
                managementMusicEvent = "event:/Music/Management"
            });

            // Both helpers receive the components created above rather than adding their own.
            ManagementCanvasObjects(go, canvas);
            BreakdownObjects(go, phase, breakdown);
        }

        /// <summary>
        /// Builds the canvas and its management set, then hands everything to the canvas at the
        /// end; the prefabs it needs (selection grid, item and unequip buttons, novelty star,
        /// wedge, market icon) are made while that last With call's arguments are evaluated.
        /// </summary>
        static void ManagementCanvasObjects(GameObject go, ManagementCanvas canvas)
        {
            GameObject canvasObject = Make.Node(go, "Management Canvas");
            Canvas managementCanvas = canvasObject.AddComponent<Canvas>();
            GameObject set = Make.Node(canvasObject, "Management Set", false);

            GameObject caffie = Make.Image(set, "Caffie", "caffie").gameObject;
            Animator mouth = Make.Node(caffie, "Mouth").AddComponent<Animator>();
            // The mouth animator lives on a Mouth child of Caffie and reaches AnimationBinder
            // through its mouthAnimator field.
            caffie.AddComponent<AnimationBinder>().mouthAnimator = mouth;

            LocalizedText day = Make.Label(set, "Day", "ui_day");
            GameObject money = Make.Node(set, "Money");
            LocalizedText moneyLabel = Make.Label(money, "Money Label", "ui_money");
            TMPro.TextMeshProUGUI moneyValue = Make.Text(money, "Money Value");
            // Pointer enter on the money node calls ShowTotalEarned and pointer exit calls
            // ShowMoney.
            Make.On(money, EventTriggerType.PointerEnter, canvas.ShowTotalEarned);
            Make.On(money, EventTriggerType.PointerExit, canvas.ShowMoney);
            Make.Label(set, "Customers Label", "ui_customers");
            TMPro.TextMeshProUGUI customers = Make.Text(set, "Customers");
            Make.Label(set, "Spread Label", "ui_customerspread");
            TMPro.TextMeshProUGUI spread = Make.Text(set, "Customer Spread");

            GameObject eventBox = Make.Node(set, "Event Box");
            // The event box gets an EventTrigger but, unlike the money node, no Make.On calls
            // here.
            eventBox.AddComponent<EventTrigger>();
            LocalizedText eventText = Make.Label(eventBox, "Event Name", "managementevent_none");

            GameObject market = Make.Node(set, "Market");
            Make.Label(market, "Market Label", "ui_market");

            var displays = new List<ItemDisplay>();
            GameObject slots = Make.Node(set, "Slots");
            // Slots go from y 200 down in steps of 200, so coffee gets 200, snack 0 and decoration
            // -200; SlotButton places them at 1400 with y 740, 540 and 340.
            float y = 200;
            foreach (ItemSlot slot in new[] { Content.CoffeeSlot, Content.SnackSlot, Content.DecorationSlot })
            {
                // Displays follow the same coffee, snack, decoration order as the game manager's
                // equippedItems.
                displays.Add(new ItemDisplay { slot = slot, button = SlotButton(slots, slot, canvas, y) });
                y -= 200;
            }

            GameObject helpPanel = Make.Node(set, "Help Panel");
            LocalizedText helpTitle = Make.Label(helpPanel, "Help Title", "ui_help_title");
            LocalizedText helpInfo = Make.Label(helpPanel, "Help Info", "ui_help_info");
            // Each zone holds only its title and info keys; the Help Panel's two labels are the
            // ones handed to the canvas as helpTitle and helpInfo.
            HelpZone(set, "Money Zone", "ui_help_money_title", "ui_help_money_info");
            HelpZone(set, "Market Zone", "ui_help_market_title", "ui_help_market_info");
            HelpZone(set, "Slots Zone", "ui_help_slots_title", "ui_help_slots_info");
            Make.Button(set, "Help", canvas.OpenHelpDialog, "ui_help");
            GameObject helpDialog = Make.Node(set, "Help Dialog", false);
            Make.Fader(helpDialog);
            Make.Label(helpDialog, "Help Dialog Title", "ui_helpdialog_title");
            Make.Label(helpDialog, "Help Dialog Text", "ui_helpdialog_info");
            Make.Button(helpDialog, "Close Help", canvas.CloseHelpDialog, "ui_close");

            // GetComponent finds the ManagementPhase that ManagementObject added to go before
            // calling this method.
            Make.Button(set, "Start Day", go.GetComponent<ManagementPhase>().StartDay, "ui_startday");

            // The explicit cast throws unless the object's transform is a RectTransform; the same
            // holds for the two tooltips below.
            RectTransform itemTooltip = (RectTransform)Make.Image(canvasObject, "Item Tooltip", "tooltip", false).transform;
            Make.Label(itemTooltip.gameObject, "Item Name", "");
            Make.Label(itemTooltip.gameObject, "Item Description", "");
            Make.Label(Make.Node(itemTooltip.gameObject, "Item Required"), "Required Text", "");
            Make.Label(Make.Node(itemTooltip.gameObject, "Item Price Tag"), "Sell Price", "ui_sellprice");
            Make.Label(itemTooltip.gameObject, "Item Modifiers", "");

            RectTransform groupTooltip = (RectTransform)Make.Node(canvasObject, "Group Tooltip", false).transform;
            Make.Label(groupTooltip.gameObject, "Group Name", "");
            Make.Image(groupTooltip.gameObject, "Group Icon", null);
            Make.Label(groupTooltip.gameObject, "Group Description", "");
            GameObject modifiers = Make.Node(groupTooltip.gameObject, "Group Modifiers");
            Make.Label(modifiers, "Interest", "ui_interest");
            Make.Label(modifiers, "Payments", "ui_payments");
            Make.Label(modifiers, "Tips", "ui_tips");

            RectTransform genericTooltip = (RectTransform)Make.Node(canvasObject, "Generic Tooltip", false).transform;
            Make.Label(genericTooltip.gameObject, "Generic Text", "");

            // itemTooltip fills both itemTooltip and itemTooltipGrid, so the two fields point at
            // one tooltip; noveltyStar and wedgePrefab are parentless images wrapped by
            // Engine.Asset on the spot.
            canvas.With(new
            {
                managementSet = set,
                canvasTransform = managementCanvas,
                caffieGameObject = caffie,
                decorationDisplays = displays,
                moneyText = moneyLabel,
                moneyValueText = moneyValue,
                dayValueText = day,
                customersText = customers,
                customerSpreadText = spread,
                eventBox,
                eventText,
                selectionPrefab = SelectionGrid(),
                gridButton = ItemButton(),
                unequipButton = UnequipButton(),
                genericTooltip,
                itemTooltip,
                itemTooltipGrid = itemTooltip,
                noveltyStar = Engine.Asset(Make.Image((GameObject)null, "Novelty Star", "star_on").gameObject),
                starOn = Content.Sprite("star_on"),
                starOff = Content.Sprite("star_off"),
                starDanger = Content.Sprite("star_danger"),
                helpDialog,
                helpTitle,
                helpInfo,
                possibilityGraph = market.transform,
                wedgePrefab = Engine.Asset(Make.Image((GameObject)null, "Wedge", null).gameObject).GetComponent<Image>(),
                iconPrefab = MarketIcon(),
                groupTooltip
            });
        }

        /// <summary>A slot: 0 frame, 1 item icon, 2 item name, 3 "Item Price" (normal, modified), 4 "Novelty", 5 its clear button.</summary>
        static Button SlotButton(GameObject parent, ItemSlot slot, ManagementCanvas canvas, float y)
        {
            // The button is named after the slot and given a null handler, so no click action is
            // wired here.
            Button button = Make.Button(parent, slot.name, null);
            button.gameObject.AddComponent<EventTrigger>();
            Make.At(button.gameObject, 1400, 540 + y);
            Make.Image(button.gameObject, "Slot Frame", "slot_frame");
            Make.Image(button.gameObject, "Item Icon", null);
            Make.Label(button.gameObject, "Item Name", "");
            GameObject price = Make.Node(button.gameObject, "Item Price", false);
            Make.Text(price, "Normal Price");
            Make.Text(price, "Modified Price");
            Make.Node(button.gameObject, "Novelty");
            // Only slot types whose canUnequip is true get the Clear button as child 5; the others
            // stop at Novelty.
            if (slot.type.canUnequip)
            {
                // The lambda captures this call's slot parameter, so each Clear button clears its
                // own slot.
                Make.Button(button.gameObject, "Clear", () => canvas.ClearDecoration(slot), "ui_clear");
            }
            return button;
        }

        static void HelpZone(GameObject parent, string name, string titleKey, string infoKey)
        {
            // Uses the parameter names titleKey and infoKey as the anonymous object's property
            // names.
            Make.Node(parent, name).AddComponent<HelpOverlayZone>().With(new { titleKey, infoKey });
        }

        /// <summary>The selection grid: child 0 its post-it (0 header, 1 grid, 2 money post-it); the backdrop closes it.</summary>
        static GameObject SelectionGrid()
        {
            // The root is wrapped in Engine.Asset before its components and children are added.
            GameObject grid = Engine.Asset(Make.Node((Transform)null, "Selection Grid"));
            grid.AddComponent<Image>();
            grid.AddComponent<Button>();
            GameObject postIt = Make.Node(grid, "Post It");
            Make.Label(postIt, "Header", "");
            Make.Node(postIt, "Grid");
            GameObject moneyPostIt = Make.Node(postIt, "Money Post It");
            Make.Text(moneyPostIt, "Money Value");
            return grid;
        }

        static GameObject ItemButton()
        {
            // Children in order Image, Price holding Price Text, Equipped and Required; Image is
            // child 0 here as in UnequipButton.
            GameObject button = Engine.Asset(Make.Node((Transform)null, "Item Button"));
            button.AddComponent<SelectableItem>();
            button.AddComponent<HoverClickSounds>().With(new { hoverSoundEvent = "event:/UI/Hover", clickSoundEvent = "event:/UI/Click" });
            Make.Image(button, "Image", null);
            Make.Text(Make.Node(button, "Price", false), "Price Text");
            Make.Image(button, "Equipped", "equipped", false);
            Make.Image(button, "Required", "required", false);
            return button;
        }

        static GameObject UnequipButton()
        {
            GameObject button = Engine.Asset(Make.Node((Transform)null, "Unequip Button"));
            // Shares SelectableItem with the item button but has no HoverClickSounds.
            button.AddComponent<SelectableItem>();
            Make.Image(button, "Image", "unequip");
            Make.Label(button, "Unequip Label", "ui_unequip");
            return button;
        }

        static Image MarketIcon()
        {
            Image icon = Engine.Asset(Make.Image((GameObject)null, "Market Icon", null).gameObject).GetComponent<Image>();
            // The EventTrigger is added after the icon is wrapped in Engine.Asset, with no
            // entries.
            icon.gameObject.AddComponent<EventTrigger>();
            return icon;
        }

        static void BreakdownObjects(GameObject go, ManagementPhase phase, BreakdownCanvas breakdown)
        {
            GameObject canvas = Make.Node(go, "Breakdown Canvas", false);
            LocalizedText salesDay = Make.Label(canvas, "Sales Day", "ui_salesday");
            GameObject rows = Make.Node(canvas, "Rows");
            Make.Node(rows, "Rows Header").AddComponent<TMPro.TextMeshProUGUI>();
            // The total row uses the same Row layout as rowPrefab, with its group label keyed
            // ui_total instead of a group name.
            BreakdownRow totalRow = Row(rows, "Total Row");
            totalRow.cosplayGroup.key = "ui_total";
            GameObject total = Make.Node(canvas, "Total", false);
            LocalizedText totalMoney = Make.Label(total, "Total Money", "ui_money");
            // The lambda calls FinishBreakdownPhase on the phase before BreakdownPhaseFinished on
            // the canvas, keeping that order on each click.
            Make.Button(total, "Continue", () =>
            {
                phase.FinishBreakdownPhase();
                breakdown.BreakdownPhaseFinished();
            }, "ui_continue");
            // The toggle targets the Total node, not the canvas: Reveal Total names
            // SetGameObjectActive and the other two clips SetGameObjectUnActive.
            canvas.AddComponent<AnimationGameObjectToggle>().With(new { gameObject = total });
            canvas.AddComponent<Animator>().Clip("", 0f, "SetGameObjectUnActive").Clip("Fade In", 0.1f, "SetGameObjectUnActive").Clip("Reveal Total", 0.5f, "SetGameObjectActive");

            GameObject spriteCamera = Make.Node(go, "Sprite Camera", false);
            GameObject stage = Make.Node(spriteCamera, "Stage");
            stage.AddComponent<Animator>().Clip("Fall In", 1f);
            GameObject caffie = Make.Image(stage, "Caffie Sprite", "caffie_breakdown").gameObject;
            caffie.AddComponent<Animator>().Clip("Shrugging", 1f).Clip("Celebrating", 1f).Clip("Reset", 0f);

            // Row with a null parent builds a parentless row, which Engine.Asset turns into
            // rowPrefab.
            GameObject rowPrefab = Engine.Asset(Row(null, "Row").gameObject);

            // spreadRowsTransform is the Rows node, which already holds Rows Header and Total Row
            // when handed over.
            breakdown.With(new
            {
                breakdownCanvas = canvas,
                spriteCamera,
                salesDayText = salesDay,
                spreadRowsTransform = rows.transform,
                totalRow,
                totalMoney,
                rowPrefab,
                fastForwardSoundEvent = "event:/SFX/Fast Forward"
            });
        }

        /// <summary>A breakdown row: its values show when its "Fade In" clip ends and hide with "Fade Out", or when it is shown anew.</summary>
        static BreakdownRow Row(GameObject parent, string name)
        {
            GameObject row = Make.Node(parent, name);
            // All values live under this child, so toggling it hides the row's numbers while the
            // row object itself stays.
            GameObject values = Make.Node(row, "Values", false);
            row.AddComponent<AnimationGameObjectToggle>().With(new { gameObject = values });
            row.AddComponent<Animator>().Clip("", 0f, "SetGameObjectUnActive").Clip("Fade In", 0.25f, "SetGameObjectActive").Clip("Fade Out", 0.25f, "SetGameObjectUnActive");
            BreakdownRow breakdownRow = row.AddComponent<BreakdownRow>();
            // cosplayGroup is the only LocalizedText; the ten others are plain texts, paired last
            // and today for customers, coffee, snack, tips and profit.
            breakdownRow.cosplayGroup = Make.Label(values, "Group", "");
            breakdownRow.customersLast = Make.Text(values, "Customers Last");
            breakdownRow.customersToday = Make.Text(values, "Customers Today");
            breakdownRow.coffeeSalesLast = Make.Text(values, "Coffee Last");
            breakdownRow.coffeeSalesToday = Make.Text(values, "Coffee Today");
            breakdownRow.snackSalesLast = Make.Text(values, "Snack Last");
            breakdownRow.snackSalesToday = Make.Text(values, "Snack Today");
            breakdownRow.tipsLast = Make.Text(values, "Tips Last");
            breakdownRow.tipsToday = Make.Text(values, "Tips Today");
            breakdownRow.totalProfitLast = Make.Text(values, "Profit Last");
            breakdownRow.totalProfitToday = Make.Text(values, "Profit Today");
            return breakdownRow;
        }
    }
}
