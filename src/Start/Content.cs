/*
 * Builds every game asset in code, then lists them on one Reference asset: variables, flags,
 * groups, items and slots, management events, unlockables, characters and a request. Build must
 * run before any public field is read, and it calls BuildSequences only after everything the
 * sequences name exists. Small factories create each ScriptableObject under its display name and
 * derive its localization keys from a short id. Prefabs are built from GameObjects whose
 * placeholder sprites are shared by name through a cache that each Build resets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Menus;
using MideLix.CosplayCafe.Sequences;
using MideLix.Pools;

namespace MideLix.CosplayCafe.Start
{
    /// <summary>
    /// The game's ScriptableObjects and the prefabs that they name, as Unity's asset files would hold them.
    /// Keys follow the asset's id: "item_matcha_name", "group_gamers_description", ...
    /// </summary>
    public static partial class Content
    {
        /// <summary>
        /// All public fields stay null until Build assigns them.
        /// </summary>
        public static Reference Reference;
        public static Variable Money, Days, Customers, CustomerFluctuation, TotalMoneyEarned, TotalMoneySpent, TotalRelationships;
        public static Flag IntroFlag, EndlessFlag;
        public static ItemSlot CoffeeSlot, SnackSlot, DecorationSlot;
        public static PoolTable ManagementEvents;
        public static VariableModifier UninterestedModifier;
        public static StoryEvent IntroEvent, GoodEnding, BadEnding;
        public static Sequence UninterestedSequence;
        public static Character Caffie;

        /// <summary>
        /// Placeholder sprites by name, so one name always maps to one Sprite object within a
        /// Build.
        /// </summary>
        static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        // What the sequences name
        static Group gamers, anime, uninterested;
        static Character kai, mina;
        /// <summary>
        /// Filled by NewCharacter and keyed by the character asset. Mina's cosplay prefab is kept
        /// apart in minaCosplayPrefab.
        /// </summary>
        static Dictionary<Character, GameObject> characterPrefabs;
        static GameObject minaCosplayPrefab;
        static CG kaiCG;
        static Profile kaiMainProfile, kaiProfile1, minaMainProfile;
        static Term speedrun, cosplay, kawaii;
        static Request kaiPosterRequest;

        /// <summary>The placeholder sprite of that name, the same one for each use.</summary>
        public static Sprite Sprite(string name)
        {
            // Example: two calls with "group_gamers_icon" return the same object; only the first
            // creates it.
            if (!sprites.TryGetValue(name, out Sprite sprite))
            {
                sprite = UnityEngine.Sprite.Create(name);
                sprites[name] = sprite;
            }
            return sprite;
        }

        /// <summary>Builds every asset anew (the game may be started several times in one process).</summary>
        public static void Build()
        {
            // Reset first because almost every factory below calls Sprite. Without the reset, a
            // second Build would reuse the sprites from the previous run.
            sprites = new Dictionary<string, Sprite>();

            // Game variables and flags
            Money = Var("Money", "var_money", 100);
            Days = Var("Days", "var_days", 0);
            // Customers and CustomerFluctuation pass true, so they also get temporary values,
            // which modifiers with temporaryImpact change. Money starts at 100 with no temporary
            // value.
            Customers = Var("Customers", "var_customers", 8, true);
            CustomerFluctuation = Var("Customer Fluctuation", "var_customerfluctuation", 2, true);
            TotalMoneyEarned = Var("Total Money Earned", "var_totalmoneyearned", 0);
            TotalMoneySpent = Var("Total Money Spent", "var_totalmoneyspent", 0);
            TotalRelationships = Var("Total Relationships", "var_totalrelationships", 0);
            IntroFlag = NewFlag("Intro Flag", "flag_intro");
            EndlessFlag = NewFlag("Endless Flag", "flag_isendless");

            // Groups: the Uninterested one last, without characters
            gamers = NewGroup("Gamers", "gamers", 40, 1, 0.2f, "event:/Music/Gamers", Cosplayer("Gamer Cosplayer", "cosplayer_gamer"));
            // The arguments are interest 40, payment modifier 1, tip base 0.2, a music event and
            // one cosplayer prefab. The id "anime" yields keys such as group_anime and
            // group_anime_description.
            anime = NewGroup("Anime Fans", "anime", 40, 1, 0.2f, "event:/Music/Anime", Cosplayer("Anime Cosplayer", "cosplayer_anime"));
            // No music and no cosplayers. Its interest starts at 20, and its payment modifier and
            // tip base start at 0.
            uninterested = NewGroup("Uninterested", "uninterested", 20, 0, 0, "");
            // When applied, this adds 10 to the temporary value of the Uninterested interest,
            // since temporaryImpact is true.
            UninterestedModifier = Mod(uninterested.interestVariable, 10, true);

            // Item types, items and slots
            ItemType coffee = NewItemType("Coffee", "coffee", false, Var("Coffee Sell Price", "var_coffee_sellprice", 1, true), null);
            // The third argument is canUnequip, and coffee alone passes false. Passing a sell
            // price variable is what makes itemHasImpact true.
            ItemType snack = NewItemType("Snack", "snack", true, Var("Snack Sell Price", "var_snack_sellprice", 1, true), null);
            // Decoration has a novelty variable, starting at 3, but no sell price variable, so its
            // itemHasImpact is false.
            ItemType decoration = NewItemType("Decoration", "decoration", true, null, Var("Decoration Novelty", "var_decoration_novelty", 3));

            // NewItem takes the unlock price and then the sell price: House Blend costs 0 to
            // unlock and sells at 4.
            Item houseBlend = NewItem("House Blend", "houseblend", coffee, null, 0, 4);
            // Matcha is tied to the anime group; applying its modifier raises the temporary anime
            // interest by 10.
            Item matcha = NewItem("Matcha Latte", "matcha", coffee, anime, 60, 7, Mod(anime.interestVariable, 10, true));
            // A coffee that sells nothing: the coffee slot is never empty, and a café that sells nothing ends badly
            Item tapWater = NewItem("Tap Water", "tapwater", coffee, null, 0, 0);
            Item cookies = NewItem("Cookies", "cookies", snack, null, 0, 2);
            Item onigiri = NewItem("Onigiri", "onigiri", snack, null, 40, 4, Mod(gamers.interestVariable, 5, true), Mod(anime.interestVariable, 5, true));
            // NewItem has no parameter for randomVariablesToPick, so Onigiri's value is set here.
            // It has two modifiers to pick among.
            onigiri.randomVariablesToPick = 1;
            // Besides gamers interest, the poster raises the snack sell price variable by 1, on
            // its temporary value.
            Item retroPoster = NewItem("Retro Poster", "retroposter", decoration, gamers, 50, 0, Mod(gamers.interestVariable, 15, true),
                Mod(snack.sellPriceModifier, 1, true));
            // Only decorations get an instance prefab; the other items leave it unset.
            retroPoster.instance = Decoration("Retro Poster", "deco_retroposter");
            // The Customers bonus of 2 carries a condition. Days has no temporary counterpart, so
            // the condition compares the main value: on day 2 ApplyModifier returns false, and
            // from day 3 it adds 2.
            Item animeFigure = NewItem("Anime Figure", "animefigure", decoration, anime, 80, 0, Mod(anime.interestVariable, 15, true),
                Mod(Customers, 2, true, When(Days, ConditionType.GreaterOrEqual, 3)));
            animeFigure.instance = Decoration("Anime Figure", "deco_animefigure");

            // Only the coffee slot requires an equipped item, and it defaults to House Blend. The
            // decoration slot starts with no item.
            CoffeeSlot = NewSlot("Coffee Slot", "slot_coffee", coffee, houseBlend, true);
            SnackSlot = NewSlot("Snack Slot", "slot_snack", snack, cookies, false);
            DecorationSlot = NewSlot("Decoration Slot", "slot_decoration", decoration, null, false);

            // Management events and their pool
            ManagementEvent rainyDay = NewManagementEvent("Rainy Day", "rainyday");
            // dayBeginModifiers change main values, here taking 10 from Money. The
            // managementModifiers use temporary values instead.
            rainyDay.dayBeginModifiers = new[] { Mod(Money, -10, false) };
            rainyDay.managementModifiers = new[] { Mod(Customers, -3, true) };
            ManagementEvent convention = NewManagementEvent("Convention", "convention");
            // Convention is gated on Days reaching 3, the same threshold as the Anime Figure
            // bonus.
            convention.conditions = new[] { When(Days, ConditionType.GreaterOrEqual, 3) };
            convention.managementModifiers = new[] { Mod(anime.interestVariable, 20, true), Mod(Customers, 3, true) };
            ManagementEvents = new PoolTable();
            ManagementEvents.AddVariable(new PoolVariable(rainyDay, 1));
            ManagementEvents.AddVariable(new PoolVariable(convention, 1));
            // All three entries weigh 1, so Pool.Fetch draws each with a one-in-three chance.
            // Drawing the null entry yields default, meaning no event that day.
            ManagementEvents.AddVariable(new PoolVariable(null, 1));

            // Unlockables
            kaiCG = Asset<CG>("Kai CG");
            kaiCG.CGKey = "cg_kai";
            kaiCG.CGImage = Sprite("cg_kai");
            // There is no CG factory, so the keys are set by hand. The button set uses
            // cg_kai_button_active when active and cg_kai_button otherwise.
            kaiCG.cgButtonSet = Buttons("cg_kai_button");
            kaiMainProfile = NewProfile("Kai Main Profile", "profile_kai_main");
            kaiProfile1 = NewProfile("Kai Profile 1", "profile_kai_1");
            minaMainProfile = NewProfile("Mina Main Profile", "profile_mina_main");
            // A term keyed term_speedrun gets term_speedrun_info as its info key and gamers as its
            // category.
            speedrun = NewTerm("Speedrun", "term_speedrun", gamers);
            cosplay = NewTerm("Cosplay", "term_cosplay", anime);
            kawaii = NewTerm("Kawaii", "term_kawaii", anime);

            // Characters (their sequences are set by BuildSequences)
            characterPrefabs = new Dictionary<Character, GameObject>();
            // Caffie has no group and no relationship variable. NewCharacter also records a prefab
            // for each character it creates, Caffie included.
            Caffie = NewCharacter("Caffie", "caffie", null, null);
            // Kai's relationship variable starts at 1 and has no temporary counterpart.
            kai = NewCharacter("Kai", "kai", gamers, Var("Kai Relationship", "var_kai_relationship", 1));
            kai.mainProfile = kaiMainProfile;
            kai.profiles = new List<Profile> { kaiProfile1 };
            kai.CG = kaiCG;
            mina = NewCharacter("Mina", "mina", anime, Var("Mina Relationship", "var_mina_relationship", 1));
            mina.mainProfile = minaMainProfile;
            // An extra prefab for Mina in another pose, using the sprites mina_cosplay_body,
            // mina_cosplay_eyes and mina_cosplay_mouth.
            minaCosplayPrefab = CharacterPrefab("Mina", "mina_cosplay");

            kaiPosterRequest = Asset<Request>("Kai Poster Request");
            kaiPosterRequest.key = "request_kai_poster";
            kaiPosterRequest.character = kai;
            kaiPosterRequest.itemsRequired = new List<Item> { retroPoster };
            kaiPosterRequest.requestReminder = "request_kai_poster_reminder";

            // Placed after every group, character, unlockable and request it may name exists, and
            // before the Reference is filled.
            BuildSequences();

            Reference = Asset<Reference>("Game Reference");
            Reference.groups = new List<Group> { gamers, anime, uninterested };
            // Caffie is not listed among the characters.
            Reference.characters = new List<Character> { kai, mina };
            // Tap Water is listed last, after the items that were built after it.
            Reference.items = new List<Item> { houseBlend, matcha, cookies, onigiri, retroPoster, animeFigure, tapWater };
            Reference.itemTypes = new List<ItemType> { coffee, snack, decoration };
            Reference.managementEvents = new List<ManagementEvent> { rainyDay, convention };
            Reference.CG = new List<CG> { kaiCG };
            Reference.terms = new List<Term> { speedrun, cosplay, kawaii };
            Reference.requests = new List<Request> { kaiPosterRequest };
        }

        // - Assets

        static T Asset<T>(string name) where T : ScriptableObject
        {
            // Each asset exists only in memory, under the given name.
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        static Variable Var(string name, string key, float startingValue, bool temporaryCounterpart = false)
        {
            Variable variable = Asset<Variable>(name);
            variable.key = key;
            variable.startingValue = startingValue;
            variable.temporaryCounterpart = temporaryCounterpart;
            return variable;
        }

        static VariableModifier Mod(Variable variable, float value, bool temporaryImpact, params Condition[] conditions)
        {
            // Because conditions is params, omitting them gives an empty array rather than null,
            // which ApplyModifier loops over.
            return new VariableModifier { variable = variable, value = value, temporaryImpact = temporaryImpact, conditions = conditions };
        }

        static Condition When(Variable variable, ConditionType comparison, float value)
        {
            return new Condition { variable = variable, comparison = comparison, value = value };
        }

        static Flag NewFlag(string name, string key)
        {
            Flag flag = Asset<Flag>(name);
            flag.flagKey = key;
            return flag;
        }

        static ButtonSet Buttons(string sprite)
        {
            // Example: Buttons("profile_kai") sets active to profile_kai_active and unactive to
            // profile_kai.
            return new ButtonSet { active = Sprite(sprite + "_active"), unactive = Sprite(sprite) };
        }

        /// <summary>A group with its five starting variables: relationship, interest, payment, tip base, tip modifier.</summary>
        static Group NewGroup(string name, string id, float interest, float payment, float tipBase, string music, params GameObject[] cosplayers)
        {
            Group group = Asset<Group>(name);
            // Example: the id "gamers" gives group_gamers, group_gamers_description, and the
            // sprites group_gamers_icon and group_gamers_circle.
            group.nameKey = "group_" + id;
            group.descriptionKey = "group_" + id + "_description";
            group.icon = Sprite("group_" + id + "_icon");
            group.circle = Sprite("group_" + id + "_circle");
            group.groupMusicEvent = music;
            // Only the relationship variable has no temporary counterpart, and it starts at 0. The
            // tip modifier starts at 1 for every group.
            group.relationshipVariable = Var(name + " Relationship", "var_" + id + "_relationship", 0);
            group.interestVariable = Var(name + " Interest", "var_" + id + "_interest", interest, true);
            group.paymentModifier = Var(name + " Payment Modifier", "var_" + id + "_paymentmodifier", payment, true);
            group.tipBaseValue = Var(name + " Tip Base", "var_" + id + "_tipbase", tipBase, true);
            group.tipModifier = Var(name + " Tip Modifier", "var_" + id + "_tipmodifier", 1, true);
            group.startingVariables = new[] { group.relationshipVariable, group.interestVariable, group.paymentModifier, group.tipBaseValue, group.tipModifier };
            group.spriteCosplayers = cosplayers;
            return group;
        }

        static ItemType NewItemType(string name, string id, bool canUnequip, Variable sellPriceModifier, Variable noveltyVariable)
        {
            ItemType type = Asset<ItemType>(name);
            type.itemKey = "itemtype_" + id;
            type.selectionKey = "itemtype_" + id + "_selection";
            type.canUnequip = canUnequip;
            // itemHasImpact depends only on whether a sell price variable was given.
            type.itemHasImpact = sellPriceModifier != null;
            type.sellPriceModifier = sellPriceModifier;
            type.noveltyVariable = noveltyVariable;
            return type;
        }

        static Item NewItem(string name, string id, ItemType type, Group group, int price, float sellPrice, params VariableModifier[] modifiers)
        {
            Item item = Asset<Item>(name);
            // The id "matcha" gives item_matcha, item_matcha_name, item_matcha_description and
            // item_matcha_modifier, plus the sprite item_matcha.
            item.key = "item_" + id;
            item.nameKey = "item_" + id + "_name";
            item.descriptionKey = "item_" + id + "_description";
            item.modifierKey = "item_" + id + "_modifier";
            item.icon = Sprite("item_" + id);
            item.type = type;
            item.groupAssociation = group;
            item.itemUnlockPrice = price;
            item.itemSellPrice = sellPrice;
            item.variableModifiers = modifiers;
            return item;
        }

        static ItemSlot NewSlot(string name, string key, ItemType type, Item defaultItem, bool equipRequired)
        {
            ItemSlot slot = Asset<ItemSlot>(name);
            slot.slotKey = key;
            slot.type = type;
            // Every slot uses the same equip sound event.
            slot.equipSoundEvent = "event:/SFX/Equip";
            slot.equipRequired = equipRequired;
            slot.defaultItem = defaultItem;
            return slot;
        }

        static ManagementEvent NewManagementEvent(string name, string id)
        {
            ManagementEvent managementEvent = Asset<ManagementEvent>(name);
            managementEvent.key = "managementevent_" + id;
            managementEvent.nameKey = "managementevent_" + id + "_name";
            managementEvent.descriptionKey = "managementevent_" + id + "_description";
            managementEvent.modifierKey = "managementevent_" + id + "_modifier";
            return managementEvent;
        }

        static Profile NewProfile(string name, string key)
        {
            Profile profile = Asset<Profile>(name);
            profile.key = key;
            // Example: profile_kai_1 gets profile_kai_1_notification.
            profile.notificationKey = key + "_notification";
            return profile;
        }

        static Term NewTerm(string name, string key, Group category)
        {
            Term term = Asset<Term>(name);
            term.key = key;
            term.infoKey = key + "_info";
            term.category = category;
            return term;
        }

        static Character NewCharacter(string name, string id, Group group, Variable relationship)
        {
            Character character = Asset<Character>(name);
            character.nameKey = "character_" + id;
            character.group = group;
            character.icon = Sprite("character_" + id + "_icon");
            // The voice event uses the display name, not the id, for example event:/Voices/Kai.
            character.voiceSoundEvent = "event:/Voices/" + name;
            character.nameBoxSprite = Sprite("namebox_" + id);
            character.relationshipVariable = relationship;
            character.profileSet = Buttons("profile_" + id);
            // characterPrefabs must exist before this runs, which is why Build creates it before
            // the first NewCharacter call. Registering a character twice would overwrite its
            // prefab.
            characterPrefabs[character] = CharacterPrefab(name, id);
            return character;
        }

        // - Prefabs

        /// <summary>A character's instance: an AnimationBinder over the animators of "Body", "Eyes" and "Mouth".</summary>
        static GameObject CharacterPrefab(string name, string pose)
        {
            // Only the root goes through Engine.Asset; the three parts are plain GameObjects
            // parented under it.
            GameObject root = Engine.Asset(new GameObject(name));
            AnimationBinder binder = root.AddComponent<AnimationBinder>();
            // Example: pose "kai" gives sprites kai_body, kai_eyes and kai_mouth. The body gets
            // four clips, the eyes two and the mouth two.
            binder.bodyAnimator = Part(root, "Body", pose + "_body", "Talking", "Wave", "Cheer", "Twirl");
            binder.eyesAnimator = Part(root, "Eyes", pose + "_eyes", "Blink", "Happy");
            binder.mouthAnimator = Part(root, "Mouth", pose + "_mouth", "Talking", "Smile");
            return root;
        }

        static Animator Part(GameObject root, string name, string sprite, params string[] clips)
        {
            GameObject part = new GameObject(name);
            // Passing false keeps the part's local transform as created, relative to the root.
            part.transform.SetParent(root.transform, false);
            part.AddComponent<Image>().sprite = Sprite(sprite);
            Animator animator = part.AddComponent<Animator>();
            foreach (string clip in clips)
            {
                animator.Clip(clip, 0.5f);
            }
            return animator;
        }

        /// <summary>A breakdown cosplayer: it walks in when it appears.</summary>
        static GameObject Cosplayer(string name, string sprite)
        {
            GameObject go = Engine.Asset(new GameObject(name));
            go.AddComponent<Image>().sprite = Sprite(sprite);
            go.AddComponent<Animator>().Clip("", 1f);
            return go;
        }

        /// <summary>
        /// A decoration instance is only an Image with its sprite and has no Animator, unlike the
        /// cosplayers.
        /// </summary>
        static GameObject Decoration(string name, string sprite)
        {
            GameObject go = Engine.Asset(new GameObject(name));
            go.AddComponent<Image>().sprite = Sprite(sprite);
            return go;
        }
    }
}
