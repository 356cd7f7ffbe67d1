// Stand-in for UnityEngine.Animator. Its clips stand in for the animator's controller: each is named by its
// trigger or bool ("" = the clip played when the object is enabled), has a length, and sends its animation
// events (function names) to the animator's GameObject with SendMessage when it ends ("Name@0.5": at 0.5 s).
// A clip may animate properties of the object's components ("CanvasGroup.interactable=False").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    [Serializable]
    public class AnimationClip
    {
        public string name;
        public float length;
        public string[] events;
        public string[] values;
    }

    public sealed class Animator : Behaviour
    {
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        readonly Dictionary<(Component, PropertyInfo), object> defaults = new Dictionary<(Component, PropertyInfo), object>();
        AnimationClip playing;
        float playTime;
        int eventsSent;

        /// <summary>The stand-in for the controller's states: a clip and the events that end it.</summary>
        public Animator Clip(string name, float length, params string[] events)
        {
            clips.Add(new AnimationClip { name = name, length = length, events = events });
            return this;
        }

        /// <summary>The properties that the last clip sets when it plays, "Component.property=value".</summary>
        public Animator Animates(params string[] values)
        {
            clips[clips.Count - 1].values = values;
            return this;
        }

        /// <summary>The trigger or bool whose clip played last.</summary>
        public string lastPlayed { get; private set; }

        public void SetTrigger(string name) => Play(name);

        public void SetBool(string name, bool value)
        {
            if (value) Play(name);
        }

        void Play(string name)
        {
            // As Unity: an animator whose object is inactive keeps no state; it starts in its default state when enabled.
            AnimationClip clip = clips.Find(c => c.name == name);
            if (clip == null || !isActiveAndEnabled) return;
            lastPlayed = name;
            playing = clip;
            playTime = 0;
            eventsSent = 0;
            foreach (string value in clip.values ?? Array.Empty<string>())
            {
                string[] parts = value.Split('.', '=');
                Component component = gameObject.components.Find(c => c.GetType().Name == parts[0]);
                PropertyInfo property = component.GetType().GetProperty(parts[1]);
                defaults.TryAdd((component, property), property.GetValue(component));
                property.SetValue(component, Convert.ChangeType(parts[2], property.PropertyType, CultureInfo.InvariantCulture));
            }
        }

        void OnEnable() => Play("");

        /// <summary>As Unity: the animated properties get back the values that they had before the animator moved them.</summary>
        void OnDisable()
        {
            playing = null;
            lastPlayed = null;
            foreach (var ((component, property), value) in defaults) property.SetValue(component, value);
            defaults.Clear();
        }

        internal void Tick(float delta)
        {
            if (playing == null) return;
            AnimationClip clip = playing;
            playTime += delta;
            while (playing == clip && eventsSent < clip.events.Length)
            {
                string[] parts = clip.events[eventsSent].Split('@');
                float at = parts.Length > 1 ? float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : clip.length;
                if (playTime < at) return;
                eventsSent++;
                gameObject.SendMessage(parts[0]);
            }
            if (playing == clip && playTime >= clip.length) playing = null;
        }
    }
}
