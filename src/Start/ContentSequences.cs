/*
 * Builds the game's story data in code: NewSequence makes a Sequence with its cast and an ordered
 * list of events, and Story wraps a sequence with music and conditions into a StoryEvent. The
 * results go into Content's fields or into each character's relationshipSequences and
 * postRelationshipSequences lists. Every helper below asks Asset for an object by its name, fills
 * its fields from the arguments and returns it, with omitted arrays replaced by empty ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Sequences;
using MideLix.CosplayCafe.Sequences.Events;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Start
{
    /// <summary>
    /// The sequences and their events. The first message of each conversation names an actor of its sequence
    /// (TextProcessor looks its name box and animations up by that actor). TextProcessor looks an actor up only
    /// when the speaker changes, so the customers' sequences end with Caffie and begin with the customer: each
    /// customer's first line then finds the actor of the sequence that is running.
    /// </summary>
    public static partial class Content
    {
        /// <summary>
        /// It reads Caffie, kai, mina and the other Content values as they stand, so those must be
        /// assigned before this runs. Within it, a sequence that another refers to is built first:
        /// kaiThanks and kaiWaiting exist before kai3's branch takes them, and each character's
        /// lists are set only after all of their sequences exist.
        /// </summary>
        static void BuildSequences()
        {
            // The intro and the uninterested day
            Sequence intro = NewSequence("Intro", Cast(Caffie),
                Talk("Intro Conversation",
                    Line(Caffie, "intro_01", body: "Wave"),
                    Line(Caffie, "intro_02"),
                    Line(Caffie, "intro_03", MessageType.Thought),
                    Line(Caffie, "intro_04"),
                    Line(Caffie, "intro_05", attachPrevious: true)),
                Dialog("Intro Dialog", "dialog_intro_title", "dialog_intro_body", "dialog_intro_body2"),
                Flags("Intro Flags", new FlagModifier { flag = IntroFlag, newValue = true }),
                State("Intro To Management", GameState.Management));
            // IntroFlag is set before the switch to the Management state, both after the dialog;
            // IntroEvent is given no conditions.
            IntroEvent = Story("Intro Event", intro, "event:/Music/Intro");

            // In no character's list: GameScene hands it to the SequenceManager, and unlike the
            // customers' sequences it advances no relationship.
            UninterestedSequence = NewSequence("Uninterested", Cast(Caffie),
                Talk("Uninterested Conversation",
                    Line(Caffie, "uninterested_01", MessageType.Thought)));

            // Kai
            Sequence kai1 = NewSequence("Kai 1", Cast(Caffie, kai),
                Talk("Kai 1 Conversation",
                    Line(kai, "kai1_01", obfuscateName: true),
                    Line(Caffie, "kai1_02"),
                    Line(kai, "kai1_03", audioSoundEvent: "event:/SFX/Realization", terms: new[] { speedrun }),
                    Line(kai, "kai1_04", delay: 1f, noTalking: true),
                    Line(Caffie, "kai1_05", MessageType.Thought)),
                Advance("Kai 1 Relationship", kai),
                UnlockProfile("Kai 1 Profile", kaiMainProfile));

            // Two visits before his request: a loaded game keeps a pending request only while its character's
            // relationship is 5 or more (GameManager.Start), so Kai asks in the visit that brings it to 5
            Sequence kaiPractice = NewSequence("Kai Practice", Cast(Caffie, kai),
                Talk("Kai Practice Conversation",
                    Line(kai, "kaipractice_01"),
                    Line(Caffie, "kaipractice_02")),
                Advance("Kai Practice Relationship", kai));

            Sequence kaiStream = NewSequence("Kai Stream", Cast(Caffie, kai),
                Talk("Kai Stream Conversation",
                    Line(kai, "kaistream_01"),
                    Line(Caffie, "kaistream_02")),
                Advance("Kai Stream Relationship", kai));

            // The request starts after the CG and before the relationship advances.
            Sequence kai2 = NewSequence("Kai 2", Cast(Caffie, kai),
                Talk("Kai 2 Conversation",
                    Line(kai, "kai2_01", body: "Cheer", eyes: "Happy", mouth: "Smile"),
                    Line(Caffie, "kai2_02"),
                    Line(kai, "kai2_03"),
                    Line(Caffie, "kai2_04")),
                ShowCG("Kai 2 CG", kaiCG),
                RequestStart("Kai 2 Request", kaiPosterRequest,
                    Dialog("Kai 2 Request Dialog", "dialog_request_title", "dialog_request_kai_poster")),
                Advance("Kai 2 Relationship", kai),
                UnlockProfile("Kai 2 Profile", kaiProfile1));

            // Reached only through kai3's branch when kaiPosterRequest counts as fulfilled; it
            // holds the fifth Advance among Kai's sequences and a tip of Mod(Money, 50, false).
            Sequence kaiThanks = NewSequence("Kai Thanks", Cast(Caffie, kai),
                Talk("Kai Thanks Conversation",
                    Line(kai, "kaithanks_01"),
                    Line(Caffie, "kaithanks_02"),
                    Line(kai, "kaithanks_03", body: "Cheer"),
                    Line(Caffie, "kaithanks_04")),
                Shake("Kai Thanks Screenshake", 0.5f, 10f, 0.5f),
                Variables("Kai Thanks Tip", Mod(Money, 50, false)),
                Advance("Kai Thanks Relationship", kai));

            // The branch's other target has no Advance, so a visit that finds the request
            // unfinished leaves the relationship where it was.
            Sequence kaiWaiting = NewSequence("Kai Waiting", Cast(Caffie, kai),
                Talk("Kai Waiting Conversation",
                    Line(kai, "kaiwaiting_01"),
                    Line(Caffie, "kaiwaiting_02", MessageType.Thought)));

            // The branch queues its sequence, which registers the actors: Kai 3 has none of its own
            Sequence kai3 = NewSequence("Kai 3", Cast(),
                Branch("Kai 3 Request Branch", kaiPosterRequest, kaiThanks, kaiWaiting));

            // Only in postRelationshipSequences below, not in the relationship list.
            Sequence kaiPost = NewSequence("Kai Post", Cast(Caffie, kai),
                Talk("Kai Post Conversation",
                    Line(kai, "kaipost_01"),
                    Line(Caffie, "kaipost_02")));

            // Five entries in visit order; kai3 is last and advances nothing itself, the Advance
            // coming from kaiThanks when its branch picks that sequence.
            kai.relationshipSequences = new List<Sequence> { kai1, kaiPractice, kaiStream, kai2, kai3 };
            kai.postRelationshipSequences = new List<Sequence> { kaiPost };

            // Mina
            Sequence mina1 = NewSequence("Mina 1", Cast(Caffie, mina),
                Talk("Mina 1 Conversation",
                    Line(mina, "mina1_01"),
                    Line(Caffie, "mina1_02"),
                    Line(mina, "mina1_03")),
                Fade("Mina 1 Fade", FadeType.FadeOutAndIn, 1.5f, 0f),
                ChangeActors("Mina 1 Cosplay", change: new[] { Actor(mina, minaCosplayPrefab) }),
                // Caffie speaks first, so that Mina's next line looks up her new actor
                Talk("Mina 1 Cosplay Conversation",
                    Line(Caffie, "mina1_04"),
                    Line(mina, "mina1_05", body: "Twirl"),
                    Line(Caffie, "mina1_06")),
                UnlockTerms("Mina 1 Terms", cosplay, kawaii),
                Advance("Mina 1 Relationship", mina),
                UnlockProfile("Mina 1 Profile", minaMainProfile));

            // Only Caffie is cast at first; Mina is added before she speaks and removed before
            // Caffie's closing thought, which then plays with Caffie alone.
            Sequence mina2 = NewSequence("Mina 2", Cast(Caffie),
                ChangeActors("Mina 2 Arrives", add: Cast(mina)),
                Talk("Mina 2 Conversation",
                    Line(mina, "mina2_01"),
                    Line(Caffie, "mina2_02"),
                    Line(mina, "mina2_03")),
                ChangeActors("Mina 2 Leaves", remove: new[] { mina }),
                Talk("Mina 2 Thought",
                    Line(Caffie, "mina2_04", MessageType.Thought)),
                Advance("Mina 2 Relationship", mina));

            Sequence minaPost = NewSequence("Mina Post", Cast(Caffie, mina),
                Talk("Mina Post Conversation",
                    Line(mina, "minapost_01"),
                    Line(Caffie, "minapost_02")));

            // Two entries, each advancing Mina once.
            mina.relationshipSequences = new List<Sequence> { mina1, mina2 };
            mina.postRelationshipSequences = new List<Sequence> { minaPost };

            // The endings: the good one needs what fourteen days of sales bring (about 40$ a day), not nothing
            Sequence good = NewSequence("Good Ending", Cast(Caffie, kai, mina),
                Talk("Good Ending Conversation",
                    Line(kai, "goodending_01"),
                    Line(Caffie, "goodending_02", body: "Cheer"),
                    Line(mina, "goodending_03"),
                    Line(Caffie, "goodending_04", MessageType.Thought)),
                Ending("Good Ending Event", true));
            // Conditions are params, so GoodEnding gets one, TotalMoneyEarned of at least 300, and
            // BadEnding, passing none, gets an empty array.
            GoodEnding = Story("Good Ending", good, "event:/Music/Good Ending",
                When(TotalMoneyEarned, ConditionType.GreaterOrEqual, 300));

            // Fade gets FadeOut with duration 0 and afterFadeDelay 1, going by its parameter
            // order, before the ending event.
            Sequence bad = NewSequence("Bad Ending", Cast(Caffie),
                Talk("Bad Ending Conversation",
                    Line(Caffie, "badending_01"),
                    Line(Caffie, "badending_02"),
                    Line(Caffie, "badending_03", MessageType.Thought)),
                Fade("Bad Ending Fade", FadeType.FadeOut, 0f, 1f),
                Ending("Bad Ending Event", false));
            BadEnding = Story("Bad Ending", bad, "event:/Music/Bad Ending");
        }

        // - Sequences and actors

        static Sequence NewSequence(string name, CharacterActor[] actors, params SequenceEvent[] events)
        {
            // actors is replaced outright but events is appended to, so the events list has to be
            // non-null when Asset returns the asset.
            Sequence sequence = Asset<Sequence>(name);
            sequence.actors = actors;
            sequence.events.AddRange(events);
            return sequence;
        }

        static StoryEvent Story(string name, Sequence sequence, string music, params Condition[] conditions)
        {
            StoryEvent storyEvent = Asset<StoryEvent>(name);
            storyEvent.sequence = sequence;
            storyEvent.musicEvent = music;
            // conditions is the params array itself, empty when the caller passes none.
            storyEvent.conditions = conditions;
            return storyEvent;
        }

        /// <summary>The characters' actors with their own prefabs: Caffie's name on the left, the others' on the right.</summary>
        static CharacterActor[] Cast(params Character[] characters)
        {
            // Each character is looked up in characterPrefabs for its own prefab; Cast() with no
            // arguments gives an empty array, as Kai 3 uses.
            return characters.Select(c => Actor(c, characterPrefabs[c])).ToArray();
        }

        /// <summary>
        /// Called directly when an actor needs another instance than the character's own, as Mina
        /// 1's cosplay change does with minaCosplayPrefab.
        /// </summary>
        static CharacterActor Actor(Character character, GameObject instance)
        {
            return new CharacterActor
            {
                character = character,
                namePosition = character == Caffie ? NameBoxPosition.Left : NameBoxPosition.Right,
                characterInstance = instance
            };
        }

        // - Messages

        /// <summary>A message with the defaults that Unity's serializer leaves (empty strings and lists).</summary>
        static Message Line(Character character, string key, MessageType type = MessageType.Speech, string body = "", string eyes = "",
            string mouth = "", bool obfuscateName = false, bool attachPrevious = false, float delay = 0f, string audioSoundEvent = "",
            Term[] terms = null, bool noTalking = false)
        {
            // terms is copied into a new list and null, the default, becomes an empty list, so the
            // messages made here never hold null terms.
            return new Message
            {
                messageKey = key,
                character = character,
                type = type,
                obfuscateName = obfuscateName,
                attachPrevious = attachPrevious,
                delay = delay,
                audioSoundEvent = audioSoundEvent,
                terms = new List<Term>(terms ?? new Term[0]),
                noTalking = noTalking,
                bodyAnimation = body,
                eyesAnimation = eyes,
                mouthAnimation = mouth
            };
        }

        // - Events

        static ConversationEvent Talk(string name, params Message[] messages)
        {
            ConversationEvent conversation = Asset<ConversationEvent>(name);
            // Lines are appended in the order given, after anything the asset's list already
            // holds.
            conversation.messages.AddRange(messages);
            return conversation;
        }

        static ShowDialogEvent Dialog(string name, string header, string body, string body2 = "")
        {
            ShowDialogEvent dialog = Asset<ShowDialogEvent>(name);
            dialog.dialogHeaderKey = header;
            dialog.dialogBodyKey = body;
            // body2 defaults to an empty key; of the two dialogs built in BuildSequences only the
            // intro passes a second body.
            dialog.dialogBody2Key = body2;
            return dialog;
        }

        static ModifyFlagsEvent Flags(string name, params FlagModifier[] modifiers)
        {
            ModifyFlagsEvent flags = Asset<ModifyFlagsEvent>(name);
            // Stores the params array itself; Intro Flags passes a single modifier that sets
            // IntroFlag to true.
            flags.flagModifiers = modifiers;
            return flags;
        }

        static ModifyVariablesEvent Variables(string name, params VariableModifier[] modifiers)
        {
            ModifyVariablesEvent variables = Asset<ModifyVariablesEvent>(name);
            // The array is kept as passed; Kai Thanks passes one modifier, Mod(Money, 50, false).
            variables.variableModifiers = modifiers;
            return variables;
        }

        static ChangeGameStateEvent State(string name, GameState state)
        {
            ChangeGameStateEvent change = Asset<ChangeGameStateEvent>(name);
            // The target state is only stored; the intro uses it to go to GameState.Management.
            change.targetState = state;
            return change;
        }

        static RelationshipAdvanceEvent Advance(string name, Character character)
        {
            RelationshipAdvanceEvent advance = Asset<RelationshipAdvanceEvent>(name);
            // The character whose relationship the event advances; every customer relationship
            // sequence except kai3 carries one.
            advance.characterAdvance = character;
            return advance;
        }

        static UnlockProfileEvent UnlockProfile(string name, Profile profile)
        {
            UnlockProfileEvent unlock = Asset<UnlockProfileEvent>(name);
            // Kai's main profile and profile1 come from kai1 and kai2, Mina's main profile from
            // mina1.
            unlock.profile = profile;
            return unlock;
        }

        static UnlockTermsEvent UnlockTerms(string name, params Term[] terms)
        {
            UnlockTermsEvent unlock = Asset<UnlockTermsEvent>(name);
            // The params array is kept as passed; Mina 1 unlocks cosplay and kawaii in one event.
            unlock.terms = terms;
            return unlock;
        }

        static DisplayCGEvent ShowCG(string name, CG cg)
        {
            DisplayCGEvent display = Asset<DisplayCGEvent>(name);
            display.CG = cg;
            return display;
        }

        static RequestStartEvent RequestStart(string name, Request request, ShowDialogEvent dialog)
        {
            RequestStartEvent start = Asset<RequestStartEvent>(name);
            // The dialog is held by the request event rather than run as its own step of the
            // sequence.
            start.request = request;
            start.dialog = dialog;
            return start;
        }

        static RequestBranchEvent Branch(string name, Request request, Sequence fullfiled, Sequence pending)
        {
            RequestBranchEvent branch = Asset<RequestBranchEvent>(name);
            branch.request = request;
            // fullfiled goes to fullfiledSequence and pending to pendingSequence; Kai 3 passes
            // kaiThanks then kaiWaiting, so swapping the arguments swaps the outcomes.
            branch.fullfiledSequence = fullfiled;
            branch.pendingSequence = pending;
            return branch;
        }

        static ScreenshakeEvent Shake(string name, float duration, float magnitude, float delay)
        {
            ScreenshakeEvent shake = Asset<ScreenshakeEvent>(name);
            // Arguments come in the order duration, magnitude, delay: Kai Thanks passes 0.5, 10
            // and 0.5.
            shake.duration = duration;
            shake.magnitude = magnitude;
            shake.delay = delay;
            return shake;
        }

        static FadeEvent Fade(string name, FadeType type, float duration, float afterFadeDelay)
        {
            FadeEvent fade = Asset<FadeEvent>(name);
            // Mina 1 passes FadeOutAndIn over 1.5 with no delay after it.
            fade.fadeType = type;
            fade.fadeDuration = duration;
            fade.afterFadeDelay = afterFadeDelay;
            return fade;
        }

        static ActorChangeEvent ChangeActors(string name, CharacterActor[] add = null, CharacterActor[] change = null, Character[] remove = null)
        {
            ActorChangeEvent actors = Asset<ActorChangeEvent>(name);
            // Omitted arrays become empty rather than null, so callers name only what they use:
            // Mina 2 passes add in one event and remove in another.
            actors.actorsToAdd = add ?? new CharacterActor[0];
            actors.actorsToChange = change ?? new CharacterActor[0];
            actors.actorsToRemove = remove ?? new Character[0];
            return actors;
        }

        static GameEndingEvent Ending(string name, bool isGoodEnding)
        {
            GameEndingEvent ending = Asset<GameEndingEvent>(name);
            // true for Good Ending Event, false for Bad Ending Event.
            ending.isGoodEnding = isGoodEnding;
            return ending;
        }
    }
}
