/*
 * Builds UI object trees in code. It creates named GameObjects under a parent and adds text,
 * localized labels, images, buttons, toggles, sliders and dropdowns, and it wires their change
 * events to the caller's callbacks. Every builder goes through Node, so parenting and the active
 * flag are handled in one place. The compound builders nest children named "Label", "Checkmark",
 * "Slider" and "Dropdown", which can later be found by those names. Fader and HiddenBy configure
 * an Animator through its chained Clip and Animates calls. On adds callbacks through one
 * EventTrigger per object.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MideLix.CosplayCafe.Helpers;
using MideLix.Localization;

namespace MideLix.CosplayCafe.Start
{
    /// <summary>
    /// Builds the scenes' objects as Unity's scene and prefab files would hold them.
    /// </summary>
    internal static class Make
    {
        public static GameObject Node(Transform parent, string name, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // With worldPositionStays false, the new object's local transform is kept as
                // created, at the origin relative to the parent, rather than adjusted to keep a
                // world position.
                go.transform.SetParent(parent, false);
            }
            // When active is false, the object and every component added to it afterwards stay
            // inactive until something calls SetActive(true).
            go.SetActive(active);
            return go;
        }

        public static GameObject Node(GameObject parent, string name, bool active = true)
        {
            // A null GameObject becomes a null Transform, so the new object is created at the root
            // with no parent.
            return Node(parent == null ? null : parent.transform, name, active);
        }

        public static TextMeshProUGUI Text(GameObject parent, string name, string text = "")
        {
            TextMeshProUGUI tmp = Node(parent, name).AddComponent<TextMeshProUGUI>();
            tmp.text = text;
            return tmp;
        }

        public static LocalizedText Label(GameObject parent, string name, string key, string posteriorContent = "")
        {
            // Label builds on Text, so the label object carries both a TextMeshProUGUI, which
            // starts empty, and a LocalizedText. This method only assigns the key and the suffix;
            // it leaves filling in the text to LocalizedText.
            LocalizedText label = Text(parent, name).gameObject.AddComponent<LocalizedText>();
            label.key = key;
            label.posteriorContent = posteriorContent;
            return label;
        }

        public static Image Image(GameObject parent, string name, string sprite, bool active = true)
        {
            Image image = Node(parent, name, active).AddComponent<Image>();
            // A null sprite name leaves the image with no sprite instead of asking Content for
            // one.
            image.sprite = sprite == null ? null : Content.Sprite(sprite);
            return image;
        }

        /// <summary>A button with its hover and click sounds, and a label when a key is given.</summary>
        public static Button Button(GameObject parent, string name, UnityAction onClick, string labelKey = null, bool active = true)
        {
            GameObject go = Node(parent, name, active);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            HoverClickSounds sounds = go.AddComponent<HoverClickSounds>();
            sounds.hoverSoundEvent = "event:/UI/Hover";
            sounds.clickSoundEvent = "event:/UI/Click";
            // A null onClick is allowed: the button then has no listener, and the caller can add
            // one to the returned button.
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            // The label is an optional child named "Label". Without a key, the button has only its
            // Image and no text child.
            if (labelKey != null)
            {
                Label(go, "Label", labelKey);
            }
            return button;
        }

        public static Toggle Toggle(GameObject parent, string name, string labelKey, Action<Toggle> onChange)
        {
            GameObject go = Node(parent, name);
            Toggle toggle = go.AddComponent<Toggle>();
            // The "Checkmark" image becomes the toggle's graphic, so its visibility follows isOn.
            toggle.graphic = Image(go, "Checkmark", "check_on");
            Label(go, "Label", labelKey);
            // The lambda passes the toggle itself rather than the new bool, so the callback reads
            // isOn from it. onChange is invoked without a null check, so it must not be null.
            toggle.onValueChanged.AddListener(value => onChange(toggle));
            return toggle;
        }

        /// <summary>A setting row: its label and a child "Slider" with a "Value" text.</summary>
        public static Slider Slider(GameObject parent, string name, string labelKey, float min, float max, bool wholeNumbers, Action<Slider> onChange)
        {
            GameObject row = Node(parent, name);
            Label(row, "Label", labelKey);
            // The Slider component sits on a child named "Slider", not on the row. The returned
            // reference is the direct way to reach it. Its value is never set here, so it keeps
            // its default.
            Slider slider = Node(row, "Slider").AddComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            slider.wholeNumbers = wholeNumbers;
            // As with Toggle, the callback receives the component and reads slider.value itself.
            slider.onValueChanged.AddListener(value => onChange(slider));
            return slider;
        }

        public static Dropdown Dropdown(GameObject parent, string name, string labelKey, Action<Dropdown> onChange)
        {
            GameObject row = Node(parent, name);
            Label(row, "Label", labelKey);
            // The options are left empty; the caller is expected to fill them through the returned
            // Dropdown.
            Dropdown dropdown = Node(row, "Dropdown").AddComponent<Dropdown>();
            dropdown.onValueChanged.AddListener(value => onChange(dropdown));
            return dropdown;
        }

        /// <summary>A dialog's animator: it fades in when shown; its "Fade Out" clip leaves it non-interactable and ends in hiding it.</summary>
        public static Animator Fader(GameObject dialog, float fadeOut = 0.5f)
        {
            // The CanvasGroup must exist before the clip plays, because the clip's
            // "CanvasGroup.interactable=False" setting looks up a component of that type on this
            // object.
            dialog.AddComponent<CanvasGroup>();
            // fadeOut is the clip's length in seconds, 0.5 by default. It is the time from the
            // "Fade Out" trigger to the clip's end event.
            return HiddenBy(dialog, dialog, "Fade Out", fadeOut).Animates("CanvasGroup.interactable=False");
        }

        /// <summary>An animator whose clip of that name ends in hiding the target.</summary>
        public static Animator HiddenBy(GameObject animated, GameObject target, string clip, float length)
        {
            animated.AddComponent<AnimationGameObjectToggle>().With(new { gameObject = target });
            // An existing Animator is reused, so repeated HiddenBy calls on one object add clips
            // to a single animator instead of adding a second one.
            Animator animator = animated.GetComponent<Animator>();
            if (animator == null)
            {
                animator = animated.AddComponent<Animator>();
            }
            // Clip returns the animator, so callers can chain Animates onto this same clip, as
            // Fader does.
            return animator.Clip(clip, length, "SetGameObjectUnActive");
        }

        public static EventTrigger.Entry On(GameObject go, EventTriggerType type, Action action)
        {
            // Every On call for an object shares one EventTrigger; each call appends another
            // entry, and duplicates are not merged.
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = go.AddComponent<EventTrigger>();
            }
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
            // The event data is dropped, because the action takes no arguments.
            entry.callback.AddListener(data => action());
            trigger.triggers.Add(entry);
            return entry;
        }

        public static void At(GameObject go, float x, float y)
        {
            // This sets the local position, relative to the parent, with z fixed at 0.
            go.transform.localPosition = new Vector3(x, y, 0);
        }
    }
}
