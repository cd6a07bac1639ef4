// Stand-in for Unity UI's controls (Selectable, Button, Toggle, Slider, Dropdown, InputField):
// they hold their values; setting a value raises onValueChanged as in Unity; Button.onClick.Invoke runs its listeners,
// and a click (OnPointerClick/Press) reaches onClick only while the button is active and interactable.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        /// <summary>
        /// Highlighted, pressed and selected are plain white here, while Unity's defaults give them
        /// light grey tints.
        /// </summary>
        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white,
                    selectedColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f, fadeDuration = 0.1f
                };
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get { return this.m_Interactable; } set { this.m_Interactable = value; } }
        public Transition transition { get { return this.m_Transition; } set { this.m_Transition = value; } }
        public ColorBlock colors { get { return this.m_Colors; } set { this.m_Colors = value; } }
        public Graphic targetGraphic { get { return this.m_TargetGraphic; } set { this.m_TargetGraphic = value; } }
        public Image image { get { return this.m_TargetGraphic as Image; } set { this.m_TargetGraphic = value; } }

        /// <summary>Interactable when its own flag is set and no parent CanvasGroup blocks interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!this.m_Interactable)
            {
                return false;
            }
            for (Transform t = this.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) break;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(this.gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return this.m_OnClick; } set { this.m_OnClick = value; } }

        /// <summary>A click: runs onClick if the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData _eventData) { this.Press(); }
        public virtual void OnSubmit(BaseEventData _eventData) { this.Press(); }

        /// <summary>
        /// Any pointer button reaches this, since OnPointerClick ignores its event data; Unity's
        /// Button reacts to the left button only.
        /// </summary>
        private void Press()
        {
            if (this.IsActive() && this.IsInteractable())
            {
                this.m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public enum ToggleTransition { None, Fade }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get { return this.m_IsOn; } set { this.Set(value, true); } }

        public void SetIsOnWithoutNotify(bool _value) { this.Set(_value, false); }

        private void Set(bool _value, bool _notify)
        {
            if (this.m_IsOn == _value)
            {
                return;
            }
            // The graphic is never shown or hidden on change, unlike Unity, which fades it to
            // match the new state.
            this.m_IsOn = _value;
            if (_notify)
            {
                this.onValueChanged.Invoke(_value);
            }
        }

        /// <summary>
        /// Reacts to any pointer button, whereas Unity's Toggle takes the left one only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData _eventData)
        {
            if (this.IsActive() && this.IsInteractable())
            {
                this.isOn = !this.isOn;
            }
        }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect { get { return this.m_FillRect; } set { this.m_FillRect = value; } }
        public RectTransform handleRect { get { return this.m_HandleRect; } set { this.m_HandleRect = value; } }
        public Direction direction { get { return this.m_Direction; } set { this.m_Direction = value; } }
        public float minValue { get { return this.m_MinValue; } set { this.m_MinValue = value; this.Set(this.m_Value, true); } }
        public float maxValue { get { return this.m_MaxValue; } set { this.m_MaxValue = value; this.Set(this.m_Value, true); } }
        public bool wholeNumbers { get { return this.m_WholeNumbers; } set { this.m_WholeNumbers = value; this.Set(this.m_Value, true); } }
        public SliderEvent onValueChanged { get { return this.m_OnValueChanged; } set { this.m_OnValueChanged = value; } }

        public virtual float value
        {
            get { return this.m_WholeNumbers ? Mathf.Round(this.m_Value) : this.m_Value; }
            set { this.Set(value, true); }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(this.m_MinValue, this.m_MaxValue) ? 0f : Mathf.InverseLerp(this.m_MinValue, this.m_MaxValue, this.value); }
            set { this.value = Mathf.Lerp(this.m_MinValue, this.m_MaxValue, value); }
        }

        public virtual void SetValueWithoutNotify(float _input) { this.Set(_input, false); }

        protected virtual void Set(float _input, bool _sendCallback)
        {
            float clamped = Mathf.Clamp(_input, Mathf.Min(this.m_MinValue, this.m_MaxValue), Mathf.Max(this.m_MinValue, this.m_MaxValue));
            if (this.m_WholeNumbers) clamped = Mathf.Round(clamped);
            if (this.m_Value == clamped) return;
            // fillRect and handleRect are never moved or resized here; Unity updates their anchors
            // to the new value.
            this.m_Value = clamped;
            if (_sendCallback) this.m_OnValueChanged.Invoke(clamped);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;
            public OptionData() { }
            public OptionData(string _text) { this.m_Text = _text; }
            public OptionData(Sprite _image) { this.m_Image = _image; }
            public OptionData(string _text, Sprite _image) { this.m_Text = _text; this.m_Image = _image; }
            public string text { get { return this.m_Text; } set { this.m_Text = value; } }
            public Sprite image { get { return this.m_Image; } set { this.m_Image = value; } }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get { return this.m_Options; } set { this.m_Options = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText { get { return this.m_CaptionText; } set { this.m_CaptionText = value; this.RefreshShownValue(); } }
        public Image captionImage { get { return this.m_CaptionImage; } set { this.m_CaptionImage = value; this.RefreshShownValue(); } }
        public List<OptionData> options { get { return this.m_Options.options; } set { this.m_Options.options = value; this.RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return this.m_OnValueChanged; } set { this.m_OnValueChanged = value; } }

        public int value { get { return this.m_Value; } set { this.Set(value, true); } }

        public void SetValueWithoutNotify(int _input) { this.Set(_input, false); }

        private void Set(int _value, bool _sendCallback)
        {
            // With no options the upper bound is Max(0, -1) = 0, so a value of 2 becomes 0 and
            // raises onValueChanged; Unity leaves the value unchanged while the list is empty.
            int v = Mathf.Clamp(_value, 0, Math.Max(0, this.options.Count - 1));
            if (this.m_Value == v) return;
            this.m_Value = v;
            this.RefreshShownValue();
            if (_sendCallback) this.m_OnValueChanged.Invoke(v);
        }

        /// <summary>The caption shows the selected option.</summary>
        public void RefreshShownValue()
        {
            // An out-of-range value shows an empty caption here, while Unity clamps it to the
            // nearest option.
            OptionData data = this.m_Value >= 0 && this.m_Value < this.options.Count ? this.options[this.m_Value] : null;
            if (this.m_CaptionText != null) this.m_CaptionText.text = data != null && data.text != null ? data.text : string.Empty;
            // captionImage stays enabled even with no sprite, unlike Unity, which disables it when
            // the sprite is null.
            if (this.m_CaptionImage != null) this.m_CaptionImage.sprite = data != null ? data.image : null;
        }

        public void AddOptions(List<OptionData> _options) { this.options.AddRange(_options); this.RefreshShownValue(); }
        public void AddOptions(List<string> _options) { foreach (string s in _options) this.options.Add(new OptionData(s)); this.RefreshShownValue(); }
        public void AddOptions(List<Sprite> _options) { foreach (Sprite s in _options) this.options.Add(new OptionData(s)); this.RefreshShownValue(); }
        public void ClearOptions() { this.options.Clear(); this.m_Value = 0; this.RefreshShownValue(); }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private InputType m_InputType = InputType.Standard;
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private bool m_ReadOnly;

        public Text textComponent { get { return this.m_TextComponent; } set { this.m_TextComponent = value; this.UpdateLabel(); } }
        public Graphic placeholder { get { return this.m_Placeholder; } set { this.m_Placeholder = value; } }
        public ContentType contentType { get { return this.m_ContentType; } set { this.m_ContentType = value; } }
        public InputType inputType { get { return this.m_InputType; } set { this.m_InputType = value; } }
        public LineType lineType { get { return this.m_LineType; } set { this.m_LineType = value; } }
        public int characterLimit { get { return this.m_CharacterLimit; } set { this.m_CharacterLimit = Math.Max(0, value); this.text = this.m_Text; } }
        public bool readOnly { get { return this.m_ReadOnly; } set { this.m_ReadOnly = value; } }
        public SubmitEvent onEndEdit { get { return this.m_OnEndEdit; } set { this.m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return this.m_OnValueChanged; } set { this.m_OnValueChanged = value; } }
        public bool isFocused { get; private set; }
        public bool multiLine { get { return this.m_LineType != LineType.SingleLine; } }

        public string text { get { return this.m_Text; } set { this.SetText(value, true); } }

        public void SetTextWithoutNotify(string _input) { this.SetText(_input, false); }

        private void SetText(string _value, bool _sendCallback)
        {
            // No line-type or content-type filtering is done here: a single-line field keeps
            // newlines and tabs, and number types accept any character, unlike Unity.
            string v = _value ?? string.Empty;
            if (this.m_CharacterLimit > 0 && v.Length > this.m_CharacterLimit) v = v.Substring(0, this.m_CharacterLimit);
            if (v == this.m_Text) return;
            this.m_Text = v;
            this.UpdateLabel();
            if (_sendCallback) this.m_OnValueChanged.Invoke(v);
        }

        /// <summary>The label shows the text (or asterisks for passwords); the placeholder shows while it is empty.</summary>
        private void UpdateLabel()
        {
            if (this.m_TextComponent != null)
            {
                bool hidden = this.m_InputType == InputType.Password || this.m_ContentType == ContentType.Password || this.m_ContentType == ContentType.Pin;
                this.m_TextComponent.text = hidden ? new string('*', this.m_Text.Length) : this.m_Text;
            }
            if (this.m_Placeholder != null) this.m_Placeholder.enabled = string.IsNullOrEmpty(this.m_Text);
        }

        /// <summary>
        /// Takes focus at once and without checks, whereas Unity needs an active, interactable
        /// field whose text component has a font, and takes focus on the next update.
        /// </summary>
        public void ActivateInputField() { this.isFocused = true; }

        /// <summary>Ends editing: onEndEdit receives the text.</summary>
        public void DeactivateInputField()
        {
            if (!this.isFocused) return;
            this.isFocused = false;
            this.m_OnEndEdit.Invoke(this.m_Text);
        }

        public void ForceLabelUpdate() { this.UpdateLabel(); }
    }
}
