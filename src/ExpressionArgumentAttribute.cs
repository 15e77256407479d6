/*
 * Field attribute listing a script variable key with its default value and tooltip; one field may
 * carry several.
 */
using System;

/// <summary>
/// Currently only used for documentation on what variables can be set by the user in a script.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class ExpressionArgumentAttribute : Attribute
{
    public string Key;
    public string Tooltip;
    public double DefaultValue;

    public ExpressionArgumentAttribute(string _key, double _value = 0, string _tooltip = "")
    {
        Key = _key;
        DefaultValue = _value;
        Tooltip = _tooltip;
    }
}
