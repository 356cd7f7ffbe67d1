// Stand-in for UnityEngine.UI: Graphic and Image, Selectable with Button, Toggle, Slider and Dropdown
// (setting a value fires onValueChanged when it changes, as Unity), SpriteState and LayoutRebuilder.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        // The alpha of the graphic's CanvasRenderer, which a toggle sets for its graphic: 0 is not drawn
        internal float canvasAlpha = 1f;

        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public Material material
        {
            get => m_Material;
            set => m_Material = value;
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        /// <summary>
        /// Unity's SetNativeSize resizes the RectTransform to the sprite's pixel size. This stub's
        /// empty body leaves the size unchanged.
        /// </summary>
        public void SetNativeSize() { }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }

        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] SpriteState m_SpriteState;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public SpriteState spriteState
        {
            get => m_SpriteState;
            set => m_SpriteState = value;
        }

        // The pointer changes only the selectable's look, which the stand-in has not.
        public void OnPointerDown(PointerEventData eventData) { }

        public void OnPointerUp(PointerEventData eventData) { }

        public void OnPointerEnter(PointerEventData eventData) { }

        public void OnPointerExit(PointerEventData eventData) { }

        /// <summary>Interactable, and no parent CanvasGroup forbids it.</summary>
        public bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn = true;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public Graphic graphic;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                PlayEffect();
                onValueChanged.Invoke(value);
            }
        }

        void OnEnable() => PlayEffect();

        /// <summary>Shows the graphic while on and hides it while off, at once.</summary>
        void PlayEffect()
        {
            // In play mode, Unity's Toggle with its default Fade transition cross-fades the
            // graphic's alpha over a tenth of a second. Here canvasAlpha jumps straight to 0 or 1.
            if (graphic != null) graphic.canvasAlpha = m_IsOn ? 1f : 0f;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set => m_MinValue = value; }

        public float maxValue { get => m_MaxValue; set => m_MaxValue = value; }

        public bool wholeNumbers { get => m_WholeNumbers; set => m_WholeNumbers = value; }

        public SliderEvent onValueChanged => m_OnValueChanged;

        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_WholeNumbers) v = Mathf.Round(v);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options => m_Options;

        public DropdownEvent onValueChanged => m_OnValueChanged;

        public int value
        {
            get => m_Value;
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> options)
        {
            foreach (string text in options) m_Options.Add(new OptionData(text));
        }

        /// <summary>
        /// Unity's RefreshShownValue writes the selected option into the dropdown's caption. This
        /// empty body changes nothing.
        /// </summary>
        public void RefreshShownValue() { }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Unity recalculates the layout under the root here. This stub's empty body does no layout
        /// at all.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
