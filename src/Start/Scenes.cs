/*
 * Builds the starting scenes in code and registers each one by name with SceneManager, so that
 * loading a scene runs its builder method. Each builder creates nodes through Make helpers, adds
 * the menu or manager component, and then hands the created objects to that component in one With
 * call, whose property names are the member names it fills. The "Disclaimer" builder ends by
 * calling GlobalObject, so the global manager, cursor, journal and settings are created alongside
 * the game check menu. The journal's Settings page is wired to the same SettingsManager that
 * GlobalObject adds, which is why that instance is passed down through Journal into Settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MideLix.CosplayCafe.Helpers;
using MideLix.CosplayCafe.Menus;
using MideLix.CosplayCafe.Singletons;
using MideLix.Localization;
using MideLix.Shipyard.Security;

namespace MideLix.CosplayCafe.Start
{
    /// <summary>
    /// The scenes "Preloader", "Disclaimer" (with the global object) and "Title", as their scene files would hold them.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Passed to GameCheck as gameVersion when the global object is built.
        /// </summary>
        public const int GameVersion = 3;

        /// <summary>
        /// Each name is paired with a builder delegate, and Program.Boot calls this before
        /// Engine.Run starts on "Preloader", so every name must be registered by then.
        /// </summary>
        public static void Register()
        {
            // The preloader scene is a single root node whose only behaviour is the PreloaderScene
            // component.
            SceneManager.RegisterScene("Preloader", () => Make.Node((Transform)null, "Preloader").AddComponent<PreloaderScene>());
            SceneManager.RegisterScene("Disclaimer", Disclaimer);
            SceneManager.RegisterScene("Title", Title);
            SceneManager.RegisterScene("Game", GameScene.Build);
        }

        /// <summary>
        /// The menu component is added first so that its methods can be bound as button actions on
        /// the dialog that follows.
        /// </summary>
        static void Disclaimer()
        {
            GameObject check = Make.Node((Transform)null, "Game Check");
            GameCheckMenu menu = check.AddComponent<GameCheckMenu>();
            Animator checkAnimator = check.AddComponent<Animator>();

            // Created with a false flag, like the adult warning below, so neither panel is shown
            // until the menu turns it on.
            GameObject dialogs = Make.Node(check, "Dialogs", false);
            GameObject dialog = Make.Node(dialogs, "Check Dialog");
            Animator dialogAnimator = Make.Fader(dialog);
            LocalizedText header = Make.Label(dialog, "Check Header", "");
            LocalizedText body = Make.Label(dialog, "Check Body", "");
            // The website, continue, quit and export buttons are kept so their game objects can be
            // handed to the menu and shown or hidden by it.
            Button website = Make.Button(dialog, "Website", menu.OpenWebPage, "ui_check_website");
            Button continueButton = Make.Button(dialog, "Continue", menu.ContinueToGame, "ui_check_continue");
            Button quit = Make.Button(dialog, "Quit", menu.QuitGame, "ui_check_quit");
            Button export = Make.Button(dialog, "Export Saves", menu.ExportSaveData, "ui_settings_export");

            GameObject adult = Make.Node(check, "Adult Warning", false);
            Animator adultAnimator = Make.Fader(adult);
            Make.Label(adult, "Adult Header", "ui_adult_title");
            Make.Label(adult, "Adult Body", "ui_adult_info");
            Make.Button(adult, "Confirm Adult", menu.ContinueToGameConfirmAdult, "ui_adult_confirm");
            Button adultQuit = Make.Button(adult, "Quit Adult", menu.QuitGame, "ui_check_quit");

            // The property names here, such as dialogsGO and exportSaveData, are what With
            // receives, so they stay exactly as spelled.
            menu.With(new
            {
                headerText = header,
                bodyText = body,
                dialogsGO = dialogs,
                checkAnimator,
                dialogAnimator,
                adultAnimator,
                websiteButton = website.gameObject,
                continueToGameButton = continueButton.gameObject,
                quitButton = quit.gameObject,
                exportSaveData = export.gameObject,
                adultQuitButton = adultQuit.gameObject
            });

            // Runs last, so the check menu and its dialogs already exist in the scene when the
            // global manager and its children are created.
            GlobalObject();
        }

        /// <summary>The global object, kept across scenes by GlobalManager.</summary>
        static void GlobalObject()
        {
            GameObject global = Make.Node((Transform)null, "Global Manager");

            GameObject fadeCanvas = Make.Node(global, "Fade Canvas");
            fadeCanvas.AddComponent<Canvas>();
            GameObject fade = Make.Node(fadeCanvas, "Fade");
            fade.AddComponent<Image>().sprite = Content.Sprite("fade");
            // The fade image gets two clips, each 0.75 seconds long, used for fading in and out
            // between scenes.
            fade.AddComponent<Animator>().Clip("Fade In", 0.75f).Clip("Fade Out", 0.75f);

            GameObject saveIndicator = Make.Node(global, "Save Indicator", false);
            saveIndicator.AddComponent<Canvas>();
            Make.Label(saveIndicator, "Saving", "ui_saving");
            // The save indicator is passed as both arguments with a 2-second time; the
            // notification below does the same with 2.5 seconds.
            Make.HiddenBy(saveIndicator, saveIndicator, "", 2f);

            GameObject notification = Make.Node(global, "Notification", false);
            Make.Label(notification, "Notification Title", "");
            Make.Label(notification, "Notification Body", "");
            Make.HiddenBy(notification, notification, "", 2.5f);

            Image cursorImage = Make.Image(global, "Cursor", "cursor");
            Image timerImage = Make.Image(cursorImage.gameObject, "Cursor Timer", "cursor_timer");
            // The cursor timer image starts with a fill of zero, so no timer is drawn until its
            // fill is raised.
            timerImage.fillAmount = 0f;

            // The notification window and its sound event go to GlobalManager along with the
            // content reference.
            GlobalManager globalManager = global.AddComponent<GlobalManager>().With(new
            {
                reference = Content.Reference,
                notificationWindow = notification,
                notificationSoundEvent = "event:/SFX/Notification"
            });
            SettingsManager settings = global.AddComponent<SettingsManager>();
            global.AddComponent<LocalizationManager>();
            global.AddComponent<CustomCursor>().With(new
            {
                cursorImage,
                timerImage,
                normalSprite = Content.Sprite("cursor"),
                hoverSprite = Content.Sprite("cursor_hover")
            });
            // The endpoint comes from the GAMECHECK_ENDPOINT environment variable; if it is unset,
            // GetEnvironmentVariable returns null and that null is stored.
            global.AddComponent<GameCheck>().gameCheckInfo = new GameCheckInfo
            {
                gameVersion = GameVersion,
                isPlaytesting = false,
                endpoint = Environment.GetEnvironmentVariable("GAMECHECK_ENDPOINT")
            };
            global.AddComponent<FileBrowsingStandalone>();
            global.AddComponent<EventSystem>();

            // The SettingsManager added above is handed on so the journal's Settings page binds
            // its controls to that same instance.
            Journal(global, settings);
        }

        /// <summary>
        /// Builds the journal canvas under the global object, its four tab pages, and then fills
        /// each page through its own builder.
        /// </summary>
        static void Journal(GameObject global, SettingsManager settings)
        {
            GameObject canvas = Make.Node(global, "Journal Canvas", false);
            JournalMenu journal = canvas.AddComponent<JournalMenu>();

            // The button is made with no action because JournalButton is added only after the
            // button exists; the listener is attached on the next line.
            JournalButton journalButton = Make.Button(canvas, "Journal Button", null, "ui_journal").gameObject.AddComponent<JournalButton>();
            journalButton.GetComponent<Button>().onClick.AddListener(journalButton.OpenJournal);

            GameObject menu = Make.Node(canvas, "Journal Menu", false);
            Image blur = menu.AddComponent<Image>();
            blur.sprite = Content.Sprite("journal");
            blur.material = new Material("Blur");
            menu.AddComponent<BlurEvent>();
            menu.AddComponent<AnimationGameObjectToggle>().With(new { gameObject = menu });
            // The first clip is named with an empty string; the "Close" clip also lists
            // SetGameObjectUnActive, tied to the AnimationGameObjectToggle on this node.
            menu.AddComponent<Animator>().Clip("", 0.75f, "FadeInBlurShader@0").Clip("Close", 0.75f, "FadeOutBlurShader@0", "SetGameObjectUnActive");

            GameObject tabButtons = Make.Node(menu, "Tabs");
            GameObject pages = Make.Node(menu, "Pages");
            var tabs = new List<UITab>();
            // These four names are also the page node names that the Find calls below look up, so
            // renaming one here makes that Find return null and the .gameObject access fail.
            foreach (string name in new[] { "Pause", "Glossary", "Profiles", "Settings" })
            {
                GameObject page = Make.Node(pages, name, false);
                // The text key is built from the lower-cased name, so "Glossary" gives
                // "ui_journal_glossary".
                Button tabButton = Make.Button(tabButtons, name + " Tab", null, "ui_journal_" + name.ToLowerInvariant());
                // The foreach variable is a fresh variable on each pass, so each tab's lambda
                // swaps to its own page rather than the last one.
                tabButton.onClick.AddListener(() => journal.SwapTab(page));
                tabs.Add(new UITab
                {
                    tabButton = tabButton,
                    tab = page,
                    buttonSet = new ButtonSet { active = Content.Sprite("tab_active"), unactive = Content.Sprite("tab") }
                });
            }

            journal.With(new
            {
                journalMenu = menu,
                journalTabs = tabs.ToArray(),
                openSound = "event:/UI/Journal Open",
                closeSound = "event:/UI/Journal Close"
            });

            Pause(pages.transform.Find("Pause").gameObject);
            Glossary(pages.transform.Find("Glossary").gameObject);
            Profiles(pages.transform.Find("Profiles").gameObject);
            Settings(pages.transform.Find("Settings").gameObject, settings);
        }

        /// <summary>
        /// Builds the pause page: title, highscore sticker, a return-to-title button and a quit
        /// button that opens a confirmation dialog.
        /// </summary>
        static void Pause(GameObject page)
        {
            PauseMenu pause = page.AddComponent<PauseMenu>();
            Make.Label(page, "Pause Title", "ui_pause_title");

            // The sticker is created with its default true flag here, unlike on the title screen.
            var (sticker, earned, final) = HighscoreSticker(page);

            Button title = Make.Button(page, "Return To Title", pause.ReturnToTitle, "ui_returntitle");
            title.gameObject.AddComponent<CanvasGroup>();

            GameObject dialogs = Make.Node(page, "Pause Dialogs");
            GameObject quitDialog = Make.Node(dialogs, "Quit Dialog", false);
            Make.Fader(quitDialog);
            LocalizedText quitText = Make.Label(quitDialog, "Quit Text", "ui_quitgame_dialog_menu");
            Make.Button(quitDialog, "Confirm Quit", pause.QuitGame, "ui_yes");
            // Cancel closes the same quitDialog node that the quit button opens.
            Make.Button(quitDialog, "Cancel Quit", () => pause.CloseDialog(quitDialog), "ui_no");

            Button quit = Make.Button(page, "Quit Game", () =>
            {
                // The dialog text is refreshed before the dialog is opened, so it is already
                // current when shown.
                pause.RefreshQuitDialog();
                pause.OpenDialog(quitDialog);
            }, "ui_quitgame");

            pause.With(new
            {
                titleButton = title.gameObject,
                quitText,
                quitButton = quit.gameObject,
                dialogTransform = dialogs.transform,
                highscoreSticker = sticker,
                moneyEarnedHighscoreValue = earned,
                moneyFinalHighscoreValue = final
            });
        }

        /// <summary>
        /// Builds the glossary page and two prefab templates that the glossary menu is given for
        /// filling its terms list.
        /// </summary>
        static void Glossary(GameObject page)
        {
            GlossaryMenu glossary = page.AddComponent<GlossaryMenu>();
            Make.Label(page, "Glossary Title", "ui_glossary");
            GameObject list = Make.Node(page, "Terms List");
            LocalizedText completion = Make.Label(page, "Glossary Completion", "ui_completion");
            GameObject star = Make.Image(page, "Glossary Star", "star").gameObject;

            // The term and letter nodes have no parent and go through Engine.Asset, so they are
            // passed as templates rather than placed on the page.
            GameObject term = Engine.Asset(Make.Node((Transform)null, "Term"));
            term.AddComponent<Button>();
            Make.Image(term, "Term Background", "term_background");
            Make.Label(term, "Term Name", "");

            GameObject letter = Engine.Asset(Make.Node((Transform)null, "Letter"));
            Make.Text(letter, "Letter Text");

            // Anonymous object initializers run left to right, so the term title, category and
            // info labels are created here in that order, after the prefabs.
            glossary.With(new
            {
                termsList = list.transform,
                termPrefab = term,
                letterPointerPrefab = letter,
                completionText = completion,
                completionStar = star,
                termName = Make.Label(page, "Term Title", ""),
                categoryName = Make.Label(page, "Term Category", ""),
                categoryIcon = Make.Image(page, "Category Icon", null),
                unkownIcon = Content.Sprite("unknown"),
                termInfo = Make.Label(page, "Term Info", "")
            });
        }

        /// <summary>
        /// Builds the profiles page: paging buttons, a grid template and a photo template, a
        /// right-hand profile page with seven page buttons, and a CG viewer.
        /// </summary>
        static void Profiles(GameObject page)
        {
            ProfilesMenu profiles = page.AddComponent<ProfilesMenu>();
            LocalizedText category = Make.Label(page, "Group Name", "");
            Image groupIcon = Make.Image(page, "Group Icon", null);
            LocalizedText completion = Make.Label(page, "Profiles Completion", "ui_completion");
            GameObject star = Make.Image(page, "Profiles Star", "star").gameObject;
            Make.Button(page, "Previous Page", profiles.ReturnPage, "ui_previous");
            Make.Button(page, "Next Page", profiles.AdvancePage, "ui_next");

            // The grid and photo templates are made as assets and passed as gridTabPrefab and
            // photoPrefab.
            GameObject grid = Engine.Asset(Make.Node((Transform)null, "Profile Grid"));

            GameObject photo = Engine.Asset(Make.Node((Transform)null, "Photo"));
            photo.AddComponent<Image>();
            photo.AddComponent<Button>();
            photo.AddComponent<ProfileButton>();
            Make.Label(photo, "Photo Name", "");
            Make.Image(photo, "Buns Buns Star", "star", false);

            GameObject right = Make.Node(page, "Profile Page");
            LocalizedText characterName = Make.Label(right, "Character Name", "");
            LocalizedText groupName = Make.Label(right, "Character Group", "");
            Image characterIcon = Make.Image(right, "Character Icon", null);
            LocalizedText info = Make.Label(right, "Profile Info", "");
            // The main profile is page 0; the loop below adds pages 1 to 6.
            Button main = Make.Button(right, "Main Profile", () => profiles.SetProfilePage(0), "ui_profile_main");
            var pageButtons = new List<Button>();
            for (int i = 1; i <= 6; i++)
            {
                // Each pass copies i because a for variable is shared by all lambdas; without the
                // copy every button would call SetProfilePage(7), the value i has when the loop
                // ends.
                int pageNumber = i;
                pageButtons.Add(Make.Button(right, "Page " + i, () => profiles.SetProfilePage(pageNumber)));
            }
            Button cg = Make.Button(right, "CG Button", null);
            // The CG label starts inactive and is shown only while the pointer is over the CG
            // button, through the enter and exit triggers below.
            Make.Label(cg.gameObject, "CG Label", "").gameObject.SetActive(false);
            Make.On(cg.gameObject, EventTriggerType.PointerEnter, () => profiles.ShowHideCGLabel(true));
            Make.On(cg.gameObject, EventTriggerType.PointerExit, () => profiles.ShowHideCGLabel(false));
            // The viewer is created with a false flag and holds its own close button bound to
            // CloseCG.
            Image viewer = Make.Image(page, "CG Viewer", null, false);
            Make.Button(viewer.gameObject, "Close CG", profiles.CloseCG, "ui_close");

            profiles.With(new
            {
                categoryName = category,
                gridTabPrefab = grid,
                photoPrefab = photo,
                unknownProfile = new ButtonSet { active = Content.Sprite("photo_unknown_active"), unactive = Content.Sprite("photo_unknown") },
                completionText = completion,
                completionStar = star,
                groupIcon,
                characterName,
                groupName,
                characterIcon,
                unkownIcon = Content.Sprite("unknown"),
                profileInfo = info,
                cgButton = cg,
                mainButton = main,
                mainButtonSet = new ButtonSet { active = Content.Sprite("page_main_active"), unactive = Content.Sprite("page_main") },
                pageButtons,
                pageButtonSet = new ButtonSet { active = Content.Sprite("page_active"), unactive = Content.Sprite("page") },
                cgViewer = viewer
            });
        }

        /// <summary>
        /// Binds each settings control to the matching SettingsManager method, then hands that
        /// manager the content transform, checkmark sprites and the fullscreen toggle.
        /// </summary>
        static void Settings(GameObject page, SettingsManager settings)
        {
            Make.Label(page, "Settings Title", "ui_settings");
            GameObject content = Make.Node(page, "Settings Content");
            Make.Dropdown(content, "Resolution", "ui_settings_resolution", settings.SetResolution);
            Toggle fullscreen = Make.Toggle(content, "Fullscreen", "ui_settings_fullscreen", settings.SetFullscreen);
            Make.Toggle(content, "Show CG", "ui_settings_showcg", settings.SetShowCG);
            Make.Toggle(content, "Screenshaking", "ui_settings_screenshake", settings.SetScreenShake);
            // Each volume slider ranges from 0 to 1 and gets a "Value" text child.
            foreach (Slider volume in new[]
            {
                Make.Slider(content, "Music Volume", "ui_settings_music", 0, 1, false, settings.SetMusicVolume),
                Make.Slider(content, "SFX Volume", "ui_settings_sfx", 0, 1, false, settings.SetSFXVolume),
                Make.Slider(content, "Voice Volume", "ui_settings_voice", 0, 1, false, settings.SetVoiceVolume)
            })
            {
                Make.Text(volume.gameObject, "Value");
            }
            // Text speed ranges from 1 to 4 and passes true where the volume sliders pass false;
            // its "Speed Name" label starts with an empty key.
            Slider textSpeed = Make.Slider(content, "Text Speed", "ui_settings_textspeed", 1, 4, true, settings.SetTextSpeed);
            Make.Label(textSpeed.gameObject, "Speed Name", "");
            // The "Autospeed" toggle is bound to SetSpeedUpSales.
            Make.Toggle(content, "Autospeed", "ui_settings_autospeed", settings.SetSpeedUpSales);
            Make.Dropdown(content, "Active Language", "ui_settings_language", settings.SetLanguage);
            Make.Button(content, "Delete Saves", settings.DeleteSaveFiles, "ui_settings_delete");
            Make.Button(content, "Export Saves", settings.ExportSaveData, "ui_settings_export");
            Make.Button(content, "Import Saves", settings.ImportSaveData, "ui_settings_import");

            // Only the fullscreen toggle is handed over as a field; the other controls reach the
            // manager only through their bound methods.
            settings.With(new
            {
                settingsContent = content.transform,
                checkmarkOffSet = new ButtonSet { active = Content.Sprite("check_off_active"), unactive = Content.Sprite("check_off") },
                checkmarkOnSet = new ButtonSet { active = Content.Sprite("check_on_active"), unactive = Content.Sprite("check_on") },
                isFullscreen = fullscreen
            });
        }

        /// <summary>
        /// Builds the title canvas with its links, a hidden highscore sticker and a saves dialog
        /// holding the story and endless save boxes.
        /// </summary>
        static void Title()
        {
            GameObject canvas = Make.Node((Transform)null, "Title Canvas");
            TitleScreen title = canvas.AddComponent<TitleScreen>();
            Make.Image(canvas, "Logo", "logo");
            Make.Button(canvas, "Play", title.OpenSavesDialog, "ui_play");
            Make.Button(canvas, "Quit", title.QuitGame, "ui_quit");
            Make.Button(canvas, "Website", () => title.OpenURL("http://studio.example/games/whipped-and-steamy"), "ui_website");
            Make.Button(canvas, "Twitter", () => title.OpenURL("https://twitter.example/midelixstudio"), "ui_twitter");

            // The sticker is created with a false flag here, so it stays hidden until something
            // turns it on.
            var (sticker, earned, final) = HighscoreSticker(canvas, false);

            GameObject dialog = Make.Node(canvas, "Saves Dialog", false);
            Make.Fader(dialog);
            // The story box loads through LoadArcadeSave and is handed over below as espressoSave.
            GameObject story = SaveBox(dialog, "Story Save", "ui_save_story", "Continue Story", title.LoadArcadeSave);
            // Each save's explanation label starts inactive next to its save box.
            GameObject storyExplanation = Make.Label(dialog, "Story Explanation", "ui_save_story_none").gameObject;
            storyExplanation.SetActive(false);
            GameObject endless = SaveBox(dialog, "Endless Save", "ui_save_endless", "Continue Endless", title.LoadEndlessSave);
            GameObject endlessExplanation = Make.Label(dialog, "Endless Explanation", "ui_save_endless_none").gameObject;
            endlessExplanation.SetActive(false);
            Make.Button(dialog, "New Game", title.CreateNewArcadeSave, "ui_newgame");
            Make.Button(dialog, "Close", title.CloseSavesDialog, "ui_close");

            // The day and money variables come from Content and go with the save boxes.
            title.With(new
            {
                titleMusicEvent = "event:/Music/Title",
                saveDialog = dialog,
                espressoSave = story,
                espressoExplanation = storyExplanation,
                endlessSave = endless,
                endlessExplanation,
                highscoreSticker = sticker,
                moneyEarnedHighscoreValue = earned,
                moneyFinalHighscoreValue = final,
                dayVariable = Content.Days,
                moneyVariable = Content.Money
            });
        }

        /// <summary>The highscores sticker of the title and the pause page.</summary>
        static (GameObject, TMPro.TextMeshProUGUI, TMPro.TextMeshProUGUI) HighscoreSticker(GameObject parent, bool active = true)
        {
            // The parent and active flag are passed straight to the sticker node, so the pause and
            // title callers decide whether it starts shown.
            GameObject sticker = Make.Node(parent, "Highscores", active);
            Make.Label(sticker, "Highscores Title", "ui_highscores");
            Make.Label(sticker, "Money Earned Label", "ui_highscore_moneyearned");
            TMPro.TextMeshProUGUI earned = Make.Text(sticker, "Money Earned Highscore");
            Make.Label(sticker, "Money Final Label", "ui_highscore_moneyfinal");
            // The final value text is created inside the return, after its label, so each value
            // text sits after the label it belongs to.
            return (sticker, earned, Make.Text(sticker, "Money Final Highscore"));
        }

        /// <summary>A save's box: child 1 is the left page with the day and the money.</summary>
        static GameObject SaveBox(GameObject dialog, string name, string titleKey, string buttonName, UnityEngine.Events.UnityAction load)
        {
            // The title label is created first, which puts the left page at child index 1 as the
            // summary states; adding a node before it would move that index.
            GameObject box = Make.Node(dialog, name, false);
            Make.Label(box, name + " Title", titleKey);
            GameObject page = Make.Node(box, "Left Page");
            Make.Label(page, "Day", "ui_day");
            Make.Label(page, "Money", "ui_money");
            Make.Button(box, buttonName, load, "ui_continue");
            return box;
        }
    }
}
