// Stand-in for the Unity player: the frame loop (Start, Update, coroutines, animators, OnGUI, destruction)
// on simulated time, driven by a console that reads the player's clicks and keys as typed commands and
// prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static bool building;
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<string> guiText = new List<string>();
        internal static readonly HashSet<string> actionsDown = new HashSet<string>(), actionsHeld = new HashSet<string>(), actionsUp = new HashSet<string>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool pointerOverObject;
        internal static bool quitRequested;
        static GameObject hovered;

        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>Loads the first scene, then runs one command a line until the input ends or the game quits.</summary>
        public static void Run(string firstScene, TextReader input)
        {
            Begin(firstScene);
            string line;
            while (!quitRequested && (line = input.ReadLine()) != null)
            {
                Command(line);
            }
            End();
        }

        /// <summary>Starts the player on its first scene.</summary>
        public static void Begin(string firstScene)
        {
            Reset();
            SceneManager.Load(firstScene);
        }

        /// <summary>Runs one console command; false once the game has quit.</summary>
        public static bool Command(string line)
        {
            line = line.Trim();
            if (quitRequested || line.Length == 0 || line.StartsWith("#")) return !quitRequested;
            Output.WriteLine("> " + line);
            try
            {
                Execute(line);
            }
            catch (CommandException e)
            {
                Output.WriteLine("? " + e.Message);
            }
            return !quitRequested;
        }

        /// <summary>Ends the player: every object is destroyed.</summary>
        public static void End()
        {
            foreach (GameObject go in SceneManager.AllLoadedObjects().Where(g => g.transform.parent == null).ToList()) Object.Destroy(go);
            ProcessDestroyQueue();
            SceneManager.Clear();
        }

        static void Reset()
        {
            quitRequested = false;
            destroyQueue.Clear();
            coroutines.Clear();
            guiText.Clear();
            actionsDown.Clear();
            actionsHeld.Clear();
            actionsUp.Clear();
            keysDown.Clear();
            hovered = null;
            Time.Reset();
            Random.Reset();
            PlayerPrefs.Reset();
            Screen.Reset();
            FMODUnity.RuntimeManager.Reset();
            SFB.StandaloneFileBrowser.answer = null;
            Input.mousePosition = Vector3.zero;
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        static void Frame()
        {
            // Each frame advances a simulated clock by a fixed 1/60 s. There is no FixedUpdate or
            // LateUpdate pass, unlike Unity's player loop.
            Time.Advance();
            SceneManager.ProcessPendingLoads();

            List<Behaviour> behaviours = ActiveBehaviours();
            foreach (Behaviour b in behaviours)
            {
                if (b.started || !b.isEnabledState || b.pendingDestroy || Object.IsNull(b)) continue;
                b.started = true;
                Lifecycle.Message(b, "Start");
            }
            foreach (Behaviour b in behaviours)
            {
                if (!b.started || !b.isEnabledState || b.pendingDestroy || Object.IsNull(b) || !b.gameObject.activeInHierarchy) continue;
                Lifecycle.Message(b, "Update");
            }

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.finished) continue;
                if (Object.IsNull(c.owner) || !c.owner.gameObject.activeInHierarchy)
                {
                    c.finished = true;
                    continue;
                }
                if (c.Ready()) c.Step();
            }
            coroutines.RemoveAll(c => c.finished);

            behaviours = ActiveBehaviours();
            foreach (Behaviour b in behaviours)
            {
                // Animators advance by unscaled time, so Time.timeScale does not slow them.
                // Unity's Animator, in its default Normal update mode, runs on scaled time.
                if (b is Animator animator && b.isEnabledState) animator.Tick(Time.unscaledDeltaTime);
            }

            guiText.Clear();
            foreach (Behaviour b in behaviours)
            {
                // OnGUI is sent once per frame, right after guiText is cleared. Unity can call
                // OnGUI several times a frame, once for each GUI event such as layout and repaint.
                if (b.started && b.isEnabledState && !b.pendingDestroy && !Object.IsNull(b)) Lifecycle.Message(b, "OnGUI");
            }

            ProcessDestroyQueue();
            actionsDown.Clear();
            actionsUp.Clear();
            keysDown.Clear();
            pointerOverObject = false;
        }

        static List<Behaviour> ActiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in SceneManager.AllLoadedObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is Behaviour b && b.awoken) list.Add(b);
                }
            }
            return list;
        }

        internal static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queue)
                {
                    if (o.destroyed) continue;
                    if (o is GameObject go) DestroyTree(go, true);
                    else if (o is Component c)
                    {
                        if (c is Behaviour b)
                        {
                            Lifecycle.Disable(b);
                            if (b.awoken) Lifecycle.Message(b, "OnDestroy");
                        }
                        c.gameObject.components.Remove(c);
                        c.destroyed = true;
                    }
                    else o.destroyed = true;
                }
            }
        }

        static void DestroyTree(GameObject go, bool detach)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy && go.InScene) Lifecycle.Deactivate(go);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject, false);
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.awoken) Lifecycle.Message(b, "OnDestroy");
                c.destroyed = true;
            }
            if (detach)
            {
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else SceneManager.RemoveRoot(go);
            }
            go.destroyed = true;
        }

        /// <summary>Makes an object of the start a prefab: an asset in no scene, which Instantiate copies.</summary>
        public static GameObject Asset(GameObject go)
        {
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            else SceneManager.RemoveRoot(go);
            go.transform.parentField = null;
            SceneManager.SetScene(go, null);
            return go;
        }

        internal static void LogException(Exception e)
        {
            string where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim() ?? "";
            Output.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message + " " + where);
        }

        // - The console

        sealed class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }

        static void Execute(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string command = words[0];
            string rest = line.Substring(command.Length).Trim();
            switch (command)
            {
                case "screen":
                    PrintScreen();
                    break;
                case "click":
                    {
                        // `click NAME right`: the right button, which Unity's input module sends to the same handlers
                        bool right = rest.EndsWith(" right") && FindObjects(rest).Count == 0;
                        GameObject target = FindTarget(right ? rest.Substring(0, rest.Length - 6) : rest, true);
                        Pointer(target);
                        // As Unity's input module: the press goes to the first down handler (else click handler) up
                        // the parents; the click only when that same object is the click handler.
                        var data = new PointerEventData { button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
                        GameObject pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d))
                            ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
                        if (pressed != null)
                        {
                            ExecuteEvents.Execute<IPointerUpHandler>(pressed, data, (h, d) => h.OnPointerUp((PointerEventData)d));
                            if (pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                            {
                                ExecuteEvents.Execute<IPointerClickHandler>(pressed, data, (h, d) => h.OnPointerClick((PointerEventData)d));
                            }
                        }
                        Frame();
                        break;
                    }
                case "hover":
                    {
                        GameObject target = FindTarget(rest, true);
                        Pointer(target);
                        if (hovered != null && hovered != target) ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(hovered, new PointerEventData(), (h, d) => h.OnPointerExit((PointerEventData)d));
                        hovered = target;
                        ExecuteEvents.ExecuteHierarchy<IPointerEnterHandler>(target, new PointerEventData(), (h, d) => h.OnPointerEnter((PointerEventData)d));
                        Frame();
                        break;
                    }
                case "leave":
                    {
                        GameObject target = FindTarget(rest, true);
                        Pointer(target);
                        if (hovered == target) hovered = null;
                        ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(target, new PointerEventData(), (h, d) => h.OnPointerExit((PointerEventData)d));
                        Frame();
                        break;
                    }
                case "press":
                    actionsDown.Add(rest);
                    actionsHeld.Add(rest);
                    Frame();
                    actionsHeld.Remove(rest);
                    actionsUp.Add(rest);
                    Frame();
                    break;
                case "hold":
                    {
                        // `hold ACTION` alone: down now, held through the next commands until `release ACTION`
                        if (!rest.Contains(' '))
                        {
                            actionsDown.Add(rest);
                            actionsHeld.Add(rest);
                            Frame();
                            break;
                        }
                        (string action, float seconds) = SplitLast(rest);
                        actionsDown.Add(action);
                        actionsHeld.Add(action);
                        int frames = Math.Max(1, (int)Math.Round(seconds * 60));
                        for (int i = 0; i < frames && !quitRequested; i++) Frame();
                        actionsHeld.Remove(action);
                        actionsUp.Add(action);
                        Frame();
                        break;
                    }
                case "release":
                    actionsHeld.Remove(rest);
                    actionsUp.Add(rest);
                    Frame();
                    break;
                case "key":
                    if (!Enum.TryParse(rest, true, out KeyCode key)) throw new CommandException("no key " + rest);
                    keysDown.Add(key);
                    Frame();
                    break;
                case "slide":
                    {
                        (string name, float value) = SplitLast(rest);
                        UI.Slider slider = FindTarget(name, false).GetComponentInChildren<UI.Slider>();
                        if (slider == null) throw new CommandException(name + " has no slider");
                        slider.value = value;
                        Frame();
                        break;
                    }
                case "choose":
                    {
                        (string name, float value) = SplitLast(rest);
                        UI.Dropdown dropdown = FindTarget(name, false).GetComponentInChildren<UI.Dropdown>();
                        if (dropdown == null) throw new CommandException(name + " has no dropdown");
                        if (value < 0 || value >= dropdown.options.Count) throw new CommandException(name + " has no option " + value);
                        dropdown.value = (int)value;
                        Frame();
                        break;
                    }
                case "file":
                    SFB.StandaloneFileBrowser.answer = rest;
                    break;
                case "wait":
                    {
                        int frames = (int)Math.Round(ParseNumber(rest) * 60);
                        for (int i = 0; i < frames && !quitRequested; i++) Frame();
                        break;
                    }
                case "until":
                    {
                        string name = rest;
                        float seconds = 120;
                        string[] parts = rest.Split(' ');
                        if (parts.Length > 1 && float.TryParse(parts[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s))
                        {
                            seconds = s;
                            name = string.Join(" ", parts.Take(parts.Length - 1));
                        }
                        int frames = (int)Math.Round(seconds * 60);
                        for (int i = 0; FindObjects(name).Count == 0; i++)
                        {
                            if (i >= frames || quitRequested) throw new CommandException("timed out");
                            Frame();
                        }
                        break;
                    }
                case "sounds":
                    foreach (var group in FMODUnity.RuntimeManager.TakeCalls().GroupBy(c => c))
                    {
                        Output.WriteLine(group.Key + (group.Count() > 1 ? " x" + group.Count() : ""));
                    }
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    throw new CommandException("unknown command " + command);
            }
        }

        static (string, float) SplitLast(string text)
        {
            int space = text.LastIndexOf(' ');
            if (space < 0) throw new CommandException("a name and a number are needed");
            return (text.Substring(0, space).Trim(), ParseNumber(text.Substring(space + 1)));
        }

        static float ParseNumber(string text)
        {
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) throw new CommandException("not a number: " + text);
            return value;
        }

        static void Pointer(GameObject target)
        {
            EventSystem system = EventSystem.current;
            if (system == null || !system.enabled) throw new CommandException("no pointer events: the event system is disabled");
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) throw new CommandException(target.name + " does not take the pointer");
            }
            // As Unity's raycaster: an image on a canvas's own object covers the screen, over the canvases sorted below it.
            int order = SortingOrder(target.transform);
            foreach (GameObject go in SceneManager.AllLoadedObjects())
            {
                Canvas canvas = go.GetComponent<Canvas>();
                if (go.activeInHierarchy && canvas != null && canvas.sortingOrder > order && go.GetComponent<UI.Image>()?.enabled == true)
                {
                    throw new CommandException(target.name + " is covered by " + go.name);
                }
            }
            // mousePosition receives the target's world position. In Unity it is measured in
            // screen pixels.
            Input.mousePosition = target.transform.position;
            pointerOverObject = true;
        }

        /// <summary>The sorting order of the root canvas above the object (0 without one).</summary>
        static int SortingOrder(Transform t)
        {
            int order = 0;
            for (; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null) order = canvas.sortingOrder;
            }
            return order;
        }

        static GameObject FindTarget(string text, bool allowIndex)
        {
            string name = text;
            int index = 1;
            int space = text.LastIndexOf(' ');
            if (allowIndex && space > 0 && FindObjects(text).Count == 0 && int.TryParse(text.Substring(space + 1), out int n))
            {
                index = n;
                name = text.Substring(0, space);
            }
            List<GameObject> found = FindObjects(name);
            if (found.Count < index) throw new CommandException("nothing active named " + text);
            return found[index - 1];
        }

        internal static List<GameObject> FindObjects(string path)
        {
            string[] parts = path.Split('/');
            var result = new List<GameObject>();
            foreach (GameObject go in SceneManager.AllLoadedObjects())
            {
                if (!go.activeInHierarchy) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                {
                    if (t == null || t.gameObject.name != parts[i])
                    {
                        match = false;
                        break;
                    }
                }
                if (match) result.Add(go);
            }
            return result;
        }

        static void PrintScreen()
        {
            foreach (var (go, depth) in SceneManager.Hierarchy())
            {
                if (!go.activeInHierarchy) continue;
                string shown = Describe(go);
                if (shown != null) Output.WriteLine(new string(' ', depth * 2) + shown);
            }
            if (guiText.Count > 0) Output.WriteLine("GUI: " + string.Join("\n", guiText).Replace("\n", "\n     "));
        }

        static string Describe(GameObject go)
        {
            string name = go.name;
            var camera = go.GetComponent<Camera>();
            if (camera != null && camera.enabled && go.transform.localPosition != Vector3.zero) return name + " moved " + (Vector2)go.transform.localPosition;
            var toggle = go.GetComponent<UI.Toggle>();
            if (toggle != null && toggle.enabled) return (toggle.isOn ? "[x] " : "[ ] ") + name + (toggle.IsInteractable() ? "" : " (disabled)");
            var button = go.GetComponent<UI.Button>();
            if (button != null && button.enabled) return "[" + name + "]" + (button.IsInteractable() ? "" : " (disabled)");
            var slider = go.GetComponent<UI.Slider>();
            if (slider != null && slider.enabled) return name + " = " + slider.value.ToString("0.##", CultureInfo.InvariantCulture);
            var dropdown = go.GetComponent<UI.Dropdown>();
            if (dropdown != null && dropdown.enabled)
            {
                return name + " ▾ " + (dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "");
            }
            var text = go.GetComponent<TMPro.TextMeshProUGUI>();
            if (text != null && text.enabled)
            {
                string visible = text.VisibleText();
                Match tag = Regex.Match(text.text, "^<color=(#[0-9A-Fa-f]{6,8})>");
                if (visible.Length > 0) return name + ": \"" + visible + "\"" + (tag.Success ? " " + tag.Groups[1].Value.ToUpperInvariant() : ColorNote(text.color));
            }
            var image = go.GetComponent<UI.Image>();
            if (image != null && image.enabled && image.sprite != null && image.canvasAlpha > 0)
            {
                string shown = name + " <" + image.sprite.name + ">" + ColorNote(image.color);
                string played = go.GetComponent<Animator>()?.lastPlayed;
                if (!string.IsNullOrEmpty(played)) shown += " (" + played + ")";
                if (image.fillAmount < 1f) shown += " fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture);
                if (image.material != null && image.material.floats.Count > 0)
                {
                    shown += " {" + string.Join(", ", image.material.floats.Select(p => p.Key + "=" + p.Value.ToString("0.##", CultureInfo.InvariantCulture))) + "}";
                }
                return shown;
            }
            return null;
        }

        static string ColorNote(Color c) => c == Color.white ? "" : " " + c.ToHex();
    }
}
