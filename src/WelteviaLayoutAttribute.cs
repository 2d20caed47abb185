using System;

/// <summary>
/// Names the inspector group of a serialized field; only the editor reads it.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class WelteviaLayoutAttribute : Attribute
{
    public WelteviaLayoutAttribute(string group)
    {
    }
}
