using UnityEngine;

/// <summary>
/// Marks a string field to be edited in the inspector as a text area of the given height, with an optional label.
/// </summary>
public class TextAreaTAttribute : PropertyAttribute
{
    public int Height;
    public string Label;

    public TextAreaTAttribute()
        : this(50, "")
    {
    }

    public TextAreaTAttribute(int height, string label)
    {
        Height = height;
        Label = label;
    }
}
