// Stand-in for UnityEngine's inspector and editor attributes; only SerializeField has an effect
// here (on Instantiate's copy and on the fields filled in for a new script).
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

public sealed class HideInInspector : Attribute { }

public sealed class RequireComponent : Attribute
{
    public RequireComponent(Type type) { }
}

public sealed class SpaceAttribute : Attribute { }

public sealed class TooltipAttribute : Attribute
{
    public TooltipAttribute(string tooltip) { }
}

public sealed class TextAreaAttribute : Attribute
{
    public TextAreaAttribute() { }
    public TextAreaAttribute(int minLines, int maxLines) { }
}

public sealed class ContextMenuAttribute : Attribute
{
    public ContextMenuAttribute(string itemName) { }
}

public sealed class CreateAssetMenuAttribute : Attribute
{
    public string fileName { get; set; }
    public string menuName { get; set; }
    public int order { get; set; }
}
