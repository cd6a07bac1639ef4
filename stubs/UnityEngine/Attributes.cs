// Stand-in for Unity's script attributes: SerializeField and RequireComponent/DisallowMultipleComponent are honoured by the
// stand-in engine (serializer rules, AddComponent); the inspector-only ones are plain markers.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;
        public RequireComponent(Type _requiredComponent) { this.m_Type0 = _requiredComponent; }
        public RequireComponent(Type _requiredComponent, Type _requiredComponent2) { this.m_Type0 = _requiredComponent; this.m_Type1 = _requiredComponent2; }
        public RequireComponent(Type _requiredComponent, Type _requiredComponent2, Type _requiredComponent3) { this.m_Type0 = _requiredComponent; this.m_Type1 = _requiredComponent2; this.m_Type2 = _requiredComponent3; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteAlways : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SelectionBaseAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string _menuName) { } public AddComponentMenu(string _menuName, int _order) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string _itemName) { } public ContextMenu(string _itemName, bool _isValidateFunction) { } }

    public abstract class PropertyAttribute : Attribute { public int order { get; set; } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string _header) { this.header = _header; } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float _min, float _max) { this.min = _min; this.max = _max; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { this.height = 8f; } public SpaceAttribute(float _height) { this.height = _height; } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string _tooltip) { this.tooltip = _tooltip; } }

    /// <summary>
    /// This stub ignores the line count and has no lines field, unlike Unity's MultilineAttribute,
    /// which keeps the count in one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int _lines) { } }

    /// <summary>
    /// This stub ignores both line counts and has no minLines or maxLines fields, unlike Unity's
    /// TextAreaAttribute, which keeps them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int _minLines, int _maxLines) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : PropertyAttribute { public readonly float min; public MinAttribute(float _min) { this.min = _min; } }

    /// <summary>
    /// This stub ignores both flags and has no showAlpha or hdr fields, unlike Unity's
    /// ColorUsageAttribute, which keeps them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ColorUsageAttribute : PropertyAttribute { public ColorUsageAttribute(bool _showAlpha) { } public ColorUsageAttribute(bool _showAlpha, bool _hdr) { } }
}
